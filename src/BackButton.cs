/*
 * A singleton on-screen back control that fades in while there is something to close or go back
 * to. On release it closes the current Zoomup, or else sends OnInputUp to the registered back
 * hotspot collider; closing a zoomup takes priority. Each frame it updates the fade, the raycast
 * layer, the label text and the hover glow from the same availability checks.
 */
using UnityEngine;

/// <summary>
/// Back button.
/// 
/// When the back button is touched, it simulates a touch on whatever it's
/// referring to.  This is usefull for connecting it to events in the 
/// main UI.
/// 
/// Any kind of thing that handles input, suche as a button or the BackSection 
/// can be registered.
/// </summary>
[AddComponentMenu("GUI/Back Button")]
public class BackButton : GameGUIItem
{
	static private BackButton s_instance;
	
    public Local3dText m_label;
    public TaggedText m_backText;
    public TaggedText m_closeZoomupText;

	[SerializeField]
	protected HoverGlow m_hoverGlow;
	
	[SerializeField]
	protected float m_fadeTime = 0.35f;
	protected float m_fadeParam = 1;
	
	protected Color m_startColor;
	protected Color m_labelStartColor;

	private Collider m_backHotspot;
		
	static public Collider BackHotspot
	{
		get
		{
			if (s_instance) return s_instance.m_backHotspot;
			return null;
		}
		set
		{
			// Assigning through the static setter does nothing while no instance exists.
			if (s_instance) s_instance.Set(value);
		}
	}
	
	private void Set(Collider c)
	{
		m_backHotspot = c;
		if (c == null)
		{
			// Clearing the hotspot drops the fade to 0, so the button disappears at once rather
			// than fading out.
			m_fadeParam = 0;
		}
	}
	
	void OnInputUp()
	{
		if (CloseZoomupAvailable)
		{
			Zoomup.Current.Close();
		}
		else if (BackAvailable)
		{
			m_backHotspot.SendMessage("OnInputUp", HybridInput.LastInputPosition, SendMessageOptions.DontRequireReceiver);
		}
	}

	protected override void Awake()
	{
		if (s_instance == null)
		{
		    s_instance = this;
		}
		else
		{
			Debug.LogWarning("Multiple Instances of BackButton singleton.");
		}
			
		// The starting colours are captured so the fade can lerp from clear up to them.
		m_startColor = renderer.material.color;
		if (m_label)
		{
			m_labelStartColor = m_label.renderer.material.color;
		}
	}

	protected override void Update()
	{
		if (GameGUIManager.Visible && Available)
		{
			// With m_fadeTime 0.35, a full fade in or out takes about 0.35 seconds, and the value
			// stays between 0 and 1.
			m_fadeParam = Mathf.Min(1.0f, m_fadeParam + Time.deltaTime / m_fadeTime);
		}
		else
		{
			m_fadeParam = Mathf.Max(0.0f, m_fadeParam - Time.deltaTime / m_fadeTime);
		}

		// When the GUI is not interactive or nothing is available, the IgnoreRaycast layer lets
		// touches pass through the button.
		gameObject.layer = (GameGUIManager.Interactive && Available ? (int)Layers.Default : (int)Layers.IgnoreRaycast);		
		renderer.material.color = Color.Lerp(Color.clear, m_startColor, m_fadeParam);

		if (m_label)
		{
			if (CloseZoomupAvailable)
			{
				if (m_label.m_text != m_closeZoomupText)
				{
					m_label.m_text = m_closeZoomupText;
				}
            }
			else if (BackAvailable)
			{
				if (m_label.m_text != m_backText)
				{
					m_label.m_text = m_backText;
				}
            }			
		}
		
		if (m_hoverGlow)
		{		
			m_hoverGlow.CanGlow = BackAvailable;
		}
	}
	
	protected bool Available
	{
		get { return BackAvailable || CloseZoomupAvailable; }
	}
	
	protected bool BackAvailable
	{
		// A hotspot whose object sits on IgnoreRaycast counts as unavailable.
		get { return (m_backHotspot != null) && (m_backHotspot.gameObject.layer != (int)Layers.IgnoreRaycast); }
	}
	
	protected bool CloseZoomupAvailable
	{
		get { return Zoomup.Current != null; }
	}
}
