/*
 * A card in a memory-match game. The first tapped card becomes the puzzle's RevealedCard, and a
 * second tap starts SecondFlip, which after 0.75 seconds either clears both cards when their ids
 * match or turns both face down again. Revealing moves the card to the ignore layer, and hiding
 * returns it to the default layer.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Activity/Memory/Card")]
public class MemoryCard : MonoBehaviour
{
	public string id;
	public AudioClip m_revealSound;
	public SpriteUV m_faceDown;
	public ActionQueue m_onClearActionQueue;
	
	private Sprite m_sprite;
	/// <summary>
	/// Captured from the sprite's starting UV in Start, after which the card is shown face down.
	/// </summary>
	protected SpriteUV m_faceUp;
	protected SpriteAnimation m_spriteAnimation;
	
	public MemoryPuzzle ParentPuzzle
	{
		get; set;
	}
	
	public bool IsClear
	{
		get; set;
	}
	
	public void Reveal ()
	{
		AudioManager.PlaySFX(m_revealSound);
		StartCoroutine(RevealCoroutine());
		gameObject.layer = Layer.GetIgnore(gameObject);
	}
	
	public void Hide ()
	{
		ParentPuzzle.HideSFX();
		StartCoroutine(HideCoroutine());
		gameObject.layer = Layer.GetDefault(gameObject);
	}
	
	public void Clear ()
	{
		IsClear = true;
		if (m_onClearActionQueue != null)
			m_onClearActionQueue.StartActionQueue();
	}
	
	private void Start ()
	{
		m_sprite = GetComponent<Sprite>();
		m_faceUp = m_sprite.GetSpriteUV();
		m_sprite.SetSpriteUV(m_faceDown);
		
		m_spriteAnimation = GetComponent<SpriteAnimation>();
	}
	
	private void OnInputDown ()
	{
		// Cleared cards and taps while the puzzle is inactive are ignored.
		if (IsClear || !ParentPuzzle.Active)
			return;
		
		if (ParentPuzzle.RevealedCard == null)
		{
			ParentPuzzle.RevealedCard = this;
			Reveal();
		}
		else
		{
			StartCoroutine(SecondFlip());
		}
	}
	
	private IEnumerator SecondFlip ()
	{
		// The lockout is held across the 0.75 second wait and the outcome.
		SkippableLockout.Add();
		Reveal();
		yield return new WaitForSeconds(0.75f);
		if (ParentPuzzle.RevealedCard.id == id)
		{
			ParentPuzzle.RevealedCard.Clear();
			Clear();
			ParentPuzzle.MatchSFX();
			ParentPuzzle.CheckComplete();
		}
		else
		{
			Hide();
			ParentPuzzle.RevealedCard.Hide();
		}
		// Cleared in both branches so the next tap begins a new pair.
		ParentPuzzle.RevealedCard = null;
		SkippableLockout.Subtract();
	}
	
	protected IEnumerator RevealCoroutine ()
	{
		// The face-up image is set only after the flip animation finishes.
		if (m_spriteAnimation)
			yield return m_spriteAnimation.Play();
		m_sprite.SetSpriteUV(m_faceUp);
	}
	
	protected IEnumerator HideCoroutine ()
	{
		if (m_spriteAnimation)
			yield return m_spriteAnimation.PlayBackwards();
		m_sprite.SetSpriteUV(m_faceDown);
	}
}
