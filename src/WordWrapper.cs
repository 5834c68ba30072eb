/*
 * Computes line-break positions for text layout. IsBreakableUnicode classifies the boundary before
 * a character as NonBreak, Break, or BreakAndDrop, where the character is dropped at the break.
 * GetWrap measures glyph widths from a start index to find where one line ends and how many
 * characters to drop. GetLastBreak scans backward for the last break position. When
 * LocalText.UseAsiaticWordWrap is off, only whitespace allows a break.
 */
using System.Collections.Generic;
using UnityEngine;

public class WordWrapper
{
	public const int NonBreak = 0;

	public const int Break = 1;

	public const int BreakAndDrop = 2;

	/// <summary>
	/// With Asian wrapping on, whitespace is checked first. After that, a current character in the
	/// first list cannot begin a line, and a previous character in the second list cannot end one.
	/// Any other pair breaks only if either character is above U+00FF, so pairs of Latin-1
	/// characters still break only at whitespace.
	/// </summary>
	public static int IsBreakableUnicode(char prev, char current)
	{
		if (!LocalText.UseAsiaticWordWrap)
		{
			if (char.IsWhiteSpace(current))
			{
				return BreakAndDrop;
			}
			return NonBreak;
		}
		if (char.IsWhiteSpace(current))
		{
			return BreakAndDrop;
		}
		switch (current)
		{
		case '\u3001':
		case '\u3002':
		case '\u3003':
		case '\u3006':
		case '\u3008':
		case '\u3009':
		case '\u300a':
		case '\u300b':
		case '\u300c':
		case '\u300d':
		case '\u300e':
		case '\u300f':
		case '\u3011':
		case '\u3015':
		case '\u3017':
		case '\u3019':
		case '\u301c':
		case '\u301e':
		case '\u301f':
		case '\u2010':
		case '\u2013':
		case '\u2015':
		case '\u2016':
		case '\u2019':
		case '\u201d':
		case '\u201e':
		case '\u201f':
		case '\u2020':
		case '\u2021':
		case '\uff01':
		case '\uff02':
		case '\uff05':
		case '\uff07':
		case '\uff09':
		case '\uff0c':
		case '\uff0e':
		case ' ':
		case '!':
		case '%':
		case ')':
		case ',':
		case '.':
		case ':':
		case ';':
		case '>':
		case '?':
		case '\uff1a':
		case '\uff1b':
		case '\uff1f':
		case '\ufe58':
		case '\ufe5a':
		case '\ufe5c':
		case '\uff5c':
		case '\uff5d':
		case '\uff5e':
		case '\uff60':
		case '\uff3d':
		case '\uff40':
		case '\u02c7':
		case '\u02c9':
		case '\u203a':
		case '\u203c':
		case '\u2047':
		case '\u2048':
		case '\u2049':
		case '\ufe3d':
		case '\ufe3f':
		case ']':
		case '}':
		case '¢':
		case '¨':
		case '°':
		case '·':
		case '»':
		case '℃':
		case '∶':
		case '゠':
		case '・':
		case '︵':
		case '︹':
		case '﹃':
			return NonBreak;
		}
		switch (prev)
		{
		case '々':
		case '〇':
		case '〈':
		case '〉':
		case '《':
		case '》':
		case '「':
		case '」':
		case '『':
		case '【':
		case '〔':
		case '〖':
		case '〘':
		case '〝':
		case '｛':
		case '｟':
		case '｠':
		case '￡':
		case '￥':
		case '￦':
		case ' ':
		case '#':
		case '$':
		case '(':
		case '*':
		case ',':
		case '﹗':
		case '﹙':
		case '﹛':
		case '£':
		case '¥':
		case '[':
		case '\\':
		case '{':
		case '«':
		case '·':
		case '‘':
		case '“':
		case '＄':
		case '（':
		case '．':
		case '［':
			return NonBreak;
		default:
			if (current <= '\u00ff' && prev <= '\u00ff')
			{
				return NonBreak;
			}
			return Break;
		}
	}

	/// <summary>
	/// Returns true when a break was found and text remains after it. breakIndex is the first
	/// character not drawn on the line and breakLength is how many characters are dropped there.
	/// lineWidth excludes those dropped characters. When it returns false, the rest of the text
	/// forms one line and lineWidth is its full width.
	/// </summary>
	public static bool GetWrap(string text, int startIndex, Font font, float wrapWidth, out int breakIndex, out int breakLength, out float lineWidth, int fontSize = 0, FontStyle fontStyle = FontStyle.Normal, List<RichTextMarkup.Markup> markup = null)
	{
		lineWidth = 0f;
		breakIndex = -1;
		breakLength = 0;
		bool breaking = false;
		float width = 0f;
		RichTextMarkup.Markup activeMarkup = new RichTextMarkup.Markup();
		int i;
		for (i = startIndex; i < text.Length; i++)
		{
			// The first '\n' ends the line and begins a drop run. Whitespace after it is dropped
			// too, but a second '\n' stops the scan. The next call then starts at that '\n', which
			// yields an empty line, so blank lines are kept.
			if (text[i] == '\n')
			{
				if (!breaking)
				{
					lineWidth = width;
					breaking = true;
					if (i == breakIndex + breakLength)
					{
						breakLength++;
						continue;
					}
					breakIndex = i;
					breakLength = 1;
					continue;
				}
				break;
			}
			RichTextMarkup.Markup.GetActiveMarkup(activeMarkup, i, markup);
			int charFontSize = ((!activeMarkup.Size.HasValue) ? fontSize : activeMarkup.Size.Value);
			FontStyle charFontStyle = FontStylex.Merge(activeMarkup.FontStyle, fontStyle);
			// A glyph the font lacks is logged and skipped, and it adds no width.
			if (!font.GetCharacterInfo(text[i], out var info, charFontSize, charFontStyle))
			{
				Debug.LogError("Font " + font.name + " does not support the character '" + text[i] + "' (StrPos " + i + " Code " + (int)text[i] + " size " + fontSize + " style " + fontStyle + ") Frame" + Time.frameCount);
				continue;
			}
			if (breaking)
			{
				if (IsBreakableUnicode(text[i - 1], text[i]) == BreakAndDrop)
				{
					breakLength++;
					continue;
				}
				break;
			}
			// The first glyph of a line is always placed, so width alone never produces an empty
			// line.
			if (i == startIndex)
			{
				width += info.width;
				lineWidth = width;
				continue;
			}
			// When a glyph would overflow: whitespace starts a drop run, Break ends the line
			// before the glyph, and NonBreak falls back to the last recorded break. With no
			// earlier break, the word keeps growing past wrapWidth.
			if (wrapWidth > 0f && width + info.width > wrapWidth)
			{
				int wrapBreak = IsBreakableUnicode(text[i - 1], text[i]);
				if (wrapBreak == BreakAndDrop)
				{
					breaking = true;
					if (i == breakIndex + breakLength)
					{
						breakLength++;
						continue;
					}
					lineWidth = width;
					breakIndex = i;
					breakLength = 1;
					continue;
				}
				if (wrapBreak == Break)
				{
					breakIndex = i;
					breakLength = 0;
					break;
				}
				if (breakIndex >= 0)
				{
					break;
				}
				width += info.width;
				lineWidth = width;
				continue;
			}
			// Within the width, the latest break is recorded. For example, "ab cd" with 1-wide
			// glyphs and wrapWidth 3 records breakIndex 2, breakLength 1 and lineWidth 2 at the
			// space. Then 'c' overflows, so the call returns true.
			int breakType = IsBreakableUnicode(text[i - 1], text[i]);
			if (breakType != NonBreak)
			{
				if (breakType == BreakAndDrop && i == breakIndex + breakLength)
				{
					breakLength++;
				}
				else
				{
					lineWidth = width;
					breakIndex = i;
					breakLength = ((breakType != BreakAndDrop) ? 0 : 1);
				}
			}
			width += info.width;
		}
		if (breakIndex >= 0 && i < text.Length)
		{
			return true;
		}
		lineWidth = width;
		return false;
	}

	/// <summary>
	/// Walking backward, it counts the whitespace run of the last break it finds and returns the
	/// index where that run starts. For example, "ab cd" returns 2 with breakLength 1. For a Break
	/// boundary with no run, it returns that index with breakLength 0. Text shorter than two
	/// characters, or with no break at all, returns -1.
	/// </summary>
	public static int GetLastBreak(string text, out int breakLength)
	{
		breakLength = 0;
		for (int i = text.Length - 1; i > 0; i--)
		{
			int breakType = IsBreakableUnicode(text[i - 1], text[i]);
			if (breakType == Break)
			{
				if (breakLength > 0)
				{
					return i + 1;
				}
				return i;
			}
			if (breakType == BreakAndDrop)
			{
				breakLength++;
			}
			else if (breakLength > 0)
			{
				return i + 1;
			}
		}
		// If the run reaches index 1, the loop ends without returning, so the run start 1 is
		// returned here.
		if (breakLength > 0)
		{
			return 1;
		}
		return -1;
	}
}
