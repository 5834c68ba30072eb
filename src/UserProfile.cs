using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// A player's profile: the folder ProfileManager.ProfilesPath + Name, with one text file per registered
/// IProfileData, named after its FileName ("vars.txt", "journal.txt" ...). A file's first line is the number
/// of strings, then one string per line with '\', line feed and carriage return escaped as \\, \n and \r.
/// </summary>
public class UserProfile
{
	static List<IProfileData> s_data = new List<IProfileData>();

	public UserProfile(string name)
	{
		Name = name;
		// A profile whose files do not parse is Corrupted from the start. Save then leaves its
		// files untouched.
		Corrupted = Read() == null;
	}

	public string Name { get; private set; }

	/// <summary>
	/// Its files could not be read.
	/// </summary>
	public bool Corrupted { get; private set; }

	public string Folder
	{
		get { return ProfileManager.ProfilesPath + Name + Path.DirectorySeparatorChar; }
	}

	/// <summary>
	/// Registers data saved with every profile; a later registration under the same FileName replaces the earlier.
	/// </summary>
	public static void RegisterData(IProfileData data)
	{
		s_data.RemoveAll(d => d.FileName == data.FileName);
		s_data.Add(data);
	}

	public void Save()
	{
		Save(null);
	}

	public void Save(ProfileLock profileLock)
	{
		if (Corrupted || ProfileLock.DeferSave(profileLock))
			return;
		Directory.CreateDirectory(Folder);
		foreach (IProfileData data in s_data)
		{
			string[] strings = data.SaveToStrings();
			StringBuilder text = new StringBuilder().Append(strings.Length).Append('\n');
			foreach (string s in strings)
				text.Append(s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r")).Append('\n');
			string path = Folder + data.FileName + ".txt";
			// Writing to .tmp first means a failed write leaves the old file. The old file is
			// deleted first because File.Move will not replace an existing file.
			File.WriteAllText(path + ".tmp", text.ToString());
			File.Delete(path);
			File.Move(path + ".tmp", path);
		}
	}

	public void Load()
	{
		Dictionary<string, string[]> files = Read();
		Corrupted = files == null;
		if (Corrupted)
			return;
		try
		{
			// Iterates over a copy, so a loader that registers data does not break the loop.
			foreach (IProfileData data in s_data.ToArray())
			{
				string[] strings;
				// Data with no file of its own gets an empty array.
				data.LoadFromStrings(files.TryGetValue(data.FileName, out strings) ? strings : new string[0]);
			}
		}
		catch (Exception e)
		{
			// A loader that throws marks the profile corrupted. Loaders that ran before it keep
			// the strings they took.
			Debug.LogError("Profile " + Name + " could not be loaded: " + e.Message);
			Corrupted = true;
		}
	}

	public void Delete()
	{
		if (Directory.Exists(Folder))
			Directory.Delete(Folder, true);
		ProfileManager.Forget(this);
	}

	/// <summary>
	/// The strings of every file in the folder by FileName (none while there is no folder), or null if one cannot be read.
	/// </summary>
	protected Dictionary<string, string[]> Read()
	{
		Dictionary<string, string[]> files = new Dictionary<string, string[]>();
		try
		{
			foreach (string path in Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.txt") : new string[0])
			{
				// Real carriage returns can come only from line endings, because written ones are
				// escaped as \r.
				string[] lines = File.ReadAllText(path).Replace("\r", "").Split('\n');
				int count;
				// Every .txt file must end with a line feed: "2\na\nb\n" splits into 4 parts,
				// which is count + 2, the last one empty. One malformed file makes the whole
				// profile unreadable.
				if (!int.TryParse(lines[0], out count) || count < 0 || lines.Length != count + 2 || lines[count + 1] != string.Empty)
					return null;
				string[] strings = new string[count];
				for (int i = 0; i < count; i++)
					strings[i] = Unescape(lines[i + 1]);
				files[Path.GetFileNameWithoutExtension(path)] = strings;
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Profile " + Name + " could not be read: " + e.Message);
			return null;
		}
		return files;
	}

	static string Unescape(string s)
	{
		StringBuilder b = new StringBuilder(s.Length);
		for (int i = 0; i < s.Length; i++)
		{
			char c = s[i];
			// A trailing lone backslash is kept. \\ gives \, and any other escaped character
			// stands for itself.
			if (c == '\\' && i + 1 < s.Length)
			{
				c = s[++i];
				c = c == 'n' ? '\n' : c == 'r' ? '\r' : c;
			}
			b.Append(c);
		}
		return b.ToString();
	}
}
