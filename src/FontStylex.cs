using UnityEngine;

public static class FontStylex
{
	// The style that has the bold and the italic of both.
	public static FontStyle Merge(FontStyle a, FontStyle b)
	{
		bool bold = a == FontStyle.Bold || a == FontStyle.BoldAndItalic || b == FontStyle.Bold || b == FontStyle.BoldAndItalic;
		bool italic = a == FontStyle.Italic || a == FontStyle.BoldAndItalic || b == FontStyle.Italic || b == FontStyle.BoldAndItalic;
		if (bold)
		{
			return italic ? FontStyle.BoldAndItalic : FontStyle.Bold;
		}
		return italic ? FontStyle.Italic : FontStyle.Normal;
	}
}
