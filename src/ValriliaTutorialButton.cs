/*
 * Sends input-up to the tutorial as next, previous or end calls, chosen by the flags, and swaps
 * the sprite UV while hovered.
 */
using UnityEngine;

public class ValriliaTutorialButton : MonoBehaviour
{
    [SerializeField] protected bool m_nextPage;
    [SerializeField] protected bool m_prevPage;
    [SerializeField] protected bool m_endTutorial;
    [SerializeField] protected ValriliaTutorial m_tutorial;
    [SerializeField] protected Sprite m_sprite;
    [SerializeField] protected SpriteUV m_normalUV;
    [SerializeField] protected SpriteUV m_hoveredUV;

    private void OnInputUp()
    {
        // The flags are independent; if several are set, all fire in the order next, previous,
        // end.
        if(m_nextPage) { m_tutorial.NextPage(); }
        if(m_prevPage) { m_tutorial.PrevPage(); }
        if(m_endTutorial) { m_tutorial.EndTutorial(); }
    }

    private void Update()
    {
        // This is checked every frame, so the normal UV returns as soon as the hover moves
        // elsewhere.
        if (HybridInput.LastHovered == gameObject)
        {
            m_sprite.SetSpriteUV(m_hoveredUV);
        }
        else
        {
            m_sprite.SetSpriteUV(m_normalUV);
        }
    }
}
