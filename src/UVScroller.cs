using UnityEngine;

/// <summary>
/// Scrolls its renderer's main texture offset by m_bgScrollRate per second.
/// </summary>
[AddComponentMenu("Miscellaneous/UV Scroller")]
public class UVScroller : MonoBehaviour
{
	public Vector2 m_bgScrollRate;

	public Vector2 BgOffset
	{
		get { return renderer.material.GetTextureOffset("_MainTex"); }
		set { renderer.material.SetTextureOffset("_MainTex", value); }
	}

	protected void Update()
	{
		BgOffset += m_bgScrollRate * Time.deltaTime;
	}
}
