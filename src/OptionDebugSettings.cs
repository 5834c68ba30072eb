/*
 * Holds serialized active option sets in the BuildSettings Instance, and lets a registered
 * delegate decide whether debug settings apply.
 */
using UnityEngine;

public class OptionDebugSettings : BuildSettings<OptionDebugSettings>
{
	public delegate bool DebugSource();
	public static DebugSource DebugWindow { get; set; }
	public static bool UseDebugSettings
	{
		// False when no delegate is registered, so debug settings stay off by default.
		get { return DebugWindow != null && DebugWindow(); }
	}
	[SerializeField] protected ActiveOptionSet[] m_activeSets = new ActiveOptionSet[0];
	public static ActiveOptionSet[] ActiveSets
	{
		get { return Instance.m_activeSets; }
	}
}
