using UnityEngine;
using System;

/// <summary>
/// Level for an eye shells puzzle. Changes how many switches occur.
/// </summary>
[Serializable]
public class EyeShellsLevel
{
	public int Swaps;
	public float SwapTime;
	public float SwapDelay;
}
