/*
 * Owns the memory cards, makes itself their ParentPuzzle in Start, and keeps the single
 * RevealedCard the cards use to pair taps. Cards call back for match and hide sounds and to check
 * completion, which needs every card cleared. Active is refreshed every frame while the meta
 * state, if any, is Unsolved. InitialRevealCoroutine shuffles the cards, reveals them 0.08 seconds
 * apart, waits a second, then hides them the same way.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Activity/Memory/Puzzle")]
public class MemoryPuzzle : Puzzle
{
	public AudioClip m_matchClip;
	public AudioClip m_hideClip;
	
	public MemoryCard[] m_cards;
	private MetaState m_metaState;
	
	public MemoryCard RevealedCard
	{
		get; set;
	}
	
	public void CheckComplete ()
	{
		for (int i = 0; i < m_cards.Length; ++i)
		{
			// Any card not yet cleared ends the check.
			if (!m_cards[i].IsClear)
				return;
		}
		
		StartCoroutine(OnCompleted());
	}
	
	public void MatchSFX ()
	{
		AudioManager.PlaySFX(m_matchClip);
	}
	
	public void HideSFX ()
	{
		AudioManager.PlaySFX(m_hideClip);
	}
	
	protected override void Start ()
	{
		base.Start();
		for (int i = 0; i < m_cards.Length; ++i)
		{
			m_cards[i].ParentPuzzle = this;
		}
		
		m_metaState = MetaState.FindController(transform);
	}
	
	protected IEnumerator InitialRevealCoroutine ()
	{
		SkippableLockout.Add();
		// The shuffle happens before the reveal, so cards are shown in a new order.
		Randomx.Shuffle(m_cards);
		
		float currentTime = 0.1f;
		
		yield return new WaitForSeconds(currentTime);
		for (int i = 0; i < m_cards.Length; ++i)
		{
			MemoryCard card = m_cards[i];
			card.Reveal();
			currentTime = 0.08f;
			yield return new WaitForSeconds(currentTime);
		}
		yield return new WaitForSeconds(1.0f);
		for (int i = 0; i < m_cards.Length; ++i)
		{
			MemoryCard card = m_cards[i];
			card.Hide();
			currentTime = 0.08f;
			yield return new WaitForSeconds(currentTime);
		}
		SkippableLockout.Subtract();
	}
	
	public override bool CanBeActive
	{
		get {
			return base.CanBeActive &&
				(!m_metaState || m_metaState.State == (int)MetaState.PostState.Unsolved);
		}
	}
	
	protected override void Update ()
	{
		Active = CanBeActive;
		
		base.Update();
	}
}
