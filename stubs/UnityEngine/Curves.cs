// Stand-in for Unity 4's AnimationCurve (linear between keys) and Gradient (linear colour and alpha keys).
using System;

namespace UnityEngine
{
	public struct Keyframe
	{
		float m_Time;
		float m_Value;

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
	}

	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public AnimationCurve() : this(new Keyframe[0]) { }

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_keys.Clone(); }
			set
			{
				m_keys = value != null ? (Keyframe[])value.Clone() : new Keyframe[0];
				Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		// Clamped outside the keys' range.
		public float Evaluate(float time)
		{
			if (m_keys.Length == 0) return 0f;
			if (time <= m_keys[0].time) return m_keys[0].value;
			for (int i = 1; i < m_keys.Length; i++)
			{
				if (time <= m_keys[i].time)
				{
					// Values between two keys lie on a straight line here, while Unity blends them
					// with each key's in and out tangents, so results between keys can differ from
					// a real curve.
					Keyframe a = m_keys[i - 1], b = m_keys[i];
					float span = b.time - a.time;
					return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
				}
			}
			return m_keys[m_keys.Length - 1].value;
		}
	}

	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	public class Gradient
	{
		GradientColorKey[] m_colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		GradientAlphaKey[] m_alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			int n = m_colorKeys.Length;
			if (n > 0)
			{
				int i = 0;
				while (i < n && m_colorKeys[i].time < time) i++;
				if (i == 0) c = m_colorKeys[0].color;
				else if (i == n) c = m_colorKeys[n - 1].color;
				else
				{
					GradientColorKey a = m_colorKeys[i - 1], b = m_colorKeys[i];
					c = Color.Lerp(a.color, b.color, b.time > a.time ? (time - a.time) / (b.time - a.time) : 1f);
				}
			}
			float alpha = 1f;
			n = m_alphaKeys.Length;
			if (n > 0)
			{
				int i = 0;
				while (i < n && m_alphaKeys[i].time < time) i++;
				if (i == 0) alpha = m_alphaKeys[0].alpha;
				else if (i == n) alpha = m_alphaKeys[n - 1].alpha;
				else
				{
					GradientAlphaKey a = m_alphaKeys[i - 1], b = m_alphaKeys[i];
					alpha = Mathf.Lerp(a.alpha, b.alpha, b.time > a.time ? (time - a.time) / (b.time - a.time) : 1f);
				}
			}
			c.a = alpha;
			return c;
		}
	}
}
