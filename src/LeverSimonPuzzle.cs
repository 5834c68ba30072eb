using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeverSimonPuzzle : Puzzle
{
	private void Awake()
	{
		this.m_bWaitingForInput = false;
		this.m_CLevers = new List<LeverSimonLever>();
		this.m_nCurrentSequence = 0;
		this.m_nCurrentLever = 0;
		this.m_CCurrentSequence = null;
	}

	protected override void Start()
	{
		base.Start();
		this.m_CMetaState = MetaState.FindController(base.transform);
		foreach (LeverSimonSequence leverSimonSequence in this.GoalSequences)
		{
			leverSimonSequence.GoalSpriteUV = leverSimonSequence.GoalSprite.m_spriteUV;
			leverSimonSequence.GoalSprite.SetSpriteUV(null);
		}
	}

	public bool WaitingForInput
	{
		get
		{
			return this.CanBeActive && this.m_bWaitingForInput;
		}
	}

	public void RegisterLever(LeverSimonLever a_CLever)
	{
		this.m_CLevers.Add(a_CLever);
	}

	public IEnumerator PullLever(LeverSimonLever a_CLever)
	{
		SkippableLockout.Add();
		if (this.PullSound != null)
		{
			AudioManager.PlaySFX(this.PullSound);
		}
		yield return new WaitForSeconds(a_CLever.AnimationTime);
		SkippableLockout.Subtract();
		if (a_CLever == this.m_CCurrentSequence[this.m_nCurrentLever])
		{
			if (++this.m_nCurrentLever >= this.m_CCurrentSequence.Count)
			{
				this.m_nCurrentLever = 0;
				this.m_bWaitingForInput = false;
				if (++this.m_nCurrentSequence >= this.GoalSequences.Length)
				{
					yield return new WaitForSeconds(this.SequenceDelay);
					base.StartCoroutine(this.OnCompleted());
				}
				else
				{
					if (this.SequenceCorrectSound != null)
					{
						AudioManager.PlaySFX(this.SequenceCorrectSound);
					}
					yield return new WaitForSeconds(this.SequenceDelay);
					this.m_CCurrentSequence.Clear();
					this.LoadSequence();
					base.StartCoroutine(this.ShowSequence());
				}
			}
			else if (this.CorrectSounds.Length >= this.m_nCurrentLever && null != this.CorrectSounds[this.m_nCurrentLever - 1])
			{
				AudioManager.PlaySFX(this.CorrectSounds[this.m_nCurrentLever - 1]);
			}
		}
		else
		{
			this.m_bWaitingForInput = false;
			if (this.ErrorSound != null)
			{
				AudioManager.PlaySFX(this.ErrorSound);
			}
			yield return new WaitForSeconds(this.ErrorDelay);
			this.m_nCurrentLever = 0;
			if (this.ErrorRepeatAll)
			{
				this.m_nCurrentSequence = 0;
				this.m_CCurrentSequence.Clear();
				this.LoadSequence();
			}
			base.StartCoroutine(this.ShowSequence());
		}
		yield break;
	}

	public void LoadSequence()
	{
		for (int i = 0; i < this.GoalSequences[this.m_nCurrentSequence].Levers.Length; i++)
		{
			this.m_CCurrentSequence.Add(this.GoalSequences[this.m_nCurrentSequence].Levers[i]);
		}
	}

	public IEnumerator ShowSequence()
	{
		if (this.SequenceShowSound != null)
		{
			AudioManager.PlaySFX(this.SequenceShowSound);
		}
		this.m_bWaitingForInput = false;
		if (this.SequenceFadeTime > 0f)
		{
			this.GoalSequences[this.m_nCurrentSequence].GoalSprite.FadeToSpriteUV(this.GoalSequences[this.m_nCurrentSequence].GoalSpriteUV, this.SequenceFadeTime);
		}
		else
		{
			this.GoalSequences[this.m_nCurrentSequence].GoalSprite.SetSpriteUV(this.GoalSequences[this.m_nCurrentSequence].GoalSpriteUV);
		}
		yield return new WaitForSeconds(this.SequenceShowTime + this.SequenceFadeTime);
		if (this.SequenceFadeTime > 0f)
		{
			this.GoalSequences[this.m_nCurrentSequence].GoalSprite.FadeToSpriteUV(null, this.SequenceFadeTime);
		}
		else
		{
			this.GoalSequences[this.m_nCurrentSequence].GoalSprite.SetSpriteUV(null);
		}
		yield return new WaitForSeconds(this.SequenceFadeTime);
		this.m_bWaitingForInput = true;
		yield break;
	}

	public void OnInputDown()
	{
		if (base.Active && this.m_CCurrentSequence == null)
		{
			this.m_CCurrentSequence = new List<LeverSimonLever>();
			this.LoadSequence();
			base.StartCoroutine(this.ShowSequence());
		}
	}

	public override bool CanBeActive
	{
		get
		{
			return base.CanBeActive && (null == this.m_CMetaState || this.m_CMetaState.State == 1);
		}
	}

	protected override void Update()
	{
		this.Active = this.CanBeActive;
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
