/*
 * Fades its renderer's color between clear and its starting color as GameGUIManager visibility
 * changes. It also hides any OnGUIText while a fullscreen fade is visible, and puts the object on
 * a raycast-ignoring layer whenever the GUI is not interactive.
 */
using UnityEngine;

[AddComponentMenu("GUI/Fading GUI Item")]
public class FadingGUIItem : GameGUIItem
{
    protected Color m_startColor;
    protected float m_fadeParam;
    [SerializeField]
    protected float m_fadeTime = 0.35f;

    protected virtual void Start()
    {
        // The initial material color is the fully faded-in target.
        m_startColor = renderer.material.color;
    }

    protected override void Update()
    {
        // The fade moves by deltaTime / m_fadeTime per frame, so at 0.35 a full fade takes 0.35
        // seconds; Min and Max keep it within 0 to 1.
        if(GameGUIManager.Visible)
            m_fadeParam = Mathf.Min(1.0f, m_fadeParam + Time.deltaTime / m_fadeTime);
        else
            m_fadeParam = Mathf.Max(0.0f, m_fadeParam - Time.deltaTime / m_fadeTime);
        
        if(renderer != null)
        {
            renderer.material.color = Color.Lerp(Color.clear, m_startColor, m_fadeParam);
        }

        OnGUIText oGT = GetComponent<OnGUIText>();
        if(oGT != null)
        {
            oGT.Visible = GameGUIManager.Visible && !FullscreenFader.Visible;
        }

        gameObject.layer = GameGUIManager.Interactive ? 
                    (int)Layers.Default
                :   (int)Layers.IgnoreRaycast;
    }
}
