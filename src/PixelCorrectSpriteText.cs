using UnityEngine;

// A SpriteText whose lines start on whole units (pixels), so that its glyphs are not resampled.
[AddComponentMenu("Text/PixelCorrectSpriteText")]
public class PixelCorrectSpriteText : SpriteText
{
	protected override bool PixelCorrect { get { return true; } }
}
