// Stand-in for Unity 4's UnityEngine.Object, ScriptableObject and TextAsset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }

	public class Object
	{
		static int s_nextId;
		internal int m_id = ++s_nextId;
		internal bool m_destroyed;
		string m_name = "";

		public string name
		{
			get { Component c = this as Component; return c != null && c.m_gameObject != null ? c.m_gameObject.name : m_name; }
			set { Component c = this as Component; if (c != null && c.m_gameObject != null) c.m_gameObject.name = value; else m_name = value; }
		}
		public HideFlags hideFlags { get; set; }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		// Hook for Instantiate of an asset that is not a GameObject/Component (Material, Mesh...).
		protected internal virtual Object CloneObject() { return (Object)MemberwiseClone(); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (obj) Engine.QueueDestroy(obj, Time.time + t); }
		public static void DestroyImmediate(Object obj) { if (obj) Engine.DoDestroy(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (target is Component) go = ((Component)target).gameObject;
			if (go) go.transform.root.gameObject.m_keep = true;
		}

		public static Object Instantiate(Object original) { return Instantiate(original, null, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate(original, (Vector3?)position, rotation); }

		static Object Instantiate(Object original, Vector3? position, Quaternion rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			if (original is Component) src = ((Component)original).gameObject;
			if (src == null)
			{
				Object clone = original.CloneObject();
				clone.m_name = original.m_name + "(Clone)";
				clone.m_id = ++s_nextId;
				ScriptableObject so = clone as ScriptableObject;
				if (so != null) so.Register();
				return clone;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			Engine.s_deferDepth++;
			GameObject copy;
			try
			{
				copy = CopyTree(src, null, map);
				copy.name = src.name + "(Clone)";
				copy.transform.localPosition = position ?? src.transform.position;
				copy.transform.localRotation = position.HasValue ? rotation : src.transform.rotation;
				foreach (var pair in map)
					if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
			}
			finally { Engine.s_deferDepth--; }
			Engine.Flush();
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name);
			map[src] = go;
			go.layer = src.layer;
			go.tag = src.tag;
			go.m_activeSelf = src.m_activeSelf;
			Transform t = go.transform, st = src.transform;
			map[st] = t;
			if (parent != null) { t.m_parent = parent; parent.m_children.Add(t); }
			t.m_localPosition = st.m_localPosition; t.m_localRotation = st.m_localRotation; t.m_localScale = st.m_localScale;
			foreach (Component c in src.m_components)
			{
				if (c is Transform) continue;
				Component nc = go.AddComponentRaw(c.GetType());
				Engine.UpdateState(nc);
				map[c] = nc;
				if (c is Behaviour) ((Behaviour)nc).m_enabled = ((Behaviour)c).m_enabled;
			}
			foreach (Transform ch in st.m_children.ToArray()) CopyTree(ch.gameObject, t, map);
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly s_engine = typeof(Object).Assembly;

		static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] result;
			if (s_fields.TryGetValue(type, out result)) return result;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject)) continue;
				bool engineType = t.Assembly == s_engine;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (engineType || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
				}
			}
			s_fields[type] = result = list.ToArray();
			return result;
		}

		static readonly object s_skip = new object();

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType()))
			{
				object v = CopyValue(f.GetValue(from), f.FieldType, map, depth);
				if (v != s_skip) f.SetValue(to, v);
			}
		}

		static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth)
		{
			// A null array, List, string or [Serializable] class field is copied as null in this
			// stub, unlike Unity's serializer, which does not keep null for these and gives the
			// copy an empty array, list or string, or a new instance.
			if (v == null) return typeof(Object).IsAssignableFrom(type) || Serializable(type) ? null : s_skip;
			Object o = v as Object;
			if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Type vt = v.GetType();
			if (vt.IsPrimitive || vt.IsEnum || v is string) return v;
			if (vt.IsValueType) return v;
			if (depth > 8) return s_skip;
			if (vt.IsArray && vt.GetArrayRank() == 1)
			{
				var a = (Array)v;
				Type et = vt.GetElementType();
				var na = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e = CopyValue(a.GetValue(i), et, map, depth + 1);
					if (e != s_skip) na.SetValue(e, i);
				}
				return na;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = vt.GetGenericArguments()[0];
				var nl = (IList)Activator.CreateInstance(vt);
				foreach (object e in (IList)v)
				{
					object c = CopyValue(e, et, map, depth + 1);
					nl.Add(c == s_skip ? null : c);
				}
				return nl;
			}
			if (UserSerializable(vt))
			{
				object n = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(vt, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
				CopyFields(v, n, map, depth + 1);
				return n;
			}
			return s_skip;
		}

		static bool Serializable(Type t)
		{
			return t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || UserSerializable(t) || t == typeof(string);
		}

		static bool UserSerializable(Type t)
		{
			return t.IsClass && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			var result = new List<Object>();
			if (type == typeof(GameObject))
			{
				foreach (GameObject g in Engine.s_gameObjects) if (!g.m_destroyed && !g.m_asset && g.activeInHierarchy) result.Add(g);
			}
			else if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				foreach (ScriptableObject s in Engine.s_scriptables) if (!s.m_destroyed && type.IsInstanceOfType(s)) result.Add(s);
			}
			else
			{
				foreach (Component c in Engine.s_components)
					if (!c.m_destroyed && type.IsInstanceOfType(c) && !c.m_gameObject.m_asset && c.m_gameObject.activeInHierarchy) result.Add(c);
			}
			return result.ToArray();
		}
	}

	public class ScriptableObject : Object
	{
		internal bool m_enabledSent;

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.Register();
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		internal void Register()
		{
			m_enabledSent = false;
			Engine.s_scriptables.Add(this);
			if (Engine.s_deferDepth > 0) Engine.s_deferred.Add(this);
			else Engine.Wake(this);
		}
	}

	public class TextAsset : Object
	{
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; }
		/// <summary>
		/// The text can be set in this stub, unlike Unity, where TextAsset.text is read-only.
		/// </summary>
		public string text { get; set; }
	}
}
