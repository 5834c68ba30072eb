/*
 * Removes rich text tags from a string and records the style in force from each point onward as a
 * list of Markup entries, sorted by their offset into the stripped text. Parser.Parse walks the
 * text once and keeps a stack of open tag names with their parsed values. Each accepted tag pushes
 * onto or pops that stack through ApplyTag, and AddMarkup then records the whole stack at the
 * current output length. Callers read PostParseText and pass AllMarkup to Markup.GetActiveMarkup
 * to find the style at a character index.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

// Unity's rich text tags for SpriteText: <b>, <i>, <size=N>, <color=name|#rrggbb|#rrggbbaa> and their closing tags,
// properly nested. A tag that is unknown, malformed or closed out of order stays in the text as written.
public static class RichTextMarkup
{
	// The style in force from Offset (an index into the parsed text) up to the next Markup.
	public class Markup
	{
		/// <summary>
		/// Used for indexes before the first entry, or when markup is null: offset 0, no size,
		/// Normal style, no colour.
		/// </summary>
		private static readonly Markup s_plain = new Markup();

		/// <summary>
		/// Index into PostParseText, not into the source string, because tags take up no characters
		/// there.
		/// </summary>
		public int Offset;

		/// <summary>
		/// Null when no size tag is open; otherwise the innermost open size.
		/// </summary>
		public int? Size;

		public FontStyle FontStyle;

		/// <summary>
		/// Null when no colour tag is open; otherwise the innermost open colour.
		/// </summary>
		public Color32? Color32;

		// Fills active with the markup in force at index; markup is sorted by Offset and may be null.
		public static void GetActiveMarkup(Markup active, int index, List<Markup> markup)
		{
			Markup found = s_plain;
			if (markup != null)
			{
				foreach (Markup m in markup)
				{
					// The list is sorted, so the scan stops at the first entry past index and
					// keeps the last one at or before it. With entries at offsets 0 and 5, index 7
					// gives the offset-5 entry and index 3 gives the offset-0 entry.
					if (m.Offset > index)
					{
						break;
					}
					found = m;
				}
			}
			// The fields are copied into the caller's object, so s_plain itself is never handed
			// out.
			active.Offset = found.Offset;
			active.Size = found.Size;
			active.FontStyle = found.FontStyle;
			active.Color32 = found.Color32;
		}
	}

	public class Parser
	{
		/// <summary>
		/// Pairs of a name and its hex digits, separated by single spaces; TryParseColor relies on
		/// every name landing at an even index after splitting.
		/// </summary>
		private const string kColorNames = "aqua 00ffff black 000000 blue 0000ff brown a52a2a cyan 00ffff darkblue 0000a0 fuchsia ff00ff green 008000 grey 808080 lightblue add8e6 lime 00ff00 magenta ff00ff maroon 800000 navy 000080 olive 808000 orange ffa500 purple 800080 red ff0000 silver c0c0c0 teal 008080 white ffffff yellow ffff00";

		private List<Markup> m_allMarkup = new List<Markup>();

		private string m_postParseText = string.Empty;

		public List<Markup> AllMarkup
		{
			get
			{
				return m_allMarkup;
			}
		}

		public string PostParseText
		{
			get
			{
				return m_postParseText;
			}
		}

		public void Parse(string text)
		{
			// Each call builds a new list rather than clearing the old one, so a list taken
			// earlier from AllMarkup keeps its entries. Tags still open at the end of the text are
			// dropped without error.
			m_allMarkup = new List<Markup>();
			StringBuilder output = new StringBuilder();
			List<string> openTags = new List<string>();
			List<object> openValues = new List<object>();
			text = text ?? string.Empty;
			int i = 0;
			while (i < text.Length)
			{
				// Only a '<' with some later '>' is tried as a tag. When the tag is rejected, just
				// the '<' is copied and the scan resumes at the next character. So in "a<b<i>" the
				// first '<' stays literal, and "<i>" still applies.
				int end = (text[i] == '<') ? text.IndexOf('>', i) : -1;
				if (end < 0 || !ApplyTag(text.Substring(i + 1, end - i - 1), openTags, openValues))
				{
					output.Append(text[i]);
					i++;
					continue;
				}
				// Taken at the current output length, so the entry starts at the character that
				// follows the tag.
				AddMarkup(output.Length, openTags, openValues);
				i = end + 1;
			}
			m_postParseText = output.ToString();
		}

		private static bool ApplyTag(string tag, List<string> openTags, List<object> openValues)
		{
			int last = openTags.Count - 1;
			if (tag.StartsWith("/"))
			{
				// A closing tag must match the innermost open tag, ignoring case. Anything else,
				// such as "</b>" directly inside "<b><i>", is rejected and stays in the text.
				if (last < 0 || openTags[last] != tag.Substring(1).ToLowerInvariant())
				{
					return false;
				}
				openTags.RemoveAt(last);
				openValues.RemoveAt(last);
				return true;
			}
			int equals = tag.IndexOf('=');
			string name = ((equals < 0) ? tag : tag.Substring(0, equals)).ToLowerInvariant();
			// Quotes around the value are trimmed, so size="12" parses like size=12; b and i are
			// accepted only with no '=' at all.
			string value = (equals < 0) ? null : tag.Substring(equals + 1).Trim('"', '\'');
			object parsed;
			int size;
			Color32 color;
			if ((name == "b" || name == "i") && value == null)
			{
				parsed = null;
			}
			else if (name == "size" && int.TryParse(value, out size) && size > 0)
			{
				parsed = size;
			}
			else if (name == "color" && value != null && TryParseColor(value, out color))
			{
				parsed = color;
			}
			else
			{
				return false;
			}
			openTags.Add(name);
			openValues.Add(parsed);
			return true;
		}

		private void AddMarkup(int offset, List<string> openTags, List<object> openValues)
		{
			Markup markup = new Markup();
			markup.Offset = offset;
			bool bold = openTags.Contains("b");
			bool italic = openTags.Contains("i");
			markup.FontStyle = bold ? (italic ? FontStyle.BoldAndItalic : FontStyle.Bold) : (italic ? FontStyle.Italic : FontStyle.Normal);
			// Open tags are walked outermost first, so an inner size or colour overwrites an outer
			// one: "<size=10><size=20>" gives 20.
			for (int i = 0; i < openTags.Count; i++)
			{
				if (openTags[i] == "size")
				{
					markup.Size = (int)openValues[i];
				}
				else if (openTags[i] == "color")
				{
					markup.Color32 = (Color32)openValues[i];
				}
			}
			int last = m_allMarkup.Count - 1;
			// Adjacent tags produce snapshots at the same offset, so the later one replaces the
			// earlier and each offset keeps a single entry.
			if (last >= 0 && m_allMarkup[last].Offset == offset)
			{
				m_allMarkup[last] = markup;
			}
			else
			{
				m_allMarkup.Add(markup);
			}
		}

		private static bool TryParseColor(string value, out Color32 color)
		{
			color = new Color32(0, 0, 0, 0);
			string hex = value.ToLowerInvariant();
			if (!hex.StartsWith("#"))
			{
				string[] names = kColorNames.Split(' ');
				int index = System.Array.IndexOf(names, hex);
				// An odd index means the value matched one of the hex entries rather than a name,
				// so it is rejected.
				if (index < 0 || index % 2 != 0)
				{
					return false;
				}
				hex = "#" + names[index + 1];
			}
			uint rgba;
			// Only '#' followed by 6 or 8 hex digits passes.
			if ((hex.Length != 7 && hex.Length != 9) || !uint.TryParse(hex.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgba))
			{
				return false;
			}
			if (hex.Length == 7)
			{
				// Six digits get an opaque alpha appended: "#ff8000" becomes 0xff8000ff, giving r
				// 255, g 128, b 0, a 255.
				rgba = (rgba << 8) | 0xffu;
			}
			color = new Color32((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba);
			return true;
		}
	}
}
