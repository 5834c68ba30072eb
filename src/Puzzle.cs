/*
 * Base for puzzles, where being Active means being m_activePuzzle. Setting Active true also
 * registers this puzzle as the hint user and help target; setting it false clears each of these
 * only where it still points here. Help is available when a popup is assigned.
 */
using UnityEngine;

public abstract class Puzzle : PuzzleBase
{
	public PopupMessage m_helpPopup;
	
	public override bool Active
	{
		get {
			return (m_activePuzzle == this);
		}
		set {
			if (value)
			{
				m_activePuzzle = this;
				HintStatus.RegisteredHintUser = this;
				PuzzleHelp.RegisteredPuzzle = this;
			}
			else
			{
				// Checked so that deactivating does not unregister a different puzzle that has
				// since taken over.
				if (m_activePuzzle == this)
					m_activePuzzle = null;
				if (PuzzleHelp.RegisteredPuzzle == this)
					PuzzleHelp.RegisteredPuzzle = null;
				if (HintStatus.RegisteredHintUser == this)
					HintStatus.RegisteredHintUser = null;
			}
		}
	}
	
	public override bool HelpAvailable
	{
		get {
			return (m_helpPopup != null);
		}
	}
	
	public override void OnHelpRequest ()
	{
		PopupMessageDisplay.ShowMessage(m_helpPopup);
	}
}
