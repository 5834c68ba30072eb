/*
 * On release, puts every peg of the linked puzzle back in its start state.
 */
using UnityEngine;

[AddComponentMenu("Activity/Peg Jumping/Reset Button")]
public class PegJumpResetButton : MonoBehaviour
{
	public PegJumpPuzzle m_puzzle;
	
	protected void OnInputUp ()
	{
		m_puzzle.ResetPuzzle();
	}
}
