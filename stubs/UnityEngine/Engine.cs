// Stand-in for the Unity 4 player loop: the world, message dispatch, frames, and the host's driver members.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public sealed class Control
		{
			public string Kind { get; internal set; }
			public string Text { get; internal set; }
			public Rect Rect { get; internal set; }
			public object Value { get; internal set; }
			public Color Color { get; internal set; }
			public override string ToString() { return Kind + " \"" + Text + "\" " + Rect + (Value != null ? " = " + Value : ""); }
		}

		internal static readonly List<GameObject> s_gameObjects = new List<GameObject>();
		internal static readonly List<Component> s_components = new List<Component>();
		internal static readonly List<ScriptableObject> s_scriptables = new List<ScriptableObject>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<Object> s_deferred = new List<Object>();
		internal static int s_deferDepth;
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static readonly List<string> s_sceneOrder = new List<string>();
		internal static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		internal static string s_pendingLevel;
		internal static readonly List<string> s_log = new List<string>();
		static string s_dataPath;

		public static float FrameTime = 1f / 30f;
		public static IList<string> Log { get { return s_log; } }
		public static bool QuitRequested { get; internal set; }
		public static Texture2D CursorTexture { get { return Cursor.s_texture; } }
		public static IList<Control> Controls { get { return GUI.s_controls; } }

		public static string PersistentDataPath
		{
			get
			{
				string p = s_dataPath ?? Environment.GetEnvironmentVariable("PROGRAM_DATA_PATH");
				if (string.IsNullOrEmpty(p))
					p = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Program");
				System.IO.Directory.CreateDirectory(p);
				return p;
			}
			set { s_dataPath = value; }
		}

		public static void Reset()
		{
			foreach (GameObject g in s_gameObjects) g.m_destroyed = true;
			foreach (Component c in s_components) c.m_destroyed = true;
			foreach (ScriptableObject s in s_scriptables) s.m_destroyed = true;
			s_gameObjects.Clear(); s_components.Clear(); s_scriptables.Clear(); s_coroutines.Clear();
			s_deferred.Clear(); s_deferDepth = 0; s_destroyQueue.Clear();
			s_scenes.Clear(); s_sceneOrder.Clear(); s_resources.Clear();
			s_pendingLevel = null; s_log.Clear();
			FrameTime = 1f / 30f;
			Time.Reset();
			Input.Reset();
			GUI.ResetAll();
			Screen.s_width = 1024; Screen.s_height = 768; Screen.fullScreen = true; Screen.showCursor = true;
			Cursor.s_texture = null;
			Application.s_loadedLevelName = "";
			Application.s_logCallback = null;
			QuitRequested = false;
			BFGLib.Reset();
		}

		public static void SetScreenSize(int width, int height) { Screen.s_width = width; Screen.s_height = height; }

		public static void Build(Action build)
		{
			s_deferDepth++;
			try { build(); }
			finally { s_deferDepth--; }
			Flush();
		}

		public static void RegisterScene(string name, Action build)
		{
			if (!s_scenes.ContainsKey(name)) s_sceneOrder.Add(name);
			s_scenes[name] = build;
		}

		public static GameObject Prefab(string name)
		{
			var g = new GameObject(name);
			g.m_asset = true;
			return g;
		}

		public static void RegisterResource(string path, Object asset) { s_resources[path] = asset; }

		public static void Set(object target, string field, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
				if (f == null) continue;
				f.SetValue(target, ConvertTo(value, f.FieldType));
				return;
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		static object ConvertTo(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value)) return value;
			if (type.IsEnum && value is string) return Enum.Parse(type, (string)value);
			if (value is IList && (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))))
			{
				var src = (IList)value;
				Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var a = Array.CreateInstance(et, src.Count);
				for (int i = 0; i < src.Count; i++) a.SetValue(ConvertTo(src[i], et), i);
				return type.IsArray ? a : Activator.CreateInstance(type, a);
			}
			return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static void Run(float seconds)
		{
			int n = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
			for (int i = 0; i < n; i++) Frame();
		}

		public static void Frame()
		{
			Time.Advance(FrameTime);
			List<Event> events = Input.BeginFrame();
			// FixedUpdate runs exactly once per frame, using the same step as Update, whereas
			// Unity runs it zero or more times per frame according to Time.fixedDeltaTime.
			Each("FixedUpdate");
			Each("Update");
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_owner.m_destroyed || !co.m_owner.gameObject.activeInHierarchy) co.m_done = true;
				else if (co.Ready) co.Step();
			}
			s_coroutines.RemoveAll(c => c.m_done);
			Each("LateUpdate");
			GUI.RunEvents(events);
			var due = s_destroyQueue.FindAll(p => p.Value <= Time.time + 1e-4f);
			s_destroyQueue.RemoveAll(p => p.Value <= Time.time + 1e-4f);
			foreach (var p in due) DoDestroy(p.Key);
			if (s_pendingLevel != null) LoadLevelNow();
			s_gameObjects.RemoveAll(g => g.m_destroyed);
			s_components.RemoveAll(c => c.m_destroyed);
			s_scriptables.RemoveAll(s => s.m_destroyed);
		}

		// Behaviours that are enabled on active objects, in creation order, each started before its first callback.
		internal static List<Behaviour> Live(string message)
		{
			var list = new List<Behaviour>();
			foreach (Component c in s_components.ToArray())
			{
				var b = c as Behaviour;
				if (b == null || b.m_destroyed || !b.m_enabledSent) continue;
				if (!b.m_started)
				{
					b.m_started = true;
					var r = Send(b, "Start", null, false) as IEnumerator;
					var mb = b as MonoBehaviour;
					if (r != null && mb != null) mb.StartCoroutine(r);
					if (b.m_destroyed || !b.m_enabledSent) continue;
				}
				if (FindMethod(b.GetType(), message, false) != null) list.Add(b);
			}
			return list;
		}

		static void Each(string message)
		{
			foreach (Behaviour b in Live(message))
				if (!b.m_destroyed && b.m_enabledSent) Send(b, message, null, false);
		}

		// Mouse and keys, in GUI screen coordinates; each takes effect in the next Frame().
		public static void MouseMove(float x, float y) { Input.Queue(new Input.Pending { kind = 0, x = x, y = y }); }
		public static void MouseDown(float x, float y, int button = 0) { Input.Queue(new Input.Pending { kind = 1, x = x, y = y, button = button }); }
		public static void MouseUp(float x, float y, int button = 0) { Input.Queue(new Input.Pending { kind = 2, x = x, y = y, button = button }); }
		public static void KeyDown(KeyCode k) { Input.Queue(new Input.Pending { kind = 3, key = k }); }
		public static void KeyUp(KeyCode k) { Input.Queue(new Input.Pending { kind = 4, key = k }); }
		public static void Type(string text) { Input.Queue(new Input.Pending { kind = 5, text = text }); }
		public static void Click(float x, float y) { MouseDown(x, y); Frame(); MouseUp(x, y); Frame(); }
		public static void Key(KeyCode k) { KeyDown(k); Frame(); KeyUp(k); Frame(); }

		public static Control FindControl(string text)
		{
			foreach (Control c in GUI.s_controls) if (c.Text == text) return c;
			return null;
		}

		public static void ClickControl(string text)
		{
			Control c = FindControl(text);
			if (c == null) throw new InvalidOperationException("No control \"" + text + "\" was drawn.");
			Click(c.Rect.x + c.Rect.width / 2f, c.Rect.y + c.Rect.height / 2f);
		}

		// ---- world internals ----

		internal static void Flush()
		{
			if (s_deferDepth > 0 || s_deferred.Count == 0) return;
			Object[] list = s_deferred.ToArray();
			s_deferred.Clear();
			foreach (Object o in list)
			{
				if (o is Component) { ((Component)o).m_queued = false; UpdateState((Component)o); }
				else Wake((ScriptableObject)o);
			}
		}

		internal static void Wake(ScriptableObject so)
		{
			if (so.m_destroyed || so.m_enabledSent) return;
			so.m_enabledSent = true;
			Send(so, "Awake", null, false);
			Send(so, "OnEnable", null, false);
		}

		internal static void UpdateState(Component c)
		{
			if (c.m_destroyed || c.m_gameObject.m_asset) return;
			if (s_deferDepth > 0)
			{
				if (!c.m_queued) { c.m_queued = true; s_deferred.Add(c); }
				return;
			}
			GameObject g = c.m_gameObject;
			bool active = g.activeInHierarchy && !c.m_destroying;
			if (active && !c.m_awoken)
			{
				c.m_awoken = true;
				Send(c, "Awake", null, false);
				if (c.m_destroyed) return;
				active = g.activeInHierarchy && !c.m_destroying;
			}
			bool on = active && (!(c is Behaviour) || ((Behaviour)c).m_enabled);
			if (on && !c.m_enabledSent) { c.m_enabledSent = true; Send(c, "OnEnable", null, false); }
			else if (!on && c.m_enabledSent) { c.m_enabledSent = false; Send(c, "OnDisable", null, false); }
			if (!active && c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
		}

		internal static void ApplyState(GameObject root)
		{
			foreach (GameObject g in GameObject.Tree(root))
				foreach (Component c in g.m_components.ToArray()) UpdateState(c);
		}

		internal static void QueueDestroy(Object o, float due)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(o, due));
		}

		internal static void DoDestroy(Object o)
		{
			if (o.m_destroyed) return;
			var g = o as GameObject;
			var comp = o as Component;
			var so = o as ScriptableObject;
			// After logging the error, this stub destroys the whole game object; Unity only logs
			// the error and destroys nothing.
			if (comp is Transform) { g = comp.m_gameObject; comp = null; Debug.LogError("Can't destroy Transform component of '" + g.name + "'. Destroying the game object instead."); }
			if (g != null)
			{
				List<GameObject> tree = GameObject.Tree(g);
				foreach (GameObject x in tree) x.m_destroying = true;
				foreach (GameObject x in tree) foreach (Component c in x.m_components.ToArray()) Disable(c);
				foreach (GameObject x in tree)
				{
					foreach (Component c in x.m_components.ToArray())
					{
						if (c.m_awoken) Send(c, "OnDestroy", null, false);
						c.m_destroyed = true;
					}
					x.m_destroyed = true;
				}
				Transform p = g.transform.m_parent;
				if (p != null) p.m_children.Remove(g.transform);
			}
			else if (comp != null)
			{
				comp.m_destroying = true;
				Disable(comp);
				if (comp.m_awoken) Send(comp, "OnDestroy", null, false);
				comp.m_destroyed = true;
				comp.m_gameObject.m_components.Remove(comp);
			}
			else if (so != null)
			{
				if (so.m_enabledSent) { so.m_enabledSent = false; Send(so, "OnDisable", null, false); }
				Send(so, "OnDestroy", null, false);
				so.m_destroyed = true;
			}
			else o.m_destroyed = true;
		}

		static void Disable(Component c)
		{
			if (c.m_enabledSent) { c.m_enabledSent = false; Send(c, "OnDisable", null, false); }
			if (c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
		}

		static void LoadLevelNow()
		{
			string name = s_pendingLevel;
			s_pendingLevel = null;
			foreach (GameObject g in s_gameObjects.ToArray())
				if (!g.m_destroyed && !g.m_asset && !g.m_keep && g.transform.m_parent == null) DoDestroy(g);
			Application.s_loadedLevelName = name;
			Action build;
			// A name that was never registered still tears down the scene and becomes the loaded
			// level name, whereas Unity logs an error for a level missing from the build settings
			// and loads nothing.
			if (s_scenes.TryGetValue(name, out build)) Build(build);
			// The index passed to OnLevelWasLoaded is the position in RegisterScene order, or -1
			// for an unregistered name, not a build settings index as in Unity.
			int index = s_sceneOrder.IndexOf(name);
			foreach (Component c in s_components.ToArray())
				if (c is MonoBehaviour && !c.m_destroyed && c.m_awoken && c.m_gameObject.activeInHierarchy) Send(c, "OnLevelWasLoaded", index, true);
		}

		internal static void SendAll(string message)
		{
			foreach (Component c in s_components.ToArray())
				if (c is MonoBehaviour && !c.m_destroyed && c.m_awoken && c.m_gameObject.activeInHierarchy) Send(c, message, null, false);
		}

		// ---- messages by reflection ----

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		const BindingFlags k_methods = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static MethodInfo FindMethod(Type type, string name, bool withArg)
		{
			Dictionary<string, MethodInfo> cache;
			if (!s_methods.TryGetValue(type, out cache)) s_methods[type] = cache = new Dictionary<string, MethodInfo>();
			string key = withArg ? name + "/1" : name;
			MethodInfo found;
			if (cache.TryGetValue(key, out found)) return found;
			for (int pass = 0; pass < 2 && found == null; pass++)
				for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(k_methods))
					{
						if (m.Name != name || m.IsGenericMethodDefinition) continue;
						int n = m.GetParameters().Length;
						if (pass == 0 ? n == (withArg ? 1 : 0) : n <= 1) { found = m; break; }
					}
			cache[key] = found;
			return found;
		}

		internal static object Send(object target, string name, object arg, bool withArg)
		{
			MethodInfo m = FindMethod(target.GetType(), name, withArg);
			if (m == null) return null;
			object[] args = null;
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				// A one-parameter method reached without a value gets null or the parameter type's
				// default here, whereas Unity's SendMessage logs an error and does not call it.
				args = new[] { arg != null || !pt.IsValueType ? arg : Activator.CreateInstance(pt) };
			}
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogError("Failed to call " + name + " on " + target.GetType().Name + ": " + e.Message); }
			return null;
		}

		// Sends to every script on the object (a method that is a coroutine is started as one); true when some script had the method.
		internal static bool SendTo(GameObject g, string name, object value)
		{
			bool got = false;
			foreach (Component c in g.m_components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_destroyed || FindMethod(c.GetType(), name, value != null) == null) continue;
				got = true;
				var routine = Send(c, name, value, value != null) as IEnumerator;
				if (routine != null) ((MonoBehaviour)c).StartCoroutine(routine);
			}
			return got;
		}
	}
}
