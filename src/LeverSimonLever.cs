using System.Collections;
using UnityEngine;

[RequireComponent(typeof(SpriteAnimation))]
public class LeverSimonLever : MonoBehaviour
{
	public float AnimationTime
	{
		get
		{
			return this.m_CSpriteAnim.m_secondsPerFrame * (float)this.m_CSpriteAnim.m_sequence.sprites.Length;
		}
	}

	private void Awake()
	{
		this.m_CSpriteAnim = base.GetComponent<SpriteAnimation>();
	}

	private void Start()
	{
		this.Puzzle.RegisterLever(this);
	}

	public void OnInputDown()
	{
		if (this.Puzzle.WaitingForInput)
		{
			base.StartCoroutine(this.Puzzle.PullLever(this));
			base.StartCoroutine(this.Pull());
		}
		else
		{
			this.Puzzle.OnInputDown();
		}
	}

	public IEnumerator Pull()
	{
		this.m_CSpriteAnim.Play();
		yield return new WaitForSeconds(this.AnimationTime);
		yield break;
	}

	public LeverSimonPuzzle Puzzle;

	private SpriteAnimation m_CSpriteAnim;
}
