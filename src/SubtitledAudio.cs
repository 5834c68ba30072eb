/*
 * Stores timed subtitle lines for a voice clip as an asset, along with per-character display
 * settings, and can compare line lists field by field and report the total duration.
 */
using UnityEngine;

[System.Serializable]
public class SubtitleLine
{
	public string speaker; 
	public float startTime; 
	public float endTime;
	public string text;
}

public class SubtitledAudio : ScriptableObject
{
	public string tag;
	public AudioClip audioClip;
	public SubtitleLine[] lines;
	
	public bool HasIdenticalLineList(SubtitleLine[] o)
	{
		if(lines == null || o == null)
		{
			return false;
		}
		
		if(lines.Length != o.Length)
		{
			return false;
		}
		
		for(int i = 0; i < lines.Length; i++)
		{
			if(lines[i].speaker != o[i].speaker || lines[i].startTime != o[i].startTime || lines[i].endTime != o[i].endTime || lines[i].text != o[i].text) return false;
		}
		
		return true;
	}
	
	public float Duration()
	{
		// The duration is the later of the clip length and the last line's end time, or that end
		// time alone when no clip is set.
		return audioClip != null ? Mathf.Max(audioClip.length, lines[lines.Length-1].endTime) : lines[lines.Length-1].endTime;
	}
}

[System.Serializable]
public class SubtitleCharacter
{
	public string characterName;
	public Color subtitleColour;
	public SpriteUV portraitUV;
}
