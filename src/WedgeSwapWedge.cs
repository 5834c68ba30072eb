using UnityEngine;

/// <summary>
/// Represents a single wedge or tile in a WedgeSwapPuzzle.  Can store and display varying rotation and position data.
/// </summary>
[AddComponentMenu("Activity/Wedge Swap/Wedge")]
public class WedgeSwapWedge : MonoBehaviour
{
	/// <summary>
	/// The index of the wedge in the container group.  Used by its parent WedgeSwapPuzzle to identify it.
	/// </summary>
	public int Index
	{
		get;
		set;
	}
	/// <summary>
	/// The index of the arc within the puzzle.
	/// </summary>
	/// <remarks>
	/// As the arcs for this particular puzzle are evenly spaced, this is effectively a measure of wedge orientation.
	/// </remarks>
	public int Position
	{
		get;
		set;
	}
	
	public void OnInputDown()
	{		
		WedgeSwapPuzzle.SelectedTile(Index);
	}
	
	/// <summary>
	/// Lift/rotate this wedge, producing a selected appearance.
	/// </summary>
	public void Lift()
	{
		foreach(AnimationState state in animation)
		{
			state.normalizedTime = 0;
			state.speed = 1;
		}
		animation.Play();
	}
	
	/// <summary>
	/// Drop/rotate this wedge, producing an unselected appearance.
	/// </summary>
	public void Drop()
	{
		foreach(AnimationState state in animation)
		{
			state.normalizedTime = 1;
			state.speed = -1;
		}
		animation.Play();
	}
}
