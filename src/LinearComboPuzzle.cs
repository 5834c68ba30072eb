/*
 * Completes when every dial shows its goal symbol; otherwise every dial spins to a random new
 * position.
 */
using UnityEngine;

[AddComponentMenu("Activity/Linear Combo Lock/Puzzle")]
public class LinearComboPuzzle : Puzzle
{
	public LinearComboDial[] m_dials;
	
	public void CheckCompleted ()
	{
		if (System.Array.TrueForAll(m_dials, delegate(LinearComboDial lcd) { return (lcd.m_symbol == lcd.m_goalSymbol); }))
		{
			StartCoroutine(OnCompleted());
		}
		else
		{
			foreach (LinearComboDial lcd in m_dials)
				lcd.Randomize();
		}
	}
}
