using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The tests' one scene helper: a fresh world (engine, game statics, a temporary app-data folder),
/// and objects built the way a scene file holds them.
/// </summary>
public static class Scene
{
	/// <summary>Starts from nothing: no objects, the game's static state as at launch, an empty app-data folder.</summary>
	public static void Fresh()
	{
		Engine.Reset();
		string data = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
		Engine.PersistentDataPath = data;
		if (s_launch == null)
		{
			s_launch = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Type t in typeof(Node).Assembly.GetTypes())
			{
				if (t.ContainsGenericParameters)
					continue;
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly)
						s_launch.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
			}
		}
		// Each static goes back to its value at launch; a collection made at launch starts empty again.
		foreach (KeyValuePair<FieldInfo, object> launch in s_launch)
		{
			object value = launch.Value;
			if (value is IEnumerable && !(value is Array) && !(value is string) && value.GetType().GetConstructor(Type.EmptyTypes) != null)
				value = Activator.CreateInstance(value.GetType());
			launch.Key.SetValue(null, value);
		}
	}

	static List<KeyValuePair<FieldInfo, object>> s_launch;

	/// <summary>A new object holding a component, its fields set as the scene file sets them (name, value pairs).</summary>
	public static T Add<T>(string name, params object[] fields) where T : Component
	{
		GameObject go = new GameObject(name);
		return Add<T>(go, fields);
	}

	public static T Add<T>(GameObject go, params object[] fields) where T : Component
	{
		T c = go.AddComponent<T>();
		Set(c, fields);
		return c;
	}

	public static void Set(object target, params object[] fields)
	{
		for (int i = 0; i < fields.Length; i += 2)
			Engine.Set(target, (string)fields[i], fields[i + 1]);
	}
}
