using System.Text;

/// <summary>
/// String helpers.
/// </summary>
public static class Stringx
{
	/// <summary>
	/// Turns the escape sequences typed into text fields and text files (\n, \t, \\) into the characters they stand for.
	/// Other backslashes are left as they are.
	/// </summary>
	public static string InterpretEscapeStrings(this string s)
	{
		if (s == null || s.IndexOf('\\') < 0)
			return s;

		StringBuilder result = new StringBuilder(s.Length);
		for (int i = 0; i < s.Length; i++)
		{
			char c = s[i];
			if (c == '\\' && i + 1 < s.Length)
			{
				char next = s[i + 1];
				if (next == 'n' || next == 't' || next == '\\')
				{
					c = (next == 'n') ? '\n' : (next == 't') ? '\t' : '\\';
					i++;
				}
			}
			result.Append(c);
		}
		return result.ToString();
	}
}
