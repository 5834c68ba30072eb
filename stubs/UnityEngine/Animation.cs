// Stand-in for Unity 4's legacy Animation: states play for their clip's length at their speed, timed from Time.time (no curves, no events).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class TrackedReference { }

	public class AnimationClip : Object
	{
		public AnimationClip() { }
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }

		// Settable by the host (Unity reads it from the clip's curves).
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public sealed class AnimationEvent
	{
		public string stringParameter = "";
		public Object objectReferenceParameter;
	}

	// time = start time + elapsed * speed while enabled; a Once/Clamp state that runs off its clip stops and rewinds.
	public sealed class AnimationState : TrackedReference
	{
		internal Animation m_animation;
		AnimationClip m_clip;
		string m_name;
		float m_time, m_ref, m_speed = 1f;
		bool m_enabled;

		internal AnimationState(Animation animation, AnimationClip clip, string name) { m_animation = animation; m_clip = clip; m_name = name; }

		static float Now { get { return Time.time; } }
		float Raw { get { return m_enabled ? m_time + (Now - m_ref) * m_speed : m_time; } }
		void Rebase() { m_time = Raw; m_ref = Now; }

		WrapMode Wrap
		{
			get
			{
				if (m_animation != null && m_animation.wrapMode != WrapMode.Default) return m_animation.wrapMode;
				return m_clip != null ? m_clip.wrapMode : WrapMode.Default;
			}
		}

		internal void Settle()
		{
			if (!m_enabled) return;
			WrapMode w = Wrap;
			if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return;
			float t = Raw;
			if ((m_speed > 0f && t >= length) || (m_speed < 0f && t <= 0f)) { m_enabled = false; m_time = 0f; }
		}

		internal bool Playing { get { Settle(); return m_enabled; } }

		public bool enabled
		{
			get { return Playing; }
			set { Settle(); if (value == m_enabled) return; Rebase(); m_enabled = value; }
		}

		public float time
		{
			get { Settle(); float t = Raw; return Wrap == WrapMode.ClampForever ? Mathf.Clamp(t, 0f, length) : t; }
			set { Settle(); m_time = value; m_ref = Now; }
		}

		public float normalizedTime
		{
			get { float l = length; return l > 0f ? time / l : 0f; }
			set { time = value * length; }
		}

		public float speed
		{
			get { return m_speed; }
			set { Settle(); Rebase(); m_speed = value; }
		}

		public float weight { get; set; }
		public float length { get { return m_clip != null ? m_clip.length : 0f; } }
		public AnimationClip clip { get { return m_clip; } }
		public string name { get { return m_name; } set { m_name = value; } }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		AnimationClip m_clip;
		List<AnimationClip> m_clips = new List<AnimationClip>();
		List<string> m_names = new List<string>();
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		[NonSerialized] List<AnimationState> m_states = new List<AnimationState>();

		// The default clip; assigning it also adds it under its name.
		public AnimationClip clip
		{
			get { return m_clip; }
			set { m_clip = value; if (value != null && GetState(value.name) == null) AddClip(value, value.name); }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			int i = m_names.IndexOf(newName);
			if (i >= 0) { m_clips[i] = clip; m_states.RemoveAll(s => s.name == newName); }
			else { m_clips.Add(clip); m_names.Add(newName); }
		}

		public AnimationClip GetClip(string name) { AnimationState s = GetState(name); return s != null ? s.clip : null; }

		List<AnimationState> States()
		{
			for (int i = 0; i < m_names.Count; i++)
				if (m_clips[i] != null && !m_states.Exists(s => s.name == m_names[i])) m_states.Add(new AnimationState(this, m_clips[i], m_names[i]));
			return m_states;
		}

		AnimationState GetState(string name) { return States().Find(s => s.name == name); }

		public AnimationState this[string name] { get { return GetState(name); } }

		public IEnumerator GetEnumerator() { return States().ToArray().GetEnumerator(); }

		public bool isPlaying { get { return States().Exists(s => s.Playing); } }

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { return m_clip != null && Play(m_clip.name, mode); }

		// Stops the other states; a stopped state starts from its current time (0 unless set), a playing one goes on.
		public bool Play(string animation, PlayMode mode)
		{
			// PlayMode is never checked here: every other state is stopped and rewound for either
			// mode, whereas Unity's StopSameLayer stops only states on the same layer.
			AnimationState state = GetState(animation);
			if (state == null) return false;
			foreach (AnimationState s in m_states)
				if (s != state) { s.enabled = false; s.time = 0f; }
			state.enabled = true;
			state.weight = 1f;
			return true;
		}

		public void Stop() { foreach (AnimationState s in States()) { s.enabled = false; s.time = 0f; } }
		public void Rewind() { foreach (AnimationState s in States()) s.time = 0f; }
		/// <summary>
		/// Empty in this stub; Unity's Sample applies the states' current poses to the object
		/// immediately.
		/// </summary>
		public void Sample() { }

		void OnEnable() { if (playAutomatically && m_clip != null) Play(); }
		void OnDisable() { Stop(); }
	}
}
