// Stand-in for Unity 4's AudioClip and AudioSource: silent; a source plays for its clip's length (real time, times pitch) unless looping.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public AudioClip() { }
		// Host-facing: Unity makes clips only from imported assets.
		public AudioClip(string name, float length) { this.name = name; this.length = length; }

		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		AudioClip m_clip;
		float m_volume = 1f, m_pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		[NonSerialized] bool m_playing, m_paused;
		[NonSerialized] float m_pos, m_ref;

		static float Now { get { return Time.realtimeSinceStartup; } }
		float Raw { get { return m_playing ? m_pos + (Now - m_ref) * m_pitch : m_pos; } }

		void Settle()
		{
			if (m_playing && !loop && (m_clip == null || Raw >= m_clip.length)) { m_playing = false; m_pos = 0f; }
		}

		// Changing the clip stops the source.
		public AudioClip clip
		{
			get { return m_clip; }
			set { if (value == m_clip) return; m_clip = value; Stop(); }
		}

		public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_pitch; } set { Settle(); m_pos = Raw; m_ref = Now; m_pitch = value; } }
		public bool isPlaying { get { Settle(); return m_playing; } }

		public float time
		{
			get
			{
				Settle();
				float t = Raw;
				return loop && m_clip != null && m_clip.length > 0f ? Mathf.Repeat(t, m_clip.length) : t;
			}
			set { Settle(); m_pos = value; m_ref = Now; }
		}

		// Resumes when paused (as Unity 4), else starts from the beginning.
		public void Play()
		{
			if (m_clip == null) return;
			if (!m_paused) m_pos = 0f;
			m_paused = false;
			m_playing = true;
			m_ref = Now;
		}

		public void Stop() { m_playing = m_paused = false; m_pos = 0f; }

		public void Pause()
		{
			Settle();
			if (!m_playing) return;
			m_pos = Raw;
			m_playing = false;
			m_paused = true;
		}

		// No waveform here: a playing, unmuted source reports a flat signal at its volume, a silent one zeros.
		public void GetOutputData(float[] samples, int channel) { Array.Fill(samples, isPlaying && !mute ? m_volume : 0f); }

		void OnEnable() { if (playOnAwake && m_clip != null) Play(); }
		void OnDisable() { Stop(); }
	}
}
