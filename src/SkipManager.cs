using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The sequences that can be skipped right now (ActionProcessor adds and removes itself), and skipping them.
/// </summary>
public static class SkipManager
{
	private static List<ISkippable> s_skippables = new List<ISkippable>();

	public static bool CanSkip
	{
		get
		{
			s_skippables.RemoveAll(s => s is Object && !(Object)s);
			return s_skippables.Count > 0;
		}
	}

	public static void AddSkippable(ISkippable skippable)
	{
		s_skippables.Add(skippable);
	}

	public static void RemoveSkippable(ISkippable skippable)
	{
		s_skippables.Remove(skippable);
	}

	public static void Skip()
	{
		if (!CanSkip) return;
		foreach (ISkippable skippable in s_skippables.ToArray())
		{
			skippable.Skip();
		}
	}
}
