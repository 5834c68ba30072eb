/*
 * Builds the text mesh the same way as its base class, swaps it into the MeshFilter, then scales
 * the transform so the mesh fits a target width and height. A target of zero leaves that axis
 * unscaled, and the result is multiplied by m_shrinkWrapScale.
 */
using UnityEngine;

/// <summary>
/// An extension of the PixelCorrectSpriteText to allow for "Shrink Wrapping" the generated text mesh
/// </summary>
public class ShrinkWrappedSpriteText : PixelCorrectSpriteText
{
	[SerializeField] protected float m_shrinkWrapWidth;
	[SerializeField] protected float m_shrinkWrapHeight;
	[SerializeField] protected float m_shrinkWrapScale = 1f;	
	
	/// <summary>
	/// builds the final mesh by chaining collector mesh classes
	/// </summary>
	public override void RebuildMesh()
	{
		if(Font == null)
		{
			Debug.LogError("Cannot rebuild mesh with no Font", this);
			return;
		}

		if(RichText)
		{
			if(m_reparse)
			{
				m_parsedText = ParseMarkup();
			}
		}
		else
		{
			m_parsedText = Text;
			m_markup = null;
		}
		var mesh = BuildMesh(m_parsedText, Alignment, Anchor, LineSpacing, true, WrapWidth, m_markup);
		var meshFilter = GetComponent<MeshFilter>();
		if(meshFilter != null)
		{
			// In the editor outside play mode, an unchanged new mesh is discarded so the filter
			// keeps its existing shared mesh.
			if(Application.isEditor && !Application.isPlaying)
			{
				if(IsIdenticalMesh(mesh, meshFilter.sharedMesh))
				{
					DestroyImmediate(mesh);
				}
				else
				{
					DestroyImmediate(meshFilter.sharedMesh);	
					meshFilter.sharedMesh = mesh;
				}
			}
			else
			{
				Destroy(meshFilter.sharedMesh);
				meshFilter.sharedMesh = mesh;
			}
		}
		// Each axis scale is capped at 1, so text only shrinks: a width of 2 against a mesh 4 wide
		// gives 0.5, and against a mesh 1 wide gives 1.
		float sx = Mathf.Min(1f, m_shrinkWrapWidth/(meshFilter.sharedMesh.bounds.size.x));
		float sy = Mathf.Min(1f, m_shrinkWrapHeight/(meshFilter.sharedMesh.bounds.size.y));
		if(m_shrinkWrapWidth == 0f) sx = 1f;
		if(m_shrinkWrapHeight == 0f) sy = 1f;
		
		if(sx != transform.localScale.x || sy != transform.localScale.y)
		{
			transform.localScale = new Vector3(sx, sy, 1f) * m_shrinkWrapScale;
		}
	}
}
