using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Log callback (installed by Node in debug builds): keeps the last errors and writes them to the console.
/// </summary>
public static class ErrorDisplay
{
	public const int kMaxErrors = 10;

	private static List<string> s_errors = new List<string>();

	public static IList<string> Errors { get { return s_errors; } }

	public static void LogHandler(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Log || type == LogType.Warning) return;
		s_errors.Add(type + ": " + condition);
		if (s_errors.Count > kMaxErrors) s_errors.RemoveAt(0);
		System.Console.Error.WriteLine(type + ": " + condition + "\n" + stackTrace);
	}
}
