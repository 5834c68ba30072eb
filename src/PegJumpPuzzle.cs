/*
 * Holds the row of pegs in order, gives each its index and this puzzle as parent in Start, then
 * resets them to their start states. Completion needs every peg in its goal state and is checked
 * after each swap.
 */
using UnityEngine;

[AddComponentMenu("Activity/Peg Jumping/Puzzle")]
public class PegJumpPuzzle : Puzzle
{
	public PegJumpPeg[] m_pegs;
	
	public void CheckCompleted ()
	{
		if (System.Array.TrueForAll(m_pegs, delegate(PegJumpPeg peg) { return peg.State == peg.m_goalState; }))
		{
			StartCoroutine(OnCompleted());
		}
	}
	
	public void ResetPuzzle ()
	{
		foreach (PegJumpPeg peg in m_pegs)
		{
			peg.State = peg.m_startState;
		}
	}
	
	public bool IsOnBoard (int index)
	{
		// Pegs call this before PegAt, which indexes the array without bounds checks.
		return (index >= 0 && index < m_pegs.Length);
	}
	
	public PegJumpPeg PegAt (int index)
	{
		return m_pegs[index];
	}
	
	protected override void Start ()
	{
		base.Start();
		for (int i = 0; i < m_pegs.Length; ++i)
		{
			m_pegs[i].ParentPuzzle = this;
			m_pegs[i].Index = i;
		}
		ResetPuzzle();
	}
}
