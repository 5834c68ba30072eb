// Stand-in for Unity 4's immediate-mode GUI: no drawing; controls answer events and are listed in Engine.Controls on repaint.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		internal static readonly List<Engine.Control> s_controls = new List<Engine.Control>();
		static GUISkin s_skin, s_defaultSkin;
		static string s_nextName, s_focusName;
		static int s_focusId = -1;
		internal static int s_ownerId, s_controlIndex;
		internal static Vector2 s_origin;

		public static GUISkin skin
		{
			get
			{
				if (s_skin) return s_skin;
				if (!s_defaultSkin) { s_defaultSkin = new GUISkin(); s_defaultSkin.name = "GameSkin"; }
				return s_defaultSkin;
			}
			set { s_skin = value; }
		}
		public static Color color { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static bool changed { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		/// <summary>
		/// Stored only: Pass calls OnGUI in creation order, while Unity uses depth to order
		/// scripts, drawing those with lower depth on top.
		/// </summary>
		public static int depth { get; set; }

		public static void SetNextControlName(string name) { s_nextName = name; }
		public static void FocusControl(string name) { s_focusName = string.IsNullOrEmpty(name) ? null : name; s_focusId = -1; }

		public static void Label(Rect position, string text) { Passive("Label", position, text, null); }
		/// <summary>
		/// The style is ignored, as in every styled overload here, because nothing is drawn; in
		/// Unity it sets the font, padding and background.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { Passive("Label", position, text, null); }
		public static void Label(Rect position, GUIContent content) { Passive("Label", position, content.Shown, null); }
		public static void Box(Rect position, string text) { Passive("Box", position, text, null); }
		public static void DrawTexture(Rect position, Texture image) { Passive("Texture", position, image ? image.name : "", image); }

		public static bool Button(Rect position, string text) { return DoButton(position, text, "Button"); }
		public static bool Button(Rect position, string text, GUIStyle style) { return DoButton(position, text, "Button"); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return DoButton(position, content.Shown, "Button"); }
		public static bool RepeatButton(Rect position, string text, GUIStyle style) { return DoButton(position, text, "RepeatButton"); }

		public static bool Toggle(Rect position, bool value, string text) { return Toggle(position, value, text, null); }
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
		{
			Passive("Toggle", position, text, value);
			if (Clicked(position)) { value = !value; changed = true; }
			return value;
		}

		public static string TextField(Rect position, string text) { return TextField(position, text, -1, null); }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
		{
			text = text ?? "";
			string name = s_nextName;
			int id = Passive("TextField", position, text, name);
			Event e = Event.current;
			if (e == null || !enabled) return text;
			if (e.type == EventType.MouseDown && Inside(position)) { s_focusId = id; s_focusName = name; e.Use(); }
			bool focused = s_focusId == id || (s_focusId == -1 && name != null && name == s_focusName);
			if (!focused || e.type != EventType.KeyDown) return text;
			// Edits happen only at the end of the text, where a typed character is appended and
			// Backspace drops the last one, whereas Unity's field keeps a cursor and handles arrow
			// keys, Delete and selection.
			if (e.keyCode == KeyCode.Backspace || e.character == '\b')
			{
				if (text.Length > 0) { text = text.Substring(0, text.Length - 1); changed = true; }
				e.Use();
			}
			else if (e.character != '\0' && !char.IsControl(e.character) && (maxLength < 0 || text.Length < maxLength))
			{
				text += e.character; changed = true;
				e.Use();
			}
			return text;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Passive("Slider", position, "", value);
			Event e = Event.current;
			// Only a press or drag inside the rect moves the value, whereas in Unity a grabbed
			// slider keeps following a drag after the mouse leaves it.
			if (e != null && enabled && (e.type == EventType.MouseDown || e.type == EventType.MouseDrag) && Inside(position))
			{
				float t = position.width > 0f ? Mathf.Clamp01((Local(e.mousePosition).x - position.x) / position.width) : 0f;
				float v = leftValue + (rightValue - leftValue) * t;
				if (v != value) { value = v; changed = true; }
				e.Use();
			}
			return value;
		}

		// ---- internals ----

		// Takes a control id and the pending control name; records the control on repaint.
		static int Passive(string kind, Rect r, string text, object value)
		{
			int id = s_ownerId * 10000 + s_controlIndex++;
			s_nextName = null;
			Event e = Event.current;
			if (e == null || e.type != EventType.Repaint) return id;
			Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.x + s_origin.x, r.y + s_origin.y, 0f));
			Vector3 b = matrix.MultiplyPoint3x4(new Vector3(r.xMax + s_origin.x, r.yMax + s_origin.y, 0f));
			s_controls.Add(new Engine.Control
			{
				Kind = kind, Text = text ?? "", Value = value, Color = color,
				Rect = new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y))
			});
			return id;
		}

		static Vector2 Local(Vector2 screen)
		{
			Vector3 p = matrix.inverse.MultiplyPoint3x4(new Vector3(screen.x, screen.y, 0f));
			return new Vector2(p.x - s_origin.x, p.y - s_origin.y);
		}

		static bool Inside(Rect r)
		{
			Vector2 p = Local(Event.current.mousePosition);
			return p.x >= r.x && p.x < r.xMax && p.y >= r.y && p.y < r.yMax;
		}

		// A press inside is taken; the release inside answers true.
		static bool Clicked(Rect r)
		{
			Event e = Event.current;
			if (e == null || !enabled || e.button != 0 || (e.type != EventType.MouseDown && e.type != EventType.MouseUp) || !Inside(r)) return false;
			// Any left release inside the rect counts as a click here, even if the press began
			// elsewhere, whereas Unity requires the press to have started on the same control.
			bool up = e.type == EventType.MouseUp;
			e.Use();
			return up;
		}

		internal static bool DoButton(Rect r, string text, string kind)
		{
			Passive(kind, r, text, null);
			if (kind != "RepeatButton") return Clicked(r);
			Event e = Event.current;
			if (e == null || !enabled || !Input.GetMouseButton(0) || !Inside(r)) return false;
			if (e.type == EventType.MouseDown) e.Use();
			return e.type == EventType.Repaint;
		}

		internal static void ResetAll()
		{
			s_controls.Clear();
			s_skin = null; s_nextName = null; s_focusName = null; s_focusId = -1;
			depth = 0;
			BeginCall(0);
			Event.current = null;
		}

		static void BeginCall(int ownerId)
		{
			s_skin = null;
			matrix = Matrix4x4.identity;
			color = contentColor = backgroundColor = Color.white;
			enabled = true;
			changed = false;
			s_ownerId = ownerId; s_controlIndex = 0; s_nextName = null;
			s_origin = Vector2.zero;
		}

		// Per input event a Layout pass then the event; then Layout and Repaint, which rebuilds the control list.
		internal static void RunEvents(List<Event> events)
		{
			foreach (Event e in events) { Pass(Make(EventType.Layout)); Pass(e); }
			Pass(Make(EventType.Layout));
			s_controls.Clear();
			Pass(Make(EventType.Repaint));
		}

		static Event Make(EventType type) { return new Event { type = type, mousePosition = Input.guiMousePosition }; }

		static void Pass(Event e)
		{
			List<Behaviour> owners = Engine.Live("OnGUI");
			foreach (Behaviour b in owners)
			{
				if (b.m_destroyed || !b.m_enabledSent) continue;
				Event.current = e;
				BeginCall(b.m_id);
				GUILayout.BeginCall();
				Engine.Send(b, "OnGUI", null, false);
			}
			Event.current = null;
			BeginCall(0);
		}
	}
}
