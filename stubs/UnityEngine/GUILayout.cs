// Stand-in for Unity 4's GUILayout: a simple one-pass layout (areas, vertical/horizontal groups, fixed row heights).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal readonly int m_kind; // 0 width, 1 height, 2 min width
		internal readonly float m_value;
		internal GUILayoutOption(int kind, float value) { m_kind = kind; m_value = value; }
	}

	public static class GUILayoutUtility
	{
		public static Rect GetLastRect() { return GUILayout.s_last; }
	}

	public static class GUILayout
	{
		sealed class Group
		{
			public Rect r;
			public bool horiz, area;
			public float cur, maxH, fixedSum, optH;
			public int flex;
			public long key;
			public Vector2 savedOrigin;
		}

		static readonly List<Group> s_stack = new List<Group>();
		static readonly Dictionary<long, float[]> s_measured = new Dictionary<long, float[]>();
		static int s_groupIndex;
		internal static Rect s_last;

		static Group Top { get { return s_stack[s_stack.Count - 1]; } }

		internal static void BeginCall()
		{
			s_stack.Clear();
			s_groupIndex = 0;
			s_stack.Add(new Group { r = new Rect(0f, 0f, Screen.width, Screen.height), optH = float.NaN });
		}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(0, width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(1, height); }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(2, minWidth); }

		static void Read(GUILayoutOption[] options, out float w, out float h, out float minW)
		{
			w = h = float.NaN; minW = 0f;
			if (options == null) return;
			foreach (GUILayoutOption o in options)
			{
				if (o.m_kind == 0) w = o.m_value;
				else if (o.m_kind == 1) h = o.m_value;
				else minW = o.m_value;
			}
		}

		static Rect Next(GUIStyle style, GUILayoutOption[] options)
		{
			float w, h, minW;
			Read(options, out w, out h, out minW);
			if (float.IsNaN(w) && style != null && style.fixedWidth > 0f) w = style.fixedWidth;
			// Unless a height is given, a row is 24 pixels tall, or the style's fixed height,
			// whereas Unity measures the content and adds style margins between rows.
			if (float.IsNaN(h)) h = style != null && style.fixedHeight > 0f ? style.fixedHeight : 24f;
			return Place(w, minW, h);
		}

		// A vertical group gives each item its width and stacks rows; a horizontal one shares the width left after fixed widths.
		static Rect Place(float w, float minW, float h)
		{
			Group g = Top;
			Rect r;
			if (!g.horiz)
			{
				r = new Rect(g.r.x, g.r.y + g.cur, Mathf.Max(float.IsNaN(w) ? g.r.width : w, minW), h);
				g.cur += h;
			}
			else
			{
				float width;
				if (float.IsNaN(w))
				{
					float[] m;
					s_measured.TryGetValue(g.key, out m);
					// Flexible items split the width using sums stored when this group last ended,
					// rather than a measuring Layout pass as in Unity; until the group has ended
					// once, each takes all the width left after earlier fixed widths.
					float share = (g.r.width - (m != null ? m[0] : g.fixedSum)) / Mathf.Max(1f, m != null ? m[1] : 1f);
					width = Mathf.Max(share, minW);
					g.flex++;
				}
				else { width = w; g.fixedSum += w; }
				r = new Rect(g.r.x + g.cur, g.r.y, width, h);
				g.cur += width;
				g.maxH = Mathf.Max(g.maxH, h);
			}
			s_last = r;
			return r;
		}

		static void BeginGroup(bool horiz, GUILayoutOption[] options)
		{
			if (s_stack.Count == 0) BeginCall();
			float w, h, minW;
			Read(options, out w, out h, out minW);
			Group parent = Top;
			Rect r = Place(w, minW, 0f);
			float height = !float.IsNaN(h) ? h : parent.horiz ? parent.r.height : parent.r.height - parent.cur;
			s_stack.Add(new Group { r = new Rect(r.x, r.y, r.width, height), horiz = horiz, optH = h, key = ((long)GUI.s_ownerId << 20) + s_groupIndex++ });
		}

		static void EndGroup()
		{
			// An unmatched End call is silently ignored here, whereas Unity reports an error about
			// mismatched layout groups.
			if (s_stack.Count <= 1 || Top.area) return;
			Group g = Top;
			s_stack.RemoveAt(s_stack.Count - 1);
			if (g.horiz) s_measured[g.key] = new[] { g.fixedSum, g.flex };
			float height = !float.IsNaN(g.optH) ? g.optH : g.horiz ? g.maxH : g.cur;
			Group p = Top;
			if (!p.horiz) p.cur += height;
			else p.maxH = Mathf.Max(p.maxH, height);
			s_last = new Rect(g.r.x, g.r.y, g.r.width, height);
		}

		public static void BeginArea(Rect screenRect) { BeginArea(screenRect, "", null); }
		public static void BeginArea(Rect screenRect, GUIStyle style) { BeginArea(screenRect, "", style); }
		public static void BeginArea(Rect screenRect, string text, GUIStyle style)
		{
			if (s_stack.Count == 0) BeginCall();
			if (!string.IsNullOrEmpty(text)) GUI.Box(screenRect, text);
			s_stack.Add(new Group { r = new Rect(0f, 0f, screenRect.width, screenRect.height), area = true, optH = float.NaN, savedOrigin = GUI.s_origin });
			GUI.s_origin = GUI.s_origin + new Vector2(screenRect.x, screenRect.y);
		}
		public static void EndArea()
		{
			while (s_stack.Count > 1)
			{
				Group g = Top;
				s_stack.RemoveAt(s_stack.Count - 1);
				if (g.area) { GUI.s_origin = g.savedOrigin; return; }
			}
		}

		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { BeginGroup(false, options); }
		public static void EndVertical() { EndGroup(); }
		public static void BeginHorizontal(params GUILayoutOption[] options) { BeginGroup(true, options); }
		public static void EndHorizontal() { EndGroup(); }
		/// <summary>
		/// No scrolling happens here: the position comes back unchanged and content is laid out as
		/// a plain vertical group, without scrollbars or clipping.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { BeginGroup(false, options); return scrollPosition; }
		public static void EndScrollView() { EndGroup(); }

		public static void Space(float pixels)
		{
			if (s_stack.Count == 0) BeginCall();
			Group g = Top;
			if (g.horiz) { g.cur += pixels; g.fixedSum += pixels; }
			else g.cur += pixels;
		}
		public static void FlexibleSpace()
		{
			if (s_stack.Count == 0) BeginCall();
			// In a vertical group this does nothing, whereas in Unity it would push the following
			// content down.
			if (Top.horiz) Place(float.NaN, 0f, 0f);
		}

		static Rect Row(GUIStyle style, GUILayoutOption[] options) { if (s_stack.Count == 0) BeginCall(); return Next(style, options); }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(Row(GUI.skin.label, options), text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(Row(style, options), text, style); }
		public static void Label(Texture image, params GUILayoutOption[] options) { GUI.Label(Row(GUI.skin.label, options), new GUIContent(image)); }

		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(Row(GUI.skin.button, options), text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Button(Row(style, options), text, style); }
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Button(Row(style, options), content, style); }

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Toggle(Row(GUI.skin.toggle, options), value, text); }

		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.TextField(Row(GUI.skin.textField, options), text); }

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return GUI.HorizontalSlider(Row(GUI.skin.horizontalSlider, options), value, leftValue, rightValue);
		}
	}
}
