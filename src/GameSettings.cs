/*
 * Saves and loads audio, fullscreen and cursor settings in a key=value text file under the game's
 * app-data path. SaveSettings writes one line per key, using invariant culture so decimals
 * round-trip across locales. LoadSettings reads the file line by line and applies each value it
 * can parse. If the file is missing, it applies default volumes instead. StaticInit loads the
 * settings at startup, and SaveGameSettingsOnExit saves them on quit.
 */
using UnityEngine;
using System;
using System.IO;
using System.Globalization;



public class GameSettings
{
	public const string sfxVolumeKey = "sfxVolume";
	public const string bgmVolumeKey = "bgmVolume";
	public const string voiceVolumeKey = "voiceVolume";
	public const string fullscreenKey = "fullscreen";
	public const string customCursorKey = "customCursor";
	
	public static string SettingsFilePath
	{
		get
		{
			return Paths.GameAppDataPath + "prefs.ini";
		}
	}
	
	public static void SaveSettings()
	{
		// CreateText overwrites any existing file, so the whole set is rewritten on each save.
		StreamWriter sw = File.CreateText( SettingsFilePath );
		sw.WriteLine( sfxVolumeKey + "=" + AudioManager.SFXVolume.ToString( CultureInfo.InvariantCulture ) );
		sw.WriteLine( bgmVolumeKey + "=" + AudioManager.BGMVolume.ToString( CultureInfo.InvariantCulture ) );
		sw.WriteLine( voiceVolumeKey + "=" + AudioManager.VoiceVolume.ToString( CultureInfo.InvariantCulture ) );
		sw.WriteLine( fullscreenKey + "=" + Screen.fullScreen.ToString( CultureInfo.InvariantCulture ) );
		sw.WriteLine( customCursorKey + "=" + CursorManager.UseCustomCursors.ToString( CultureInfo.InvariantCulture ) );
		sw.Close();
	}
	
	public static void LoadSettings()
	{
		if( !File.Exists( SettingsFilePath ) )
		{
			Debug.LogWarning( "Could not find prefs.ini, using default settings" );
			// Ambient volume has no key of its own and follows the SFX volume, both here and at
			// load.
			AudioManager.AmbVolume = AudioManager.SFXVolume = 0.7f;
			AudioManager.BGMVolume = AudioManager.VoiceVolume = 0.7f;
			return;
		}
		
		StreamReader sr = File.OpenText( SettingsFilePath );
		while( !sr.EndOfStream )
		{
			string line = sr.ReadLine();
			// A value that itself contains '=' yields more than two tokens, so that line is
			// rejected.
			string[] tokens = line.Split(new char[]{'='});
			if( tokens.Length != 2 )
			{
				Debug.LogWarning( "Invalid line in prefs.ini: " + line );
				continue;
			}
			switch( tokens[0] )
			{
			case sfxVolumeKey:
			    float sfxVol;
				// A value that fails to parse leaves the current setting unchanged, and the loop
				// moves on to the next line.
				if( float.TryParse( tokens[1], NumberStyles.Any, CultureInfo.InvariantCulture, out sfxVol ) )
				{
					AudioManager.AmbVolume = AudioManager.SFXVolume = sfxVol;
				}
				break;
			case bgmVolumeKey:
			    float bgmVol;
				if( float.TryParse( tokens[1], NumberStyles.Any, CultureInfo.InvariantCulture, out bgmVol ) )
				{
					AudioManager.BGMVolume = bgmVol;
				}
				break;
			case voiceVolumeKey:
			    float voiceVol;
				if( float.TryParse( tokens[1], NumberStyles.Any, CultureInfo.InvariantCulture, out voiceVol ) )
				{
					AudioManager.VoiceVolume = voiceVol;
				}
				break;
			case fullscreenKey:
				bool fullscreen;
				if( bool.TryParse( tokens[1], out fullscreen ) )
				{
					Screen.fullScreen = fullscreen;
				}
				break;
			case customCursorKey:
			    bool customCursor;
				if ( bool.TryParse( tokens[1], out customCursor) )
				{
					CursorManager.UseCustomCursors = customCursor;
				}
				break;
			// Unknown keys are skipped silently, unlike malformed lines, which log a warning.
			default:
				break;
			}
		}
		sr.Close();
	}
}
