using UnityEngine;

/// <summary>
/// Whether the display is big enough for the normal layout (small screens get larger labels).
/// </summary>
public static class DisplayMetrics
{
	public static bool LargeScreen { get { return Screen.height >= Screenx.NormalScreen.height; } }
}
