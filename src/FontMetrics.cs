using System;
using UnityEngine;

// Vertical metrics of a font in one style, as fractions of the font size (Unity 4 fonts do not report them).
[Serializable]
public class FontMetrics
{
	public Font Font;
	public FontStyle Style;
	public float Ascender;
	public float Descender;
	public float LineGap;
	public int DefaultFontSize;
}
