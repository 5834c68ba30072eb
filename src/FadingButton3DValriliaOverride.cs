using UnityEngine;

// This fading button fades only with the GameGUIManager and alows the button to fade in and function in the Valrilia GUI
[AddComponentMenu("")]
public class FadingButton3DValriliaOverride : FadingGUIItem
{
    private void OnInputUp()
    {
        // The button also works whenever a Valrilia manager exists, even while the GUI is not
        // interactive.
        if(GameGUIManager.Interactive || InValrilia)
        {
            SendMessage("OnButtonPressed");
        }
    }

    //are we in the Valrilia or not?
    private bool InValrilia
    {
        get
        {
            return null != ValriliaManager.Instance;
        }
    }

    /// <summary>
    /// This mirrors the base Update with InValrilia added to each visibility and interactivity
    /// test. It does not call base.
    /// </summary>
    protected override void Update()
    {
        // m_fadeParam stays in 0..1 and takes m_fadeTime seconds to go fully in or out.
        if(GameGUIManager.Visible || InValrilia) //show the button if we're also in the valrilia along with the GameGUIManager
            m_fadeParam = Mathf.Min(1.0f, m_fadeParam + Time.deltaTime / m_fadeTime);
        else
            m_fadeParam = Mathf.Max(0.0f, m_fadeParam - Time.deltaTime / m_fadeTime);
        
        if(renderer)
        {
            renderer.material.color = Color.Lerp(Color.clear, m_startColor, m_fadeParam);
        }

        OnGUIText oGT = GetComponent<OnGUIText>();
        if(oGT)
        {
            oGT.Visible = (GameGUIManager.Visible || InValrilia) && !FullscreenFader.Visible;
        }

        gameObject.layer = (GameGUIManager.Interactive || InValrilia) ?
                    (int)Layers.Default
                :   (int)Layers.IgnoreRaycast;
    }
}
