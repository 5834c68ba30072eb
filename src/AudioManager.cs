using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays sound effects, the voice channel, and music and ambience chosen by priority, on one object kept across scenes.
/// Sound effects pause while the game is paused (Time.timeScale 0) unless played as unpausable.
/// </summary>
public static class AudioManager
{
	private static float s_sfxVolume = 1.0f;
	private static float s_bgmVolume = 1.0f;
	private static float s_voiceVolume = 1.0f;
	private static float s_ambVolume = 1.0f;
	private static float s_pitch = 1.0f;

	private static GameObject s_host;
	private static Channel s_bgm;
	private static Channel s_amb;
	private static AudioSource s_voice;
	private static List<Sfx> s_sfx = new List<Sfx>();

	public static float SFXVolume
	{
		get { return s_sfxVolume; }
		set
		{
			if (value == s_sfxVolume) return;
			s_sfxVolume = value;
			foreach (Sfx sfx in s_sfx)
				if (sfx.m_source) sfx.m_source.volume = value;
		}
	}

	public static float BGMVolume
	{
		get { return s_bgmVolume; }
		set { s_bgmVolume = value; if (s_host) s_bgm.m_source.volume = value; }
	}

	public static float AmbVolume
	{
		get { return s_ambVolume; }
		set { s_ambVolume = value; if (s_host) s_amb.m_source.volume = value; }
	}

	public static float VoiceVolume
	{
		get { return s_voiceVolume; }
		set { s_voiceVolume = value; if (s_host) s_voice.volume = value; }
	}

	public static float Pitch
	{
		get { return s_pitch; }
		set
		{
			s_pitch = value;
			if (s_host)
				foreach (AudioSource source in s_host.GetComponents<AudioSource>())
					source.pitch = value;
		}
	}

	public static AudioSource VoiceSource
	{
		get { Init(); return s_voice; }
	}

	public static AudioSource PlaySFX(AudioClip clip)
	{
		return PlaySFX(clip, false);
	}

	public static AudioSource PlaySFX(AudioClip[] clips)
	{
		return PlaySFX(clips, false);
	}

	public static AudioSource PlaySFX(AudioClip[] clips, bool unpausable)
	{
		if (clips == null || clips.Length == 0) return null;
		return PlaySFX(clips[Random.Range(0, clips.Length)], unpausable);
	}

	/// <summary>
	/// Plays a clip on its own source, destroyed once it has stopped. An unpausable one plays on while the game is paused.
	/// </summary>
	public static AudioSource PlaySFX(AudioClip clip, bool unpausable)
	{
		if (clip == null) return null;
		Init();
		AudioSource source = s_host.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = s_sfxVolume;
		source.pitch = s_pitch;
		source.Play();
		s_sfx.Add(new Sfx { m_source = source, m_unpausable = unpausable });
		return source;
	}

	public static void PlayVoice(AudioClip clip)
	{
		Init();
		s_voice.Stop();
		s_voice.clip = clip;
		s_voice.Play();
	}

	public static void StopVoice()
	{
		if (s_host) s_voice.Stop();
	}

	public static AudioRequest PlayBGM(AudioClip clip, int priority) { Init(); return s_bgm.Add(clip, priority); }
	public static AudioRequest PlayAmb(AudioClip clip, int priority) { Init(); return s_amb.Add(clip, priority); }
	public static void CancelBGM(AudioRequest request) { Init(); s_bgm.Cancel(r => r == request); }
	public static void CancelAmb(AudioRequest request) { Init(); s_amb.Cancel(r => r == request); }
	public static void CancelBGM(AudioClip clip) { Init(); s_bgm.Cancel(r => r.Clip == clip); }
	public static void CancelAmb(AudioClip clip) { Init(); s_amb.Cancel(r => r.Clip == clip); }

	/// <summary>
	/// Creates the audio object on first use, and again if it was destroyed (the requests and sounds of the old one go with it).
	/// </summary>
	private static void Init()
	{
		if (s_host) return;
		s_host = new GameObject("AudioManager");
		Object.DontDestroyOnLoad(s_host);
		s_host.AddComponent<Updater>();
		s_bgm = new Channel(s_host.AddComponent<AudioSource>(), s_bgmVolume);
		s_amb = new Channel(s_host.AddComponent<AudioSource>(), s_ambVolume);
		s_voice = s_host.AddComponent<AudioSource>();
		s_voice.volume = s_voiceVolume;
		s_voice.pitch = s_pitch;
		s_sfx.Clear();
	}

	private class Sfx
	{
		public AudioSource m_source;
		public bool m_unpausable;
		public bool m_paused;
		public float m_pausedAt;
	}

	/// <summary>
	/// Music or ambience: the highest-priority request plays (the newest among equals); a null clip is silence.
	/// </summary>
	private class Channel
	{
		public AudioSource m_source;
		private List<AudioRequest> m_requests = new List<AudioRequest>();
		private int m_emptyFrame = -1;

		public Channel(AudioSource source, float volume)
		{
			m_source = source;
			m_source.loop = true;
			m_source.volume = volume;
			m_source.pitch = s_pitch;
		}

		public AudioRequest Add(AudioClip clip, int priority)
		{
			AudioRequest request = new AudioRequest(clip, priority);
			m_requests.Add(request);
			Refresh();
			return request;
		}

		public void Cancel(System.Predicate<AudioRequest> match)
		{
			if (m_requests.RemoveAll(match) > 0) Refresh();
		}

		private void Refresh()
		{
			AudioRequest top = null;
			foreach (AudioRequest request in m_requests)
				if (top == null || request.Priority >= top.Priority) top = request;

			if (top == null)
			{
				// Stopped a frame later, so that a scene load that asks for the same clip again does not restart it.
				m_emptyFrame = Time.frameCount;
			}
			else if (top.Clip == null)
			{
				m_source.Stop();
			}
			else if (m_source.clip != top.Clip || !m_source.isPlaying)
			{
				m_source.clip = top.Clip;
				m_source.Play();
			}
		}

		public void Update()
		{
			if (m_requests.Count == 0 && Time.frameCount > m_emptyFrame) m_source.Stop();
		}
	}

	private class Updater : MonoBehaviour
	{
		private void LateUpdate()
		{
			for (int i = s_sfx.Count - 1; i >= 0; i--)
			{
				Sfx sfx = s_sfx[i];
				if (!sfx.m_source)
				{
					s_sfx.RemoveAt(i);
					continue;
				}
				if (!sfx.m_unpausable && Time.timeScale == 0 && sfx.m_source.isPlaying)
				{
					sfx.m_source.Pause();
					sfx.m_paused = true;
					sfx.m_pausedAt = sfx.m_source.time;
				}
				else if (sfx.m_paused && sfx.m_source.time != sfx.m_pausedAt)
				{
					// Stopped while paused (back at 0): it stays stopped.
					sfx.m_paused = false;
				}
				else if (sfx.m_paused && Time.timeScale != 0)
				{
					sfx.m_source.Play();
					sfx.m_paused = false;
				}
				// A source paused by its user keeps its place (time); one that has ended or been stopped is at 0.
				if (!sfx.m_source.isPlaying && !sfx.m_paused && sfx.m_source.time == 0)
				{
					Destroy(sfx.m_source);
					s_sfx.RemoveAt(i);
				}
			}
			s_bgm.Update();
			s_amb.Update();
		}
	}
}
