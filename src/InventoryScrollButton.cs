/*
 * Scroll arrow that shifts the inventory window by m_adjustment entries when released on. Each
 * frame it sets its layer, hover or regular art and child visibility from its own Hidden flag,
 * InventoryDisplay.Hidden and the GUI manager state.
 */
using UnityEngine;

[AddComponentMenu("GUI/Inventory/Inventory Scroll Button")]
public class InventoryScrollButton : MonoBehaviour
{
    public int m_adjustment;
    public Sprite m_sprite;
    public SpriteUV m_regularUV;
    public SpriteUV m_hoverUV;
    public bool Hidden { get; set; }

    protected void OnInputUp()
    {
        InventoryDisplay.AdjustScrollTarget(m_adjustment);
    }

    protected void Update()
    {
        // Moved to IgnoreRaycast whenever the GUI is not interactive or either Hidden flag is set,
        // so raycasts pass through a hidden arrow.
        gameObject.layer = GameGUIManager.Interactive && !Hidden && !InventoryDisplay.Hidden ? (int)Layers.Default : (int)Layers.IgnoreRaycast;

        // Visibility also follows GameGUIManager.Visible, which the layer check above does not
        // use.
        bool hide = (Hidden || InventoryDisplay.Hidden || !GameGUIManager.Visible);
        if (hide)
        {
            m_sprite.SetSpriteUV(null);
        }
        else if (HybridInput.LastHovered == gameObject && m_sprite.GetSpriteUV() != m_hoverUV)
        {
            // The current UV is compared before each swap so SetSpriteUV runs only when the art
            // has to change.
            m_sprite.SetSpriteUV(m_hoverUV);
        }
        else if (HybridInput.LastHovered != gameObject && m_sprite.GetSpriteUV() != m_regularUV)
        {
            m_sprite.SetSpriteUV(m_regularUV);
        }

        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(!hide);
        }
    }
}
