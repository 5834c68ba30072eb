/*
 * A journal arrow that turns the book one page back or forward when pressed, and that shows or
 * hides itself when Book sets Show.
 */
using UnityEngine;

public class BookPageButton : MonoBehaviour
{
    public bool m_prevPage;

    public SpriteUV m_spriteUV;

    protected Sprite m_sprite;

    public StateBool m_suppressionStateBool;

    public void OnInputDown()
    {
        if(m_prevPage)
            Book.PrevPage();
        else
            Book.NextPage();
    }

    public bool Show
    {
        set
        {
            // When hidden or suppressed, the sprite is cleared and the object moves to the
            // raycast-ignoring layer, so it no longer receives input.
            if(value && !m_suppressionStateBool.Value)
            {
                m_sprite.SetSpriteUV(m_spriteUV);
                gameObject.layer = (int)Layers.Default; // Default
            }
            else
            {
                m_sprite.SetSpriteUV(null);
                gameObject.layer = (int)Layers.IgnoreRaycast; // Ignore Raycast
            }
        }
    }

    public void Awake()
    {
        m_sprite = GetComponent<Sprite>();
    }
}
