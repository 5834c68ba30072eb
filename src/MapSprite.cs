/*
 * Each time it is enabled, sets the map sprite's look from two state flags. Complete wins over
 * visible; a sprite that is neither gets a null UV and the ignore layer. A null complete flag
 * counts as not complete.
 */
using UnityEngine;

/// <summary>
/// Toggle the visible state of the map sprite.
/// </summary>
public class MapSprite : MonoBehaviour
{
	public StateBool m_visibleVar;
	public StateBool m_completeVar;
	public SpriteUV m_visibleSprite;
	public SpriteUV m_completeSprite;
	
	public bool Visible
	{
		get
		{
			return m_visibleVar.Value;
		}
	}
	
	protected void OnEnable()
	{
		if(m_completeVar != null && m_completeVar.Value)
		{
			GetComponent<Sprite>().SetSpriteUV(m_completeSprite);
			Layer.SetLayerRecursive(gameObject, Layer.GetDefault(gameObject));
		}
		else if(Visible)
		{
			GetComponent<Sprite>().SetSpriteUV(m_visibleSprite);
			Layer.SetLayerRecursive(gameObject, Layer.GetDefault(gameObject));
		}
		else
		{
			GetComponent<Sprite>().SetSpriteUV(null);
			Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
		}
	}
}
