using UnityEngine;
using System;

/// <summary>
/// Coordinates for one tile in a hex board given a board state.
/// Used to determine logic operations.
/// </summary>
[Serializable]
public class ControlCoordinates
{
	public int Out;
	public int CCW;
}
