/*
 * Forwards a press on this tile to the tile swap puzzle by its Index, and lets the puzzle re-align
 * the tile's sprite after a move; the sprite is found on the object or in its children.
 */
using UnityEngine;

[AddComponentMenu("Activity/Tile Swap/Tile")]
public class TileSwapTile : MonoBehaviour
{
    private Sprite m_CSprite;

    private void Start()
    {
        m_CSprite = GetComponent<Sprite>();
        if (m_CSprite == null) m_CSprite = GetComponentInChildren<Sprite>();
    }

    public int Index { get; set; }
    public int Position { get; set; }

    public void OnInputDown()
    {
        TileSwapPuzzle.SelectedTile(Index);
    }

    public void Align()
    {
        if (m_CSprite != null)
        {
            m_CSprite.AlignToScreen();
        }
    }
}
