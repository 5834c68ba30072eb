// Stand-in for Unity 4's Input, KeyCode, Touch and Event, fed by the driver (Engine.MouseDown, Engine.KeyDown, ...).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8, Used = 12 }

	public sealed class Event
	{
		public static Event current { get; set; }
		public EventType type { get; set; }
		public KeyCode keyCode { get; set; }
		public char character { get; set; }
		public Vector2 mousePosition { get; set; }
		public int button { get; set; }
		public void Use() { type = EventType.Used; }
	}

	public static class Input
	{
		internal struct Pending { public int kind; public float x, y; public int button; public KeyCode key; public string text; }

		static readonly List<Pending> s_pending = new List<Pending>();
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
		static Vector2 s_mouse;

		public static Vector3 mousePosition { get { return new Vector3(s_mouse.x, Screen.height - s_mouse.y, 0f); } }
		internal static Vector2 guiMousePosition { get { return s_mouse; } }
		public static string inputString { get; private set; } = "";
		/// <summary>
		/// This stub never reports a touch, and GetTouch gives a default Touch for any index,
		/// unlike Unity, which reports the touches on the device.
		/// </summary>
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { return new Touch(); }

		public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
		public static bool anyKeyDown { get { return s_down.Count > 0; } }
		public static bool GetMouseButton(int button) { return s_held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return s_down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return s_up.Contains(KeyCode.Mouse0 + button); }

		internal static void Queue(Pending p) { s_pending.Add(p); }

		internal static void Reset()
		{
			s_pending.Clear(); s_held.Clear(); s_down.Clear(); s_up.Clear();
			s_mouse = Vector2.zero;
			inputString = "";
		}

		// Applies the input queued since the last frame; returns the GUI events of this frame.
		internal static List<Event> BeginFrame()
		{
			s_down.Clear(); s_up.Clear();
			inputString = "";
			var events = new List<Event>();
			foreach (Pending p in s_pending)
			{
				switch (p.kind)
				{
					case 0:
						s_mouse = new Vector2(p.x, p.y);
						for (int b = 0; b < 3; b++)
							if (s_held.Contains(KeyCode.Mouse0 + b)) { events.Add(new Event { type = EventType.MouseDrag, mousePosition = s_mouse, button = b }); break; }
						break;
					case 1:
					case 2:
						s_mouse = new Vector2(p.x, p.y);
						KeyCode mk = KeyCode.Mouse0 + p.button;
						if (p.kind == 1) { s_held.Add(mk); s_down.Add(mk); } else { s_held.Remove(mk); s_up.Add(mk); }
						events.Add(new Event { type = p.kind == 1 ? EventType.MouseDown : EventType.MouseUp, mousePosition = s_mouse, button = p.button });
						break;
					case 3:
						s_held.Add(p.key); s_down.Add(p.key);
						events.Add(new Event { type = EventType.KeyDown, keyCode = p.key, mousePosition = s_mouse });
						break;
					case 4:
						s_held.Remove(p.key); s_up.Add(p.key);
						events.Add(new Event { type = EventType.KeyUp, keyCode = p.key, mousePosition = s_mouse });
						break;
					case 5:
						inputString += p.text;
						foreach (char ch in p.text)
							events.Add(new Event { type = EventType.KeyDown, character = ch, keyCode = ch == '\b' ? KeyCode.Backspace : ch == '\n' ? KeyCode.Return : KeyCode.None, mousePosition = s_mouse });
						break;
				}
			}
			s_pending.Clear();
			return events;
		}
	}
}
