/*
 * A lever of the lever Simon puzzle that registers with it on Start. When the puzzle waits for
 * input, a press starts both the puzzle's check of this pull and the sprite animation. Otherwise
 * the press goes to the puzzle so it can begin.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(SpriteAnimation))]
public class LeverSimonLever : MonoBehaviour
{
	public float AnimationTime
	{
		get
		{
			return m_CSpriteAnim.m_secondsPerFrame * (float)m_CSpriteAnim.m_sequence.sprites.Length;
		}
	}

	private void Awake()
	{
		m_CSpriteAnim = GetComponent<SpriteAnimation>();
	}

	private void Start()
	{
		Puzzle.RegisterLever(this);
	}

	public void OnInputDown()
	{
		if (Puzzle.WaitingForInput)
		{
			StartCoroutine(Puzzle.PullLever(this));
			StartCoroutine(Pull());
		}
		else
		{
			Puzzle.OnInputDown();
		}
	}

	public IEnumerator Pull()
	{
		m_CSpriteAnim.Play();
		yield return new WaitForSeconds(AnimationTime);
		yield break;
	}

	public LeverSimonPuzzle Puzzle;

	private SpriteAnimation m_CSpriteAnim;
}
