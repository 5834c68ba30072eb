using UnityEngine;

/// <summary>
/// A request for music or ambience at a priority, as returned by AudioManager.PlayBGM/PlayAmb; a null clip asks for silence.
/// </summary>
public class AudioRequest
{
	public AudioClip Clip { get; private set; }
	public int Priority { get; private set; }

	public AudioRequest(AudioClip clip, int priority)
	{
		Clip = clip;
		Priority = priority;
	}
}
