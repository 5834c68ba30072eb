using UnityEngine;
using System.Collections;

[AddComponentMenu("")] // No menu because we do this through the static methods
// Displays popup messages
public class PopupMessageDisplay : MonoBehaviour
{		
	public OnGUITextImage text; // Just a component to show text in a certain rectangle
	
	public Sprite m_backdropSprite; // A dark-ish backdrop to put behind the text!
	public SpriteUV m_backdropSpriteUV;	
	
	public TextMesh m_continueText; // The little manic 'Tap to continue' text in the corner
	
	public ParticleEmitter[] m_emitters; // Emits promotional stars upon the user's success
	
	public PopupMessageStyle m_defaultStyle; // The default style (for when you requested a message that's not defined in the level script)
		
	protected static PopupMessageDisplay s_instance; // Singleton instance
	
	protected int m_currentCoroutineId = 0;
	
    public delegate void OnMessageCleared();
	public static void ShowMessage(PopupMessage pm)
	{
        ShowMessage(pm, null, null);
	}
	
	public static void ShowMessage(PopupMessage pm, PopupMessageStyle style)
	{
        ShowMessage(pm, style, null);
	}
	
    public static void ShowMessage(PopupMessage pm, PopupMessageStyle style, PopupMessageDisplay.OnMessageCleared callback)
    {
        // The style is applied only when nothing is showing, so a rejected second message cannot
        // change the layout of the one on screen.
        if (!s_instance.m_showing)
            s_instance.SetStyle(style);
        s_instance._ShowMessage(pm, callback);
    }
	
	public static void Clear()
	{
		s_instance._Clear();
	}
		
	// Is there a pop up?
	public static bool IsOpen { get { return s_instance.gameObject.layer == (int)Layers.Default; } }
	
	protected bool m_showing = false;
	
	protected bool m_dismissable = false;
	protected bool m_dismissed = false;
	
	protected int GetNewCoroutineID()
	{
		return ++m_currentCoroutineId;
	}
	
	protected int CurrentCoroutineID
	{
		get { return m_currentCoroutineId; }
	}
	
	// Change and do whatever about the display according to a certain style
	protected virtual void SetStyle(PopupMessageStyle style)
	{
		// A null style falls back to m_defaultStyle. If both are null, the current layout is kept.
		if (style == null)
		{
			if (m_defaultStyle == null)
			{
				return; // We don't have a style
			}
			style = m_defaultStyle;
		}
		
		if (style != null)
		{
			m_backdropSpriteUV = style.m_backdropSpriteUV;
		}
		
		text.m_rect = style.m_textImageRect;		
		
		m_continueText.transform.localPosition = style.m_continueSpriteOffset;
		
	}
	
    protected virtual void _ShowMessage(PopupMessage pm, PopupMessageDisplay.OnMessageCleared callbackFunc)
	{
		// A second message is not queued. Its callback runs at once so a caller waiting on it
		// still gets called.
		if (m_showing)
		{
			// Oh no! There already is a message being displayed, so we shouldn't show anything... and also because the coroutine should be shutdown
			Debug.LogWarning("Was already showing a popup message.");
            if (callbackFunc != null)
                callbackFunc();
			return;
		}
		
		StartCoroutine(MessageCoroutine(pm, callbackFunc));
	}
	
    protected virtual IEnumerator MessageCoroutine(PopupMessage pm, PopupMessageDisplay.OnMessageCleared callbackFunc)
	{	
		// Each run takes a new id. Only the run holding the latest id tears the display down and
		// calls back. This stops an older run, released by Clear(), from hiding a message shown
		// after it.
		int coroutineID = GetNewCoroutineID();	
		
		m_showing = true;
		
		Layer.SetLayerRecursive(gameObject,(int)Layers.Default); // Turn me on
			
		// Fade in!
		m_backdropSprite.FadeToSpriteUV(m_backdropSpriteUV,0.25f);
		
		text.Visible = true;
		text.Text = LocalText.Get(pm.key);
		text.Image = pm.image;
		
		for (int i = 0; i < m_emitters.Length; ++i)
		{
			m_emitters[i].emit = true;			
		}
		
		// OnInputUp has no effect until this delay passes, because m_dismissable is set only after
		// it.
		yield return new WaitForSeconds(0.33f);
		m_continueText.renderer.enabled = true; // Show the continue text		
		m_dismissable = true; // This means that a tap will make us disappear
		m_dismissed = !m_showing; // Make sure the message has not been dismissed, unless Clear() has been called meanwhile

		while (!m_dismissed)
		{
			// Checks once per frame until a tap or Clear() sets m_dismissed.
			yield return 1;
		}
		
		if (coroutineID == CurrentCoroutineID)
		{	
			text.Visible = false;
	
			// Fade out and turn off the backdrop (we don't want a sharp fade, since this is an overlay)
			m_backdropSprite.FadeToSpriteUV(null,0.25f);
			m_continueText.renderer.enabled = false;
			for (int i = 0; i < m_emitters.Length; ++i)
			{
				m_emitters[i].emit = false;			
			}
			
			Layer.SetLayerRecursive(gameObject,(int)Layers.IgnoreRaycast); // Turn me off
			
			// The flag is reset before the callback, so the callback can show another message.
			m_showing = false;
		
            if (callbackFunc != null)
                callbackFunc();
		}
	}
	
	protected void _Clear()
	{
		if (m_showing)
		{
			m_dismissed = true;
			m_showing = false;
		}
	}	
	
	protected virtual void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		else
		{
			Debug.Log("Multiple instances of PopupMessageDisplay.");
		}
		
		// The layer doubles as the visibility flag that IsOpen reads.
		Layer.SetLayerRecursive(gameObject,(int)Layers.IgnoreRaycast); // Our object should be hidden at first
	
		// Ensure that all the emitters are off
		for (int i = 0; i < m_emitters.Length; ++i)
		{
			m_emitters[i].emit = false;			
		}	
		
		text.Visible = false; // Our text component isn't visible
		m_backdropSprite.SetSpriteUV(null); // The backdrop component has no sprite
		m_continueText.renderer.enabled = false; // Don't show the continue text			
	}
		
	protected virtual void OnInputUp()
	{
		if (m_dismissable)
		{
			m_dismissed = true;
		}
	}	
}
