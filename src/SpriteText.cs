/*
 * Draws a string as a generated mesh of glyph quads from a dynamic Font. While the game is
 * playing, the property setters register the component with DynamicFontManager and report each
 * change as either a text change or a non-text change. Text changes also set m_reparse, so
 * rich-text markup is parsed again. RebuildMesh fills m_parsedText and m_markup, then BuildMesh
 * asks WordWrapper.GetWrap for line breaks and places every glyph using GetHorizontalOffset and
 * GetVerticalOffset. The finished mesh then replaces the MeshFilter's shared mesh.
 * RequestCharacters reads the same parsed text, and m_registered tracks registration across Awake,
 * OnDestroy and the Font setter.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
[AddComponentMenu("Text/SpriteText")]
public class SpriteText : MonoBehaviour, IDynamicFontUser
{
	/// <summary>
	/// Extra horizontal advance added after each space or no-break space in BuildMesh. It is
	/// neither public nor marked [SerializeField], so Unity does not save it and it starts at 0.
	/// </summary>
	protected float m_spaceWidthModifier;

	[SerializeField]
	protected Font m_font;

	[SerializeField]
	protected string m_text;

	[SerializeField]
	protected TextAnchor m_anchor;

	[SerializeField]
	protected TextAlignment m_alignment;

	/// <summary>
	/// When this is 0 or less, GetWrap skips width-based wrapping, so lines break only at '\n'.
	/// </summary>
	[SerializeField]
	protected float m_wrapWidth;

	/// <summary>
	/// Passed to Font.GetCharacterInfo unless markup sets a size. GetVerticalOffset replaces 0 with
	/// metrics.DefaultFontSize.
	/// </summary>
	[SerializeField]
	protected int m_fontSize;

	[SerializeField]
	protected FontStyle m_fontStyle;

	[SerializeField]
	protected bool m_richText;

	[SerializeField]
	protected float m_lineSpacing = 1f;

	/// <summary>
	/// True while this component is registered with DynamicFontManager. Checking it prevents a
	/// second Register call or a Deregister without a matching Register.
	/// </summary>
	protected bool m_registered;

	/// <summary>
	/// Starts true, so the first rich-text rebuild or character request parses the markup.
	/// </summary>
	protected bool m_reparse = true;

	/// <summary>
	/// Holds the text with markup tags removed, or the plain Text when RichText is off. BuildMesh
	/// and RequestCharacters read this field, not Text.
	/// </summary>
	protected string m_parsedText;

	/// <summary>
	/// Markup spans sorted by Offset, which index into m_parsedText. Set to null when RichText is
	/// off.
	/// </summary>
	protected List<RichTextMarkup.Markup> m_markup;

	public Font Font
	{
		get
		{
			return m_font;
		}
		set
		{
			if (m_font == value)
			{
				return;
			}
			// In play mode, the component deregisters while m_font still holds the old font and
			// registers again only if the new font is non-null. Setting null therefore leaves it
			// unregistered. In the editor only the field changes.
			if (Application.isPlaying)
			{
				if (m_font != null && m_registered)
				{
					m_registered = false;
					DynamicFontManager.Deregister(this);
				}
				m_font = value;
				if (m_font != null)
				{
					DynamicFontManager.Register(this);
					m_registered = true;
				}
			}
			else
			{
				m_font = value;
			}
		}
	}

	public string Text
	{
		get
		{
			return m_text;
		}
		set
		{
			// All the setters below follow this pattern: an equal value does nothing, and
			// notifications happen only in play mode. Text, FontSize, FontStyle and RichText call
			// OnTextChange. Anchor, Alignment, LineSpacing, WrapWidth and SpaceWidthModifier call
			// OnNonTextChange.
			if (m_text != value)
			{
				m_text = value;
				if (Application.isPlaying)
				{
					OnTextChange();
				}
			}
		}
	}

	public TextAnchor Anchor
	{
		get
		{
			return m_anchor;
		}
		set
		{
			if (m_anchor != value)
			{
				m_anchor = value;
				if (Application.isPlaying)
				{
					OnNonTextChange();
				}
			}
		}
	}

	public TextAlignment Alignment
	{
		get
		{
			return m_alignment;
		}
		set
		{
			if (m_alignment != value)
			{
				m_alignment = value;
				if (Application.isPlaying)
				{
					OnNonTextChange();
				}
			}
		}
	}

	public float LineSpacing
	{
		get
		{
			return m_lineSpacing;
		}
		set
		{
			if (m_lineSpacing != value)
			{
				m_lineSpacing = value;
				if (Application.isPlaying)
				{
					OnNonTextChange();
				}
			}
		}
	}

	public float WrapWidth
	{
		get
		{
			return m_wrapWidth;
		}
		set
		{
			if (m_wrapWidth != value)
			{
				m_wrapWidth = value;
				if (Application.isPlaying)
				{
					OnNonTextChange();
				}
			}
		}
	}

	public int FontSize
	{
		get
		{
			return m_fontSize;
		}
		set
		{
			if (m_fontSize != value)
			{
				m_fontSize = value;
				if (Application.isPlaying)
				{
					OnTextChange();
				}
			}
		}
	}

	public FontStyle FontStyle
	{
		get
		{
			return m_fontStyle;
		}
		set
		{
			if (m_fontStyle != value)
			{
				m_fontStyle = value;
				if (Application.isPlaying)
				{
					OnTextChange();
				}
			}
		}
	}

	public float SpaceWidthModifier
	{
		get
		{
			return m_spaceWidthModifier;
		}
		set
		{
			if (m_spaceWidthModifier != value)
			{
				m_spaceWidthModifier = value;
				if (Application.isPlaying)
				{
					OnNonTextChange();
				}
			}
		}
	}

	public bool RichText
	{
		get
		{
			return m_richText;
		}
		set
		{
			if (m_richText != value)
			{
				m_richText = value;
				if (Application.isPlaying)
				{
					OnTextChange();
				}
			}
		}
	}

	/// <summary>
	/// Registers on the first change even when no font is set. It then marks the markup for
	/// reparsing before telling the manager, so a rebuild triggered by that call sees the new
	/// state.
	/// </summary>
	protected void OnTextChange()
	{
		if (!m_registered)
		{
			DynamicFontManager.Register(this);
			m_registered = true;
		}
		m_reparse = true;
		DynamicFontManager.TextChange(this);
	}

	/// <summary>
	/// Same as OnTextChange but keeps the current parse, because layout-only changes do not alter
	/// m_parsedText or m_markup.
	/// </summary>
	protected void OnNonTextChange()
	{
		if (!m_registered)
		{
			DynamicFontManager.Register(this);
			m_registered = true;
		}
		DynamicFontManager.NonTextChange(this);
	}

	/// <summary>
	/// Passed to BuildMesh as forceIntegerOffset. Subclasses return true to snap line offsets and
	/// glyph x positions to whole units.
	/// </summary>
	protected virtual bool PixelCorrect { get { return false; } }

	/// <summary>
	/// Parses the markup if needed, builds a new mesh, and hands it to the MeshFilter, destroying
	/// whichever mesh is no longer used. Without a Font it logs an error and changes nothing.
	/// </summary>
	public virtual void RebuildMesh()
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
		// m_markup is null here when RichText is off, so every character uses the component's size
		// and style.
		Mesh mesh = BuildMesh(m_parsedText, Alignment, Anchor, LineSpacing, PixelCorrect, WrapWidth, m_markup);
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter == null)
		{
			// A new mesh is created before this check, so with no MeshFilter that mesh is simply
			// left unused.
			return;
		}
		// In edit mode, Unity needs DestroyImmediate because Destroy is not allowed outside play
		// mode. A new mesh that matches the stored one is thrown away, so sharedMesh is left as it
		// was. In play mode the old mesh is destroyed with the deferred Destroy.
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

	/// <summary>
	/// Shortcut overload: left-aligned, centred anchor, line spacing 1, no integer snapping, no
	/// wrapping and no markup.
	/// </summary>
	public Mesh BuildMesh(string text)
	{
		return BuildMesh(text, TextAlignment.Left, TextAnchor.MiddleCenter, 1f, false, 0f);
	}

	/// <summary>
	/// Lays out one quad per drawn character. It first collects lines from WordWrapper.GetWrap,
	/// then for each line gets a horizontal and a vertical offset and advances x by each glyph's
	/// width. A null text becomes empty, which gives a mesh with no vertices.
	/// </summary>
	public Mesh BuildMesh(string text, TextAlignment alignment, TextAnchor anchor, float lineHeightMultiplier, bool forceIntegerOffset, float wrapWidth, List<RichTextMarkup.Markup> markup = null)
	{
		if (text == null)
		{
			text = string.Empty;
		}
		// Truncating means at most 16250 × 4 = 65000 vertices and 16250 × 6 = 97500 triangle
		// indices.
		if (text.Length > 16250)
		{
			Debug.LogWarning("Strings longer than 16250 characters are not supported, shortening string");
			text = text.Substring(0, 16250);
		}
		Mesh mesh = new Mesh();
		// Arrays are sized for every character of the text. Quads are packed by charIndex, so
		// slots for characters dropped at line breaks stay zero-filled at the end.
		Vector3[] vertices = new Vector3[text.Length * 4];
		Vector2[] uvs = new Vector2[vertices.Length];
		int[] triangles = new int[text.Length * 6];
		Color32[] colors = new Color32[vertices.Length];
		List<int> lineStarts = new List<int>();
		List<int> lineLengths = new List<int>();
		List<float> lineWidths = new List<float>();
		int lineStart = 0;
		float maxLineWidth = 0f;
		float ascent = 0f;
		// Without metrics, ascent and yOffset stay 0, so every line is placed at the same height.
		FontMetrics metrics = FontSettings.GetMetrics(Font, FontStyle);
		if (metrics != null)
		{
			ascent = metrics.Ascender * metrics.DefaultFontSize;
		}
		while (true)
		{
			int breakIndex;
			int breakLength;
			float lineWidth;
			bool wrap = WordWrapper.GetWrap(text, lineStart, m_font, wrapWidth, out breakIndex, out breakLength, out lineWidth, FontSize, FontStyle, markup);
			lineStarts.Add(lineStart);
			lineWidths.Add(lineWidth);
			maxLineWidth = Mathf.Max(maxLineWidth, lineWidth);
			if (wrap)
			{
				lineLengths.Add(breakIndex - lineStart);
				lineStart = breakIndex + breakLength;
				continue;
			}
			lineLengths.Add(text.Length - lineStart);
			break;
		}
		int charIndex = 0;
		RichTextMarkup.Markup activeMarkup = new RichTextMarkup.Markup();
		for (int i = 0; i < lineStarts.Count; i++)
		{
			float xOffset = GetHorizontalOffset(alignment, anchor, lineWidths[i], maxLineWidth, forceIntegerOffset);
			float yOffset = 0f;
			if (metrics != null)
			{
				// The added ascent uses metrics.DefaultFontSize, while GetVerticalOffset scales by
				// FontSize.
				yOffset = GetVerticalOffset(anchor, i, lineWidths.Count, FontSize, metrics, LineSpacing, forceIntegerOffset) + ascent;
			}
			for (int j = lineStarts[i]; j < lineStarts[i] + lineLengths[i]; j++)
			{
				RichTextMarkup.Markup.GetActiveMarkup(activeMarkup, j, markup);
				// A markup size overrides FontSize for this character, and the markup style is
				// merged with the component's FontStyle.
				int fontSize = ((!activeMarkup.Size.HasValue) ? FontSize : activeMarkup.Size.Value);
				FontStyle fontStyle = FontStylex.Merge(FontStyle, activeMarkup.FontStyle);
				// A character the font cannot supply still uses up a slot. Its quad stays all
				// zeros and it adds no advance.
				if (!Font.GetCharacterInfo(text[j], out CharacterInfo info, fontSize, fontStyle))
				{
					charIndex++;
					continue;
				}
				int vertexIndex = charIndex * 4;
				int triangleIndex = charIndex * 6;
				// GetHorizontalOffset only truncates the starting offset. The glyph widths added
				// below can be fractional, so each quad is rounded again here.
				float x = (forceIntegerOffset ? Mathf.Round(xOffset) : xOffset);
				vertices[vertexIndex] = new Vector3(info.vert.x + x, info.vert.y + yOffset, 0f);
				vertices[vertexIndex + 1] = new Vector3(info.vert.xMax + x, info.vert.y + yOffset, 0f);
				vertices[vertexIndex + 2] = new Vector3(info.vert.x + x, info.vert.yMax + yOffset, 0f);
				vertices[vertexIndex + 3] = new Vector3(info.vert.xMax + x, info.vert.yMax + yOffset, 0f);
				uvs[vertexIndex] = new Vector2(info.uv.x, info.uv.yMax);
				uvs[vertexIndex + 1] = new Vector2(info.uv.xMax, info.uv.yMax);
				uvs[vertexIndex + 2] = new Vector2(info.uv.x, info.uv.y);
				uvs[vertexIndex + 3] = new Vector2(info.uv.xMax, info.uv.y);
				// For flipped glyphs, the UVs of diagonal corners 0 and 3 are swapped.
				if (info.flipped)
				{
					Vector2 swap = uvs[vertexIndex];
					uvs[vertexIndex] = uvs[vertexIndex + 3];
					uvs[vertexIndex + 3] = swap;
				}
				// A markup colour tints all four vertices. Without one, the vertices are opaque
				// white.
				if (activeMarkup.Color32.HasValue)
				{
					colors[vertexIndex] = activeMarkup.Color32.Value;
					colors[vertexIndex + 1] = activeMarkup.Color32.Value;
					colors[vertexIndex + 2] = activeMarkup.Color32.Value;
					colors[vertexIndex + 3] = activeMarkup.Color32.Value;
				}
				else
				{
					colors[vertexIndex] = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
					colors[vertexIndex + 1] = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
					colors[vertexIndex + 2] = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
					colors[vertexIndex + 3] = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
				}
				// Two triangles, (0,1,2) and (1,3,2), share the edge from vertex 1 to vertex 2 and
				// together cover the quad.
				triangles[triangleIndex] = vertexIndex;
				triangles[triangleIndex + 1] = vertexIndex + 1;
				triangles[triangleIndex + 2] = vertexIndex + 2;
				triangles[triangleIndex + 3] = vertexIndex + 1;
				triangles[triangleIndex + 4] = vertexIndex + 3;
				triangles[triangleIndex + 5] = vertexIndex + 2;
				xOffset += info.width;
				if (text[j] == ' ' || text[j] == '\u00a0')
				{
					xOffset += SpaceWidthModifier;
				}
				charIndex++;
			}
		}
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		mesh.colors32 = colors;
		mesh.name = "Generated Text Mesh";
		return mesh;
	}

	/// <summary>
	/// The anchor sets where x = 0 falls on the widest line, and the alignment sets where each line
	/// sits within that width. For example, with Center alignment and a centre anchor, a 40-wide
	/// line starts at -20. With any other alignment (the final branches), a left anchor,
	/// maxLineWidth 100 and a 60-wide line, it starts at 40. The int cast truncates toward zero, so
	/// -20.5 becomes -20.
	/// </summary>
	public static float GetHorizontalOffset(TextAlignment alignment, TextAnchor anchor, float currentLineWidth, float maxLineWidth, bool forceInteger)
	{
		float result;
		if (alignment == TextAlignment.Left)
		{
			if (anchor == TextAnchor.UpperLeft || anchor == TextAnchor.MiddleLeft || anchor == TextAnchor.LowerLeft)
			{
				result = 0f;
			}
			else if (anchor == TextAnchor.UpperCenter || anchor == TextAnchor.MiddleCenter || anchor == TextAnchor.LowerCenter)
			{
				result = (0f - maxLineWidth) / 2f;
			}
			else
			{
				result = 0f - maxLineWidth;
			}
		}
		else if (alignment == TextAlignment.Center)
		{
			if (anchor == TextAnchor.UpperLeft || anchor == TextAnchor.MiddleLeft || anchor == TextAnchor.LowerLeft)
			{
				result = (maxLineWidth - currentLineWidth) / 2f;
			}
			else if (anchor == TextAnchor.UpperCenter || anchor == TextAnchor.MiddleCenter || anchor == TextAnchor.LowerCenter)
			{
				result = (0f - currentLineWidth) / 2f;
			}
			else
			{
				result = (0f - currentLineWidth - maxLineWidth) / 2f;
			}
		}
		else if (anchor == TextAnchor.UpperLeft || anchor == TextAnchor.MiddleLeft || anchor == TextAnchor.LowerLeft)
		{
			result = maxLineWidth - currentLineWidth;
		}
		else if (anchor == TextAnchor.UpperCenter || anchor == TextAnchor.MiddleCenter || anchor == TextAnchor.LowerCenter)
		{
			result = maxLineWidth / 2f - currentLineWidth;
		}
		else
		{
			result = 0f - currentLineWidth;
		}
		if (forceInteger)
		{
			result = (int)result;
		}
		return result;
	}

	public static float GetVerticalOffset(TextAnchor anchor, int lineNumber, int lineTotal, float fontSize, FontMetrics metrics, float lineSpacingMultiplier, bool forceInteger)
	{
		if (fontSize == 0f)
		{
			fontSize = metrics.DefaultFontSize;
		}
		float result;
		float ascent = metrics.Ascender * fontSize;
		float descent = metrics.Descender * fontSize;
		float lineGap = metrics.LineGap * fontSize;
		float lineHeight = ascent - descent;
		float spacing = lineGap * lineSpacingMultiplier + (ascent - descent + lineGap) * (lineSpacingMultiplier - 1f);
		if (anchor == TextAnchor.UpperLeft || anchor == TextAnchor.UpperCenter || anchor == TextAnchor.UpperRight)
		{
			result = (float)lineNumber * (0f - (lineHeight + spacing)) - ascent;
		}
		else if (anchor == TextAnchor.MiddleLeft || anchor == TextAnchor.MiddleCenter || anchor == TextAnchor.MiddleRight)
		{
			result = ((float)lineTotal * (lineHeight + spacing) - spacing) / 2f - (float)lineNumber * (lineHeight + spacing) - ascent;
		}
		else
		{
			result = (float)(lineTotal - 1) * (lineHeight + spacing) - descent - (float)lineNumber * (lineHeight + spacing);
		}
		if (forceInteger)
		{
			result = (int)result;
		}
		return result;
	}

	/// <summary>
	/// Asks the font to add the parsed text's glyphs to its texture. Consecutive characters with
	/// the same size and style are grouped into one request. For example, "abCD" with "CD" at
	/// markup size 20 requests "ab" at FontSize and then "CD" at 20.
	/// </summary>
	public void RequestCharacters()
	{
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
		if (m_parsedText == null || m_parsedText.Length <= 0)
		{
			return;
		}
		FontStyle fontStyle = FontStyle;
		int fontSize = FontSize;
		int runStart = 0;
		int runLength = 0;
		RichTextMarkup.Markup markup = new RichTextMarkup.Markup();
		for (int i = 0; i < m_parsedText.Length; i++)
		{
			RichTextMarkup.Markup.GetActiveMarkup(markup, i, m_markup);
			int charFontSize = ((!markup.Size.HasValue) ? FontSize : markup.Size.Value);
			FontStyle charFontStyle = FontStylex.Merge(markup.FontStyle, FontStyle);
			// If the first character already differs from the component's size or style, an empty
			// run is requested first, because runLength is still 0 at that point.
			if (charFontSize != fontSize || charFontStyle != fontStyle)
			{
				Font.RequestCharactersInTexture(m_parsedText.Substring(runStart, runLength), fontSize, fontStyle);
				fontSize = charFontSize;
				fontStyle = charFontStyle;
				runStart = i;
				runLength = 1;
			}
			else
			{
				runLength++;
			}
		}
		Font.RequestCharactersInTexture(m_parsedText.Substring(runStart, runLength), fontSize, fontStyle);
	}

	/// <summary>
	/// Registration happens only in play mode and only when a font is assigned.
	/// </summary>
	protected void Awake()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		if (m_font != null && !m_registered)
		{
			DynamicFontManager.Register(this);
			m_registered = true;
		}
	}

	/// <summary>
	/// Deregisters only if registered, and clears the flag first so the component never deregisters
	/// twice.
	/// </summary>
	protected void OnDestroy()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		if (m_registered)
		{
			m_registered = false;
			DynamicFontManager.Deregister(this);
		}
	}

	/// <summary>
	/// Two meshes count as identical when they are the same reference or both null, or when their
	/// vertices, UVs and colours match element by element. Triangles are not compared.
	/// </summary>
	protected virtual bool IsIdenticalMesh(Mesh a, Mesh b)
	{
		if (a == b)
		{
			return true;
		}
		if (a == null || b == null)
		{
			return false;
		}
		Vector3[] vertices = a.vertices;
		Vector3[] otherVertices = b.vertices;
		Vector2[] uv = a.uv;
		Vector2[] otherUv = b.uv;
		Color[] colors = a.colors;
		Color[] otherColors = b.colors;
		if (vertices.Length != otherVertices.Length || uv.Length != otherUv.Length || colors.Length != otherColors.Length)
		{
			return false;
		}
		for (int i = 0; i < vertices.Length; i++)
		{
			if (vertices[i] != otherVertices[i])
			{
				return false;
			}
		}
		for (int j = 0; j < uv.Length; j++)
		{
			if (uv[j] != otherUv[j])
			{
				return false;
			}
		}
		for (int k = 0; k < colors.Length; k++)
		{
			if (colors[k] != otherColors[k])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Replaces m_markup with a new list from the parser, sorted by Offset so the spans follow text
	/// order. Returns the text with tags removed.
	/// </summary>
	protected virtual string ParseMarkup()
	{
		RichTextMarkup.Parser parser = new RichTextMarkup.Parser();
		parser.Parse(Text);
		m_markup = parser.AllMarkup;
		m_markup.Sort((RichTextMarkup.Markup x, RichTextMarkup.Markup y) => x.Offset.CompareTo(y.Offset));
		return parser.PostParseText;
	}
}
