// Stand-in for Unity 4's Time, Screen, Resolution and Cursor.
namespace UnityEngine
{
	/// <summary>
	/// Time moves only through Advance, and smoothDeltaTime eases a fifth of the way toward each
	/// new delta; the screen reads 1024 by 768 at 60 Hz, and SetCursor ignores cursorMode.
	/// </summary>
	public static class Time
	{
		internal static double s_time, s_realtime;
		internal static float s_deltaTime, s_unscaledDeltaTime, s_smoothDeltaTime;
		internal static int s_frameCount;

		public static float time { get { return (float)s_time; } }
		public static float deltaTime { get { return s_deltaTime; } }
		public static float smoothDeltaTime { get { return s_smoothDeltaTime; } }
		public static float realtimeSinceStartup { get { return (float)s_realtime; } }
		public static int frameCount { get { return s_frameCount; } }
		public static float timeScale { get; set; } = 1f;

		internal static void Reset()
		{
			s_time = s_realtime = 0;
			s_deltaTime = s_unscaledDeltaTime = s_smoothDeltaTime = 0f;
			s_frameCount = 0;
			timeScale = 1f;
		}

		internal static void Advance(float frameTime)
		{
			s_frameCount++;
			s_unscaledDeltaTime = frameTime;
			s_deltaTime = frameTime * timeScale;
			s_smoothDeltaTime = s_frameCount == 1 ? s_deltaTime : s_smoothDeltaTime + (s_deltaTime - s_smoothDeltaTime) * 0.2f;
			s_time += s_deltaTime;
			s_realtime += frameTime;
		}
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public static class Screen
	{
		internal static int s_width = 1024, s_height = 768;
		public static int width { get { return s_width; } }
		public static int height { get { return s_height; } }
		public static bool fullScreen { get; set; } = true;
		public static bool showCursor { get; set; } = true;
		public static Resolution currentResolution { get { return new Resolution { width = s_width, height = s_height, refreshRate = 60 }; } }
	}

	public enum CursorMode { Auto = 0, ForceSoftware = 1 }

	public static class Cursor
	{
		internal static Texture2D s_texture;
		internal static Vector2 s_hotspot;
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { s_texture = texture; s_hotspot = hotspot; }
	}
}
