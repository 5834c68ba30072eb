/*
 * Shows a sprite UV on this object's Sprite when the state flag is set, and clears it otherwise,
 * each time the object is enabled.
 */
using UnityEngine;

public class BookCollectable : MonoBehaviour
{
    public StateBool m_visibleVar;
    public SpriteUV m_visibleSprite;

    public bool Visible
    {
        get
        {
            return m_visibleVar.Value;
        }
    }

    protected void OnEnable()
    {
        if(Visible)
            GetComponent<Sprite>().SetSpriteUV(m_visibleSprite);
        else
            GetComponent<Sprite>().SetSpriteUV(null);
    }
}
