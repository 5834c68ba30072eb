/*
 * Reads whether windowed mode is allowed from the shared build-settings Instance.
 */
using UnityEngine;

public class ScreenSettings : BuildSettings<ScreenSettings>
{
	[SerializeField] protected bool m_allowWindowedMode = true;

	public static bool AllowWindowedMode { get { return Instance.m_allowWindowedMode; } }
}
