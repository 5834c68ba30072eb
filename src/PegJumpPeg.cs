/*
 * One slot in a row of pegs whose state is Off, Alpha or Beta, each with its own sprite. A tap
 * moves an Alpha peg toward higher indexes and a Beta peg toward lower ones, either into an empty
 * neighbour or jumping over a peg of the other colour into the empty slot beyond. Every move swaps
 * states with the target slot and then asks the puzzle to check completion.
 */
using UnityEngine;

[AddComponentMenu("Activity/Peg Jumping/Peg")]
public class PegJumpPeg : MonoBehaviour
{
	public SpriteUV m_offSprite;
	public SpriteUV m_alphaSprite;
	public SpriteUV m_betaSprite;
	public PegState m_startState;
	public PegState m_goalState;
	public AudioClip m_alphaSfx;
	public AudioClip m_betaSfx;
	
	protected PegState m_state;
	protected Sprite m_sprite;
	
	public PegState State
	{
		get {
			return m_state;
		}
		set {
			m_state = value;
			if (m_state == PegState.Off)
				m_sprite.SetSpriteUV(m_offSprite);
			else if (m_state == PegState.Alpha)
				m_sprite.SetSpriteUV(m_alphaSprite);
			else
				m_sprite.SetSpriteUV(m_betaSprite);
		}
	}
	
	public PegJumpPuzzle ParentPuzzle
	{
		get; set;
	}
	
	public int Index
	{
		get; set;
	}
	
	protected void Awake ()
	{
		m_sprite = GetComponent<Sprite>();
	}
	
	protected void OnInputUp ()
	{
		if (State == PegState.Off)
			return;
		
		int towards;
		if (State == PegState.Beta)
			towards = -1;
		else
			towards = 1;
		
		int nextIndex = Index+towards;
		int swapIndex = Index+towards*2;
		
		if (ParentPuzzle.IsOnBoard(nextIndex) && ParentPuzzle.PegAt(nextIndex).State == PegState.Off)
		{
			SwapWith(ParentPuzzle.PegAt(nextIndex));
		}
		else if (ParentPuzzle.IsOnBoard(swapIndex) &&
			ParentPuzzle.PegAt(nextIndex).State != State &&
			ParentPuzzle.PegAt(swapIndex).State == PegState.Off)
		{
			SwapWith(ParentPuzzle.PegAt(swapIndex));
		}
	}
	
	protected void SwapWith (PegJumpPeg other)
	{
		// The sound is picked from this peg's state before the swap changes it.
		if (State == PegState.Beta && m_betaSfx)
			AudioManager.PlaySFX(m_betaSfx);
		if (State == PegState.Alpha && m_alphaSfx)
			AudioManager.PlaySFX(m_alphaSfx);
		
		PegState originalState = State;
		State = other.State;
		other.State = originalState;
		ParentPuzzle.CheckCompleted();
	}
}
