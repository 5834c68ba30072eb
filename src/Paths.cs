using System.IO;
using UnityEngine;

public static class Paths
{
	const string kAppDataFolder = "GameData";

	public static string StreamingAssetsPath { get { return Application.streamingAssetsPath; } }

	/// <summary>The folder for settings, profiles and scores; ends with a directory separator and exists.</summary>
	public static string GameAppDataPath
	{
		get
		{
			string path = Path.Combine(Application.persistentDataPath, kAppDataFolder) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
