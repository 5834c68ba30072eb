using System;
using UnityEngine;

[Serializable]
public class ScrollerData
{
	public Material AttachedMaterial
	{
		get
		{
			if (this.m_CMaterial == null)
			{
				this.m_CMaterial = this.Scroller.material;
			}
			return this.m_CMaterial;
		}
	}

	public float XScale
	{
		get
		{
			return this.Scroller.transform.localScale.x;
		}
	}

	public void Update()
	{
		this.AttachedMaterial.SetTextureOffset("_MainTex", this.AttachedMaterial.GetTextureOffset("_MainTex") + this.ScrollRate * Time.deltaTime);
	}

	public Renderer Scroller;

	public Vector2 ScrollRate;

	private Material m_CMaterial;
}
