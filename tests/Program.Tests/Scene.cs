using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
	/// <summary>Starts from nothing: no objects, the game's static state as at launch, an empty app-data folder
	/// (or, when the game is started again, the one the last run saved in).</summary>
	public static void Fresh(bool startAgain = false)
	{
		// When starting again the current folder is kept, so the new run finds what the last one
		// saved; otherwise each call gets its own new folder, so no test sees another's files. The
		// folder is chosen before the reset and set after it.
		string data = startAgain ? Engine.PersistentDataPath : Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
		Engine.Reset();
		Engine.PersistentDataPath = data;
		// Launch values are recorded only on the first call, while the statics still hold what the
		// class constructors gave them; later calls only write them back.
		if (s_launch == null)
		{
			s_launch = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Type t in typeof(Node).Assembly.GetTypes())
			{
				// Open generic types are skipped, since their statics belong to each constructed
				// type.
				if (t.ContainsGenericParameters)
					continue;
				// The static constructor runs before the fields are read, so the recorded value is
				// the launch value and not the field's default.
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				// DeclaredOnly records each field once, under the type that declares it; constants
				// and readonly fields are never recorded.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly)
						s_launch.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
			}
		}
		// Each static goes back to its value at launch; a collection made at launch starts empty again.
		foreach (KeyValuePair<FieldInfo, object> launch in s_launch)
		{
			object value = launch.Value;
			// Arrays, strings and collections without a parameterless constructor get back the
			// very object recorded at launch.
			if (value is IEnumerable && !(value is Array) && !(value is string) && value.GetType().GetConstructor(Type.EmptyTypes) != null)
				value = Activator.CreateInstance(value.GetType());
			launch.Key.SetValue(null, value);
		}
	}

	/// <summary>
	/// One entry per writable static of the game's assembly, paired with its launch value; null
	/// until the first Fresh.
	/// </summary>
	static List<KeyValuePair<FieldInfo, object>> s_launch;

	/// <summary>A new object holding a component, its fields set as the scene file sets them (name, value pairs).</summary>
	public static T Add<T>(string name, params object[] fields) where T : Component
	{
		GameObject go = new GameObject(name);
		return Add<T>(go, fields);
	}

	/// <summary>
	/// Adds the component to an existing object, so several components can share one object.
	/// </summary>
	public static T Add<T>(GameObject go, params object[] fields) where T : Component
	{
		T c = go.AddComponent<T>();
		Set(c, fields);
		return c;
	}

	public static void Set(object target, params object[] fields)
	{
		// Fields come in name, value pairs. With an odd count, reading the last name's value
		// throws IndexOutOfRangeException.
		for (int i = 0; i < fields.Length; i += 2)
			Engine.Set(target, (string)fields[i], fields[i + 1]);
	}

	/// <summary>A new scriptable object (a state variable, option, cursor…) with its name.</summary>
	public static T Var<T>(string name) where T : ScriptableObject
	{
		T v = ScriptableObject.CreateInstance<T>();
		v.name = name;
		return v;
	}

	/// <summary>A tagged text holding the text (as a label, hint or task line).</summary>
	public static TaggedText TaggedText(string text)
	{
		TaggedText t = ScriptableObject.CreateInstance<TaggedText>();
		t.text = text;
		return t;
	}

	/// <summary>The state manager holding the scene's variables and, after them, new "seed" and "location" ones as the profile's.</summary>
	public static StateManager States(params StateVariable[] vars) { return States(new GameObject("State"), vars); }

	public static StateManager States(GameObject host, params StateVariable[] vars)
	{
		// Seed and location are made new on each call and placed after the scene's variables, so
		// those keep their order at the front.
		StateInt seed = Var<StateInt>("seed");
		StateString location = Var<StateString>("location");
		return Add<StateManager>(host, "m_allVars", vars.Concat(new StateVariable[] { seed, location }).ToArray(), "m_profileHOSeedVar", seed, "m_profileLocationVar", location);
	}

	/// <summary>A camera ("Camera") standing at a position, looking down +z.</summary>
	public static Camera CameraAt(Vector3 position, params object[] fields)
	{
		Camera camera = Add<Camera>("Camera", fields);
		camera.transform.position = position;
		return camera;
	}

	/// <summary>An action queue on its own object whose one step shows the target.</summary>
	public static ActionQueue ShowQueue(string name, GameObject target)
	{
		GameObject go = new GameObject(name);
		return Add<ActionQueue>(go, "m_actions", new ActionQueueElement[] { Add<SetActiveAction>(go, "m_target", target, "m_active", true) });
	}

	/// <summary>A puzzle's completion queue: its first step marks it solved (a saved-state step, so it holds the profile lock), then it shows the target.</summary>
	public static ActionQueue SolvedQueue(string name, GameObject target, StateBool solved)
	{
		ActionQueue queue = ShowQueue(name, target);
		// The solved step goes ahead of the show step, so the puzzle is marked solved before
		// anything is shown.
		SetFirst(queue, new StateVariableSetter(solved));
		queue.m_requiresProfileLock = true;
		return queue;
	}

	/// <summary>Puts a step that applies the setter at the head of the queue.</summary>
	public static void SetFirst(ActionQueue queue, StateVariableSetter setter)
	{
		// Prepend builds a new array, which replaces the old one; the new step component sits on
		// the queue's own object.
		queue.m_actions = queue.m_actions.Prepend(Add<SetStateVariableAction>(queue.gameObject, "m_setter", setter)).ToArray();
	}

	/// <summary>A named object at (x, y, 0), under the parent if given, with a square box collider of the size.</summary>
	public static GameObject Box(string name, float x, float y, float size, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		go.transform.position = new Vector3(x, y, 0);
		// The box is one unit deep along z, the direction the test cameras look.
		go.AddComponent<BoxCollider>().size = new Vector3(size, size, 1);
		return go;
	}

	/// <summary>Where the mouse stands (GUI coordinates, origin top-left) over a world point the camera shows.</summary>
	public static Vector2 MousePosition(Camera camera, Vector3 world)
	{
		Vector3 p = camera.WorldToScreenPoint(world);
		// Screen y counts up from the bottom, GUI y down from the top: on a 768-high screen,
		// screen y 700 is GUI y 68.
		return new Vector2(p.x, Screen.height - p.y);
	}

	/// <summary>A click (press, a frame, release, a frame) on a world point or object as the camera shows it.</summary>
	public static void Click(Camera camera, Vector3 world) { Vector2 p = MousePosition(camera, world); Engine.Click(p.x, p.y); }
	public static void Click(Camera camera, GameObject target) { Click(camera, target.transform.position); }
	public static void Click(Camera camera, Component target) { Click(camera, target.transform.position); }

	/// <summary>A profile left on disk by an earlier session and chosen last; its saved story variables if given.</summary>
	public static void SavedProfile(string name, string vars = null)
	{
		// The path is joined by plain concatenation, so ProfilesPath must end in a separator; the
		// folder takes the profile's name.
		Directory.CreateDirectory(ProfileManager.ProfilesPath + name);
		if (vars != null)
			File.WriteAllText(ProfileManager.ProfilesPath + name + "/vars.txt", vars);
		// This file names the profile the start chooses without asking.
		File.WriteAllText(Paths.GameAppDataPath + "lastprofile.txt", name);
	}

	/// <summary>Clicks the drawn control showing the text and lets half a second pass.</summary>
	public static void Press(string text)
	{
		Engine.ClickControl(text);
		Engine.Run(0.5f);
	}

	/// <summary>The current profile's saved variables file.</summary>
	public static string SavedVars() { return File.ReadAllText(ProfileManager.CurrentProfile.Folder + "vars.txt"); }
}
