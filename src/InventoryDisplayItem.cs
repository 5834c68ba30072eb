/*
 * Draws one inventory item as an icon sprite plus quantity sprites, showing either the numerator
 * alone or numerator over denominator. Hide and Show blank or restore every sprite, while
 * SetQuantityDisplayed caches the two numbers so they can be redrawn when the entry is shown
 * again. InventoryDisplay passes held quantity and Seeking as the pair.
 */
using UnityEngine;

/// <summary>
/// Handles displaying a single InventoryItem. Called and managed by InventoryDisplay.
/// </summary>
[AddComponentMenu("GUI/Inventory/Inventory Display Item")]
public class InventoryDisplayItem : MonoBehaviour
{
    // the inventory item this instance is displaying
    public Sprite m_icon;
    /// <summary>
    /// Starts false, so a fresh instance draws nothing until its first Show.
    /// </summary>
    protected bool m_shown;
    protected InventoryItem m_item;

    // sprites for numerator, denominator, and divider of quantity text
    public Sprite m_numeratorSprite;
    public Sprite m_denominatorSprite;
    public Sprite m_separatorSprite;
    public SpriteUV m_separatorSpriteUV;
    public Transform m_numeratorAlonePos;
    public Transform m_numeratorWithDenomPos;

    // need this information to be able to reset the quantity sprites after lots of animations and such
    protected int m_numerator;
    protected int m_denominator;

    // quantity sprites
    public SpriteUV[] m_quantitySpriteUVs;

    /// <summary>
    /// Redraws the icon only when shown; otherwise Show picks up the new item later.
    /// </summary>
    public InventoryItem Item 
    {
        get { return m_item; }
        set
        {
            m_item = value;
            if (m_shown) 
            {
                m_icon.SetSpriteUV(m_item.m_icon);
            }
        }
    }

    public Color IconColor
    {
        set { m_icon.renderer.material.color = value; }
    }

    public Color CountColor
    {
        set
        {
            m_numeratorSprite.renderer.material.color = value;
            m_denominatorSprite.renderer.material.color = value;
            m_separatorSprite.renderer.material.color = value;
        }
    }

    /// <summary>
    /// Blanks all four sprites but keeps the cached counts, so a later Show redraws the same
    /// numbers.
    /// </summary>
    public void Hide()
    {
        if (m_shown)
        {
            m_shown = false;
            m_icon.SetSpriteUV(null);
            m_numeratorSprite.SetSpriteUV(null);
            m_denominatorSprite.SetSpriteUV(null);
            m_separatorSprite.SetSpriteUV(null);
        }
    }

    public void Show()
    {
        if (!m_shown)
        {
            m_shown = true;
            m_icon.SetSpriteUV(m_item.m_icon);
            UpdateQuantitySprites();
        }
    }

    /// <summary>
    /// Skips all work when the pair is unchanged; while hidden it only stores the values for the
    /// next Show.
    /// </summary>
    public void SetQuantityDisplayed(int numerator, int denominator)
    {
        // this optimization will keep the quantity sprite UV from constantly being updated potentially decrease garbage collection overhead.
        if (numerator == m_numerator && denominator == m_denominator)
        {
            return;
        }

        m_numerator = numerator;
        m_denominator = denominator;

        if (m_shown)
        {
            UpdateQuantitySprites();
        }
    }

    /// <summary>
    /// With no denominator, a count below 2 draws no number and 2 or more draws the numerator at
    /// the standalone position. With a denominator, it draws numerator, separator and denominator,
    /// moving the numerator to the paired position; 1 held of 3 sought shows as 1 over 3. Both
    /// counts index m_quantitySpriteUVs directly, so they must be within its length.
    /// </summary>
    protected void UpdateQuantitySprites()
    {
        if (m_denominator == 0)
        {
            m_denominatorSprite.SetSpriteUV(null);
            m_separatorSprite.SetSpriteUV(null);

            if (m_numerator >= 2)
            {
                m_numeratorSprite.SetSpriteUV(m_quantitySpriteUVs[m_numerator]);
                m_numeratorSprite.transform.localPosition = m_numeratorAlonePos.localPosition;
                m_numeratorSprite.transform.localRotation = m_numeratorAlonePos.localRotation;
                m_numeratorSprite.transform.localScale = m_numeratorAlonePos.localScale;
            }
            else
            {
                m_numeratorSprite.SetSpriteUV(null);
            }
        }
        else
        {
            m_numeratorSprite.SetSpriteUV(m_quantitySpriteUVs[m_numerator]);
            m_denominatorSprite.SetSpriteUV(m_quantitySpriteUVs[m_denominator]);
            m_separatorSprite.SetSpriteUV(m_separatorSpriteUV);
            m_numeratorSprite.transform.localPosition = m_numeratorWithDenomPos.localPosition;
            m_numeratorSprite.transform.localRotation = m_numeratorWithDenomPos.localRotation;
            m_numeratorSprite.transform.localScale = m_numeratorWithDenomPos.localScale;
        }
    }

}
