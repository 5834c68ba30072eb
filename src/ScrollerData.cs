/*
 * Scroll settings for one renderer, used by LensMover. The material is fetched once and cached,
 * and Update moves its main texture offset by ScrollRate per second.
 */
using System;
using UnityEngine;

[Serializable]
public class ScrollerData
{
	public Material AttachedMaterial
	{
		get
		{
			if (m_CMaterial == null)
			{
				m_CMaterial = Scroller.material;
			}
			return m_CMaterial;
		}
	}

	public float XScale
	{
		get
		{
			return Scroller.transform.localScale.x;
		}
	}

	public void Update()
	{
		AttachedMaterial.SetTextureOffset("_MainTex", AttachedMaterial.GetTextureOffset("_MainTex") + ScrollRate * Time.deltaTime);
	}

	public Renderer Scroller;

	public Vector2 ScrollRate;

	private Material m_CMaterial;
}
