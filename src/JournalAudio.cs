using UnityEngine;

/// <summary>
/// Make a particular audio clip play when a panel displays.
/// </summary>
[AddComponentMenu("")]
public class JournalAudio : MonoBehaviour
{
	public SubtitledAudio m_audio;
	
	private void Start()
	{
		Subtitles.PlaySubtitle(m_audio);
	}

	private void OnDisable()
	{
		Subtitles.HaltSubtitle();
	}
}
