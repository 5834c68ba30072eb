using UnityEngine;

// A SpriteText whose lines start on whole units (pixels), so that its glyphs are not resampled.
[AddComponentMenu("Text/PixelCorrectSpriteText")]
public class PixelCorrectSpriteText : SpriteText
{
	public override void RebuildMesh()
	{
		if (Font == null)
		{
			Debug.LogError("Cannot rebuild mesh with no Font", this);
			return;
		}
		if (RichText)
		{
			if (m_reparse)
			{
				m_parsedText = ParseMarkup();
			}
		}
		else
		{
			m_parsedText = Text;
			m_markup = null;
		}
		Mesh mesh = BuildMesh(m_parsedText, Alignment, Anchor, LineSpacing, true, WrapWidth, m_markup);
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter == null)
		{
			return;
		}
		if (Application.isEditor && !Application.isPlaying)
		{
			if (IsIdenticalMesh(mesh, meshFilter.sharedMesh))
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
}
