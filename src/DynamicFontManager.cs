using System.Collections.Generic;
using UnityEngine;

// Keeps text meshes in step with their dynamic fonts' glyph textures: a user requests its characters and rebuilds when
// its text changes; when a font's texture is rebuilt (old glyph UVs are lost) every user of that font requests again and rebuilds.
public static class DynamicFontManager
{
	private static readonly List<IDynamicFontUser> s_users = new List<IDynamicFontUser>();

	private static readonly List<Font> s_hookedFonts = new List<Font>();

	private static readonly List<Font> s_rebuiltFonts = new List<Font>();

	private static bool s_requesting;

	public static void Register(IDynamicFontUser user)
	{
		if (!s_users.Contains(user))
		{
			s_users.Add(user);
		}
		TextChange(user);
	}

	public static void Deregister(IDynamicFontUser user)
	{
		s_users.Remove(user);
	}

	public static void TextChange(IDynamicFontUser user)
	{
		Font font = user.Font;
		if (font == null)
		{
			return;
		}
		if (!s_hookedFonts.Contains(font))
		{
			s_hookedFonts.Add(font);
			font.textureRebuildCallback = delegate
			{
				OnTextureRebuilt(font);
			};
		}
		s_requesting = true;
		user.RequestCharacters();
		s_requesting = false;
		if (s_rebuiltFonts.Count == 0)
		{
			user.RebuildMesh();
		}
		RebuildUsersOfRebuiltFonts();
	}

	private static void OnTextureRebuilt(Font font)
	{
		if (!s_rebuiltFonts.Contains(font))
		{
			s_rebuiltFonts.Add(font);
		}
		if (!s_requesting)
		{
			RebuildUsersOfRebuiltFonts();
		}
	}

	private static void RebuildUsersOfRebuiltFonts()
	{
		while (s_rebuiltFonts.Count > 0)
		{
			Font rebuilt = s_rebuiltFonts[0];
			s_rebuiltFonts.RemoveAt(0);
			s_users.RemoveAll((IDynamicFontUser u) => u is Object && !(Object)u);
			List<IDynamicFontUser> users = s_users.FindAll((IDynamicFontUser u) => u.Font == rebuilt);
			s_requesting = true;
			foreach (IDynamicFontUser u in users)
			{
				u.RequestCharacters();
			}
			s_requesting = false;
			if (!s_rebuiltFonts.Contains(rebuilt))
			{
				foreach (IDynamicFontUser u in users)
				{
					u.RebuildMesh();
				}
			}
		}
	}

	public static void NonTextChange(IDynamicFontUser user)
	{
		if (user.Font != null)
		{
			user.RebuildMesh();
		}
	}
}
