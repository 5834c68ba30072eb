// Stand-in for Unity 4's Application, Resources and Debug.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static string s_loadedLevelName = "";
		internal static LogCallback s_logCallback;

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string loadedLevelName { get { return s_loadedLevelName; } }
		/// <summary>
		/// Fixed at NotReachable in this stub, whereas Unity reports the device's actual
		/// connection.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }
		public static string persistentDataPath { get { return Engine.PersistentDataPath; } }
		public static string streamingAssetsPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("PROGRAM_STREAMING_ASSETS");
				return string.IsNullOrEmpty(p) ? System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets") : p;
			}
		}

		// Unity 4: one handler; a new registration replaces the old one.
		public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }

		// Done at the end of the current frame.
		public static void LoadLevel(string name) { Engine.s_pendingLevel = name; }

		public static void Quit()
		{
			Engine.SendAll("OnApplicationQuit");
			Engine.QuitRequested = true;
		}
	}

	public static class Resources
	{
		public static Object Load(string path) { Object o; return Engine.s_resources.TryGetValue(path, out o) && o ? o : null; }

		public static Object Load(string path, Type type) { return As(Load(path), type); }

		public static Object[] LoadAll(string path, Type type)
		{
			string prefix = string.IsNullOrEmpty(path) ? "" : path.TrimEnd('/') + "/";
			var list = new List<Object>();
			foreach (var pair in Engine.s_resources)
			{
				if (!pair.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) continue;
				Object o = As(pair.Value, type);
				if (o != null) list.Add(o);
			}
			return list.ToArray();
		}

		/// <summary>
		/// Does nothing here; Unity unloads the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }

		static Object As(Object o, Type type)
		{
			if (!o || type.IsInstanceOfType(o)) return o ? o : null;
			GameObject g = o as GameObject;
			if (g != null && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
			return null;
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		/// <summary>
		/// The context object is ignored here; Unity links the console entry to it.
		/// </summary>
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Engine.s_log.Add(text);
			Console.WriteLine("[" + (type == LogType.Log ? "Log" : type == LogType.Warning ? "Warning" : "Error") + "] " + text);
			Application.LogCallback cb = Application.s_logCallback;
			// The callback gets an empty stack trace here, whereas Unity passes the trace of the
			// logged message.
			if (cb != null) cb(text, "", type);
		}
	}
}
