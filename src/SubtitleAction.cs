/*
 * Plays a SubtitledAudio and waits until its last line's end time or a skip. Annoying subtitles
 * are dropped while any subtitle is playing or within the timeout of this action's last play,
 * timed in real time.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("")]
public class SubtitleAction : Action
{
	public const float m_annoyingTimeout = 8.0f;
	
	public SubtitledAudio m_subtitle;
	public bool m_annoying;
	
	/// <summary>
	/// Starting at minus the timeout means the timer never holds back the first play.
	/// </summary>
	protected float m_lastPlayed = -m_annoyingTimeout;
	
	public override string ActionName
	{
		get
		{
		    return "Play Subtitle";
		}
	}
	protected override IEnumerator _StartAction( ActionProcessor processor )
    {
		if ( m_annoying )
		{
			if ( (Time.realtimeSinceStartup < (m_lastPlayed + m_annoyingTimeout)) || Subtitles.IsPlaying )
			{
				yield break;
			}
		}
		
		Subtitles.PlaySubtitle( m_subtitle );
		m_lastPlayed = Time.realtimeSinceStartup;
		
		// Measured in game time from now, using the last line's end time, so the subtitle needs at
		// least one line.
		float endTime = Time.time + m_subtitle.lines[ m_subtitle.lines.Length - 1 ].endTime;
		
		while ( Time.time < endTime && !m_skipping )
			yield return 1;
		
		// Cleared so the next run of this action is not skipped immediately.
		m_skipping = false;
	}
	
	public override void SkipPostPlay( ActionProcessor processor )
	{
		Subtitles.HaltSubtitle();
	}
	
	public override void SkipWhilePlaying( ActionProcessor processor )
	{
		m_skipping = true;
		
		Subtitles.HaltSubtitle();
	}
}
