/*
 * One scene instance plays a SubtitledAudio's voice clip and runs a coroutine that steps through
 * its lines by elapsed time. The coroutine fades the text and backing in and out and sets the
 * speaker colour and portrait. Static state tells other components whether a sequence is running
 * and who is speaking. Each new sequence or halt takes a new ticket, so older coroutines see this
 * on their next frame and stop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("")]
public class Subtitles : MonoBehaviour
{
	public float m_subtitleTransitionTime;
	public SubtitleCharacter[] m_characters;
	public GameObject m_subtitleBacking;
	public Sprite m_portraitSprite;
		
	private static Subtitles s_instance;
	private static Dictionary<string, List<SubtitleLine>> s_subtitles;

	/// <summary>
	/// Counts the running line coroutines, and IsPlaying is true while this count is above zero.
	/// </summary>
	private static int m_activeSubtitleCount;

	public static bool IsPlaying { get { return m_activeSubtitleCount > 0; } }
	public static string CurrentSpeaker { get; private set; }

	private float m_alpha;
	private float m_backingalpha;
	
	public static void PlaySubtitle(SubtitledAudio sta)
	{
		if(sta.audioClip != null)
		{
			AudioManager.PlayVoice(sta.audioClip);
		}
		s_instance.DisplayLines(sta.lines);
	}

	public static void HaltSubtitle()
	{
		AudioManager.StopVoice();
		s_instance.StopDisplayingLines ();
	}

	private void DisplayLines(SubtitleLine[] lines)
	{
		StartCoroutine(DisplayLinesCoroutine(lines));
	}
	private void StopDisplayingLines()
	{
		// Taking a new ticket makes every running line coroutine quit at its next frame check.
		GetNewTicket ();
		m_alpha = 0f;
		m_backingalpha = 0f;
		m_text = string.Empty;
		UpdateDisplay ();
	}

	private int m_currentTicket;
	private int GetNewTicket()
	{
		return m_currentTicket += 1;
	}
	private IEnumerator DisplayLinesCoroutine(SubtitleLine[] lines)
	{
		int myTicket = GetNewTicket();
		float startTime = Time.time;
		m_activeSubtitleCount++;
		
		for(int i = 0; i < lines.Length; i++)
		{
			m_colour = Color.white;
			CurrentSpeaker = lines[i].speaker;

			for(int j = 0; j < m_characters.Length; j++)
			{
				if(m_characters[j].characterName == lines[i].speaker)
				{
					m_colour = m_characters[j].subtitleColour;
					m_portraitSprite.SetSpriteUV(m_characters[j].portraitUV);
				}
			}

			while(Time.time - startTime < lines[i].endTime)
			{
				m_text = LocalText.Get(lines[i].text);

				float lineProgress = Time.time - startTime - lines[i].startTime;
				float lineLength = lines[i].endTime-lines[i].startTime;
				// The text fades in over the first m_subtitleTransitionTime seconds of a line and
				// out over its last ones. With a transition of 0.5 and a line from 2 to 6, alpha
				// is 0.5 at 2.25 seconds and again at 5.75. The backing stays full when the
				// neighbouring line has the same speaker.
				if(lineProgress < m_subtitleTransitionTime)
				{
					m_alpha = lineProgress/m_subtitleTransitionTime;
					if(i > 0 && lines[i-1].speaker == lines[i].speaker)
					{
						m_backingalpha = 1f;
					}
					else
					{
						m_backingalpha = m_alpha;
					}
				}
				else if(lineProgress > lineLength-m_subtitleTransitionTime)
				{
					m_alpha = 1f - (lineProgress-lineLength+m_subtitleTransitionTime)/m_subtitleTransitionTime;
					if(i != lines.Length-1 && lines[i+1].speaker == lines[i].speaker)
					{
						m_backingalpha = 1f;
					}
					else
					{
						m_backingalpha = m_alpha;
					}
				}
				else
				{
					m_alpha = m_backingalpha = 1f;
				}
				UpdateDisplay();

				yield return 1;
				// A newer ticket means another sequence started or a halt was called, so the count
				// is lowered before quitting to keep IsPlaying accurate.
				if(myTicket != m_currentTicket) 
				{
					m_activeSubtitleCount--;
					yield break;
				}
			}
			m_alpha = m_backingalpha = 0f;

			// Between lines the display keeps refreshing at zero alpha until the next line's start
			// time.
			if(i < lines.Length-1)
			{
				while(Time.time - startTime < lines[i+1].startTime)
				{
					UpdateDisplay();
					yield return 1;
					if(myTicket != m_currentTicket) 
					{
						m_activeSubtitleCount--;
						yield break;
					}
				}
			}

		}
		
		m_activeSubtitleCount--;
		if(m_activeSubtitleCount < 0)
		{
			Debug.Log("Active sub count dropped below 0, somehow.");
			m_activeSubtitleCount = 0;
		}
		
		UpdateDisplay ();
	}
	
	private void UpdateDisplay()
	{
		// The backing and the portrait share a grey tint whose alpha is half the backing fade.
		Color c = new Color(.5f, .5f, .5f, m_backingalpha/2f);
		m_subtitleBacking.renderer.material.color = c;
		m_portraitSprite.renderer.material.color = c;
		DontDestroyOnLoad(m_subtitleBacking.renderer.material);
	}

	public GUISkin guiskin;
	
	private string m_text = string.Empty;
	private Color m_colour = Color.white;
	public Rect m_subtitleTextRect;
	
	void Awake()
	{
		if (s_instance != null)
		{
			Debug.LogWarning("Multiple instances of Subtitles singleton.");
			return;
		}
		s_instance = this;
	}

	public void Start()
	{
		UpdateDisplay();
	}

	void OnGUI()
	{
		if(FullscreenFader.Visible) return;
		// Nothing is drawn while the text is empty, as it is after a halt.
		if(m_text == string.Empty) return;
		GUI.matrix = Screenx.AdjustedMatrix;
		GUI.skin = guiskin;
		Color c = m_colour;
		c.a = m_alpha;
		GUI.color = c;
		GUI.Label(m_subtitleTextRect, m_text, guiskin.GetStyle("SubtitlesLabel"));
	}
}
