using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The players' profiles: one folder each under Paths.GameAppDataPath + "Profiles/" (see UserProfile),
/// and the name of the profile chosen last in "lastprofile.txt" beside that folder.
/// </summary>
public static class ProfileManager
{
	public const string kTestProfileName = "Test";
	/// <summary>
	/// The name a blank one becomes where only one profile is allowed.
	/// </summary>
	public const string kDefaultProfileName = "Player";

	static List<UserProfile> s_profiles = new List<UserProfile>();
	static List<IProfileDependent> s_dependents = new List<IProfileDependent>();
	static UserProfile s_current;

	public static string ProfilesPath
	{
		get { return Paths.GameAppDataPath + "Profiles" + Path.DirectorySeparatorChar; }
	}

	static string LastProfilePath
	{
		get { return Paths.GameAppDataPath + "lastprofile.txt"; }
	}

	public static UserProfile[] Profiles
	{
		get { return s_profiles.ToArray(); }
	}

	/// <summary>
	/// Setting it loads the profile, remembers it as the last one and tells the dependents.
	/// </summary>
	public static UserProfile CurrentProfile
	{
		get { return s_current; }
		set
		{
			s_current = value;
			if (value != null)
			{
				File.WriteAllText(LastProfilePath, value.Name);
				value.Load();
			}
			else if (File.Exists(LastProfilePath))
			{
				File.Delete(LastProfilePath);
			}
			s_dependents.RemoveAll(d => d is UnityEngine.Object && !(UnityEngine.Object)d);
			foreach (IProfileDependent d in s_dependents.ToArray())
				d.ProfileReset();
		}
	}

	/// <summary>
	/// A new empty profile, or null if the name is blank (where several profiles are allowed), taken or not a file name.
	/// </summary>
	public static UserProfile CreateProfile(string name)
	{
		if (name.Trim().Length == 0)
		{
			if (ProfileSettings.AllowMultipleProfiles)
				return null;
			name = kDefaultProfileName;
		}
		if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.IndexOfAny("\\/:*?\"<>|".ToCharArray()) >= 0 ||
			name != name.TrimEnd('.', ' ') || Find(name) != null || Directory.Exists(ProfilesPath + name))
			return null;
		Directory.CreateDirectory(ProfilesPath + name);
		UserProfile profile = new UserProfile(name);
		s_profiles.Add(profile);
		return profile;
	}

	public static UserProfile GetLastProfile()
	{
		return File.Exists(LastProfilePath) ? Find(File.ReadAllText(LastProfilePath)) : null;
	}

	public static void RefreshProfiles()
	{
		s_profiles.Clear();
		if (!Directory.Exists(ProfilesPath))
			return;
		string[] folders = Directory.GetDirectories(ProfilesPath);
		Array.Sort(folders, StringComparer.OrdinalIgnoreCase);
		foreach (string folder in folders)
			s_profiles.Add(new UserProfile(Path.GetFileName(folder)));
	}

	/// <summary>
	/// Deletes the corrupted profiles and has SystemGUI tell the player.
	/// </summary>
	public static void EnsureProfilesValid()
	{
		bool lost = false;
		foreach (UserProfile profile in Profiles)
		{
			if (profile.Corrupted)
			{
				profile.Delete();
				lost = true;
			}
		}
		if (s_current != null && s_current.Corrupted)
		{
			s_current.Delete();
			lost = true;
		}
		if (lost)
			SystemGUI.NotifyProfilesCorrupted = true;
	}

	/// <summary>
	/// For a node started on its own: the profile named "Test".
	/// </summary>
	public static void UseTestProfile()
	{
		RefreshProfiles();
		CurrentProfile = Find(kTestProfileName) ?? CreateProfile(kTestProfileName);
	}

	public static void RegisterDependent(IProfileDependent dependent)
	{
		if (!s_dependents.Contains(dependent))
			s_dependents.Add(dependent);
	}

	/// <summary>
	/// Called by UserProfile.Delete.
	/// </summary>
	public static void Forget(UserProfile profile)
	{
		s_profiles.RemoveAll(p => p.Name == profile.Name);
		if (s_current != null && s_current.Name == profile.Name)
			CurrentProfile = null;
	}

	static UserProfile Find(string name)
	{
		return s_profiles.Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
	}
}
