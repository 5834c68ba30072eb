/*
 * Runs a Simon-style puzzle where each goal sequence is shown by fading its goal sprite in and
 * out, and the player then pulls levers in that order. The first forwarded press builds the
 * working list and shows sequence 0. PullLever resolves each pull after its animation: it
 * advances, moves on to the next sequence, completes, or, on a mistake, replays. Input opens only
 * at the end of ShowSequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeverSimonPuzzle : Puzzle
{
	private void Awake()
	{
		m_bWaitingForInput = false;
		m_CLevers = new List<LeverSimonLever>();
		m_nCurrentSequence = 0;
		m_nCurrentLever = 0;
		m_CCurrentSequence = null;
	}

	protected override void Start()
	{
		base.Start();
		m_CMetaState = MetaState.FindController(transform);
		foreach (LeverSimonSequence leverSimonSequence in GoalSequences)
		{
			// Each goal sprite's UV is stored and then cleared, hiding the sequences until
			// ShowSequence restores them.
			leverSimonSequence.GoalSpriteUV = leverSimonSequence.GoalSprite.m_spriteUV;
			leverSimonSequence.GoalSprite.SetSpriteUV(null);
		}
	}

	public bool WaitingForInput
	{
		get
		{
			return CanBeActive && m_bWaitingForInput;
		}
	}

	public void RegisterLever(LeverSimonLever a_CLever)
	{
		m_CLevers.Add(a_CLever);
	}

	public IEnumerator PullLever(LeverSimonLever a_CLever)
	{
		SkippableLockout.Add();
		if (PullSound != null)
		{
			AudioManager.PlaySFX(PullSound);
		}
		yield return new WaitForSeconds(a_CLever.AnimationTime);
		SkippableLockout.Subtract();
		if (a_CLever == m_CCurrentSequence[m_nCurrentLever])
		{
			// A finished sequence closes input. After SequenceDelay the last sequence completes
			// the puzzle, and any other is followed by the next goal being loaded and shown.
			if (++m_nCurrentLever >= m_CCurrentSequence.Count)
			{
				m_nCurrentLever = 0;
				m_bWaitingForInput = false;
				if (++m_nCurrentSequence >= GoalSequences.Length)
				{
					yield return new WaitForSeconds(SequenceDelay);
					StartCoroutine(OnCompleted());
				}
				else
				{
					if (SequenceCorrectSound != null)
					{
						AudioManager.PlaySFX(SequenceCorrectSound);
					}
					yield return new WaitForSeconds(SequenceDelay);
					m_CCurrentSequence.Clear();
					LoadSequence();
					StartCoroutine(ShowSequence());
				}
			}
			else if (CorrectSounds.Length >= m_nCurrentLever && null != CorrectSounds[m_nCurrentLever - 1])
			{
				// m_nCurrentLever is already incremented, so after the first correct pull this
				// plays index 0.
				AudioManager.PlaySFX(CorrectSounds[m_nCurrentLever - 1]);
			}
		}
		else
		{
			// A wrong pull resets to the first lever and replays after ErrorDelay. With
			// ErrorRepeatAll it also returns to the first sequence.
			m_bWaitingForInput = false;
			if (ErrorSound != null)
			{
				AudioManager.PlaySFX(ErrorSound);
			}
			yield return new WaitForSeconds(ErrorDelay);
			m_nCurrentLever = 0;
			if (ErrorRepeatAll)
			{
				m_nCurrentSequence = 0;
				m_CCurrentSequence.Clear();
				LoadSequence();
			}
			StartCoroutine(ShowSequence());
		}
		yield break;
	}

	public void LoadSequence()
	{
		// Appends rather than replaces, so callers clear the list first. The list must already
		// exist, which OnInputDown ensures.
		for (int i = 0; i < GoalSequences[m_nCurrentSequence].Levers.Length; i++)
		{
			m_CCurrentSequence.Add(GoalSequences[m_nCurrentSequence].Levers[i]);
		}
	}

	public IEnumerator ShowSequence()
	{
		if (SequenceShowSound != null)
		{
			AudioManager.PlaySFX(SequenceShowSound);
		}
		m_bWaitingForInput = false;
		if (SequenceFadeTime > 0f)
		{
			GoalSequences[m_nCurrentSequence].GoalSprite.FadeToSpriteUV(GoalSequences[m_nCurrentSequence].GoalSpriteUV, SequenceFadeTime);
		}
		else
		{
			GoalSequences[m_nCurrentSequence].GoalSprite.SetSpriteUV(GoalSequences[m_nCurrentSequence].GoalSpriteUV);
		}
		// Waiting show time plus fade time keeps the sprite fully shown for SequenceShowTime. With
		// a 2 s show and 0.5 s fade, input opens 3 s after the call.
		yield return new WaitForSeconds(SequenceShowTime + SequenceFadeTime);
		if (SequenceFadeTime > 0f)
		{
			GoalSequences[m_nCurrentSequence].GoalSprite.FadeToSpriteUV(null, SequenceFadeTime);
		}
		else
		{
			GoalSequences[m_nCurrentSequence].GoalSprite.SetSpriteUV(null);
		}
		yield return new WaitForSeconds(SequenceFadeTime);
		m_bWaitingForInput = true;
		yield break;
	}

	public void OnInputDown()
	{
		// Only the first press starts the game. After that the list is non-null and presses here
		// do nothing.
		if (Active && m_CCurrentSequence == null)
		{
			m_CCurrentSequence = new List<LeverSimonLever>();
			LoadSequence();
			StartCoroutine(ShowSequence());
		}
	}

	public override bool CanBeActive
	{
		get
		{
			// Also requires the MetaState controller, if there is one, to be Unsolved.
			return base.CanBeActive && (null == m_CMetaState || m_CMetaState.State == (int)MetaState.PostState.Unsolved);
		}
	}

	protected override void Update()
	{
		Active = CanBeActive;
		base.Update();
	}

	public float ErrorDelay;

	public float SequenceDelay;

	public LeverSimonSequence[] GoalSequences;

	public float SequenceShowTime;

	public float SequenceFadeTime;

	public bool ErrorRepeatAll;

	public AudioClip PullSound;

	public AudioClip ErrorSound;

	public AudioClip[] CorrectSounds;

	public AudioClip SequenceCorrectSound;

	public AudioClip SequenceShowSound;

	private List<LeverSimonLever> m_CLevers;

	private int m_nCurrentSequence;

	private int m_nCurrentLever;

	private List<LeverSimonLever> m_CCurrentSequence;

	private bool m_bWaitingForInput;

	private MetaState m_CMetaState;
}
