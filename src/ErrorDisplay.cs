using UnityEngine;

/// <summary>
/// Log callback (installed by Node in debug builds): shows errors with their stack trace on the console.
/// </summary>
public static class ErrorDisplay
{
	public static void LogHandler(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Log || type == LogType.Warning) return;
		System.Console.Error.WriteLine(type + ": " + condition + "\n" + stackTrace);
	}
}
