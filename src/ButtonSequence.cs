using UnityEngine;
using System.Collections;
using System.Collections.Generic;


// Sequence of button pushes. There is a delay after each push before the next one is accepted.
// A button can be gated by a state variable, so it only becomes available once a given index is reached.
// Checks a number of variables of type StateBool to see if the sequence can be activated.
// Completes the puzzle when the whole sequence has been pushed.

public class ButtonSequenceButton : MonoBehaviour
{
	public Animation			PressAnim		= null;
	public AudioClip			PressSound		= null;
	public StateInt				ActiveVar		= null;
	public int					ActiveIndex		= 0;
	public ParticleSystem		Particles		= null;
	
	public void					OnInputDown()
	{
		if ( Active )
		{
			PressButton();
			ButtonSequencePuzzle.PressButton(this);
		}
	}

	public void					PressButton()
	{
		if (PressSound != null)
			AudioManager.PlaySFX(PressSound);
		PressAnim.Play();
		if (Active)
		{
			Particles.Play();
		}
	}

	private bool				Active
	{
		get
		{
			return ButtonSequencePuzzle.Enabled && ( ActiveVar == null || ActiveVar.Value >= ActiveIndex );
		}
	}
}

public class ButtonSequencePuzzle : Puzzle
{
	public ButtonSequenceButton[]	GoalSequence;
	public float				PressDelay;
	public StateBool[]			RequiredVars;
	public StateBool			CompleteVar;
	public AudioClip			SoundEffect;

	private int					m_nProgress;

	protected static ButtonSequencePuzzle s_CInstance = null;

	public static bool			Enabled
	{
		get;
		private set;
	}

	private void				Awake()
	{
		if ( s_CInstance != null )
		{
			Debug.LogWarning("An instance of BellSequencePuzzle already exists");
		}
		else
		{
			s_CInstance = this;
			Enabled = true;
			m_nProgress = 0;
		}
	}

	public override bool		CanBeActive
	{
		get
		{
			if ( !base.CanBeActive )
				return false;

			foreach ( StateBool sbVar in RequiredVars )
			{
				if ( sbVar != null && sbVar.Value == false )
					return false;
			}
			return CompleteVar == null || CompleteVar.Value == false;
		}
	}

	public static void			PressButton( ButtonSequenceButton a_CButton)
	{
		if ( Enabled && s_CInstance.Active )
		{
			Enabled = false;
			if ( a_CButton == s_CInstance.GoalSequence[ s_CInstance.m_nProgress ] )
			{
				s_CInstance.m_nProgress++;
				if ( s_CInstance.SoundEffect )
					AudioManager.PlaySFX( s_CInstance.SoundEffect);
					
			}
			else
			{
				a_CButton.Particles.Stop();
				for ( int i = 0; i < s_CInstance.m_nProgress; ++i )
					s_CInstance.GoalSequence[i].Particles.Stop();
				s_CInstance.m_nProgress = 0;
			}
			s_CInstance.StartCoroutine( s_CInstance.DelayEnable() );
		}
		else if ( Enabled == true )
		{
			a_CButton.Particles.Stop();
		}
	}

	private IEnumerator			DelayEnable()
	{
		yield return new WaitForSeconds(PressDelay);
		if ( m_nProgress >= GoalSequence.Length )
		{
			StartCoroutine(OnCompleted());
		}
		Enabled = true;
	}

	protected override void Update()
	{
		Active = CanBeActive;
		base.Update();
	}

	public override void Skip()
	{
		if ( Enabled == true )
			StartCoroutine( PlaySkip() );
	}

	private IEnumerator			PlaySkip()
	{
		Enabled = false;
		SkippableLockout.Add();
		while ( m_nProgress < GoalSequence.Length )
		{
			GoalSequence[ m_nProgress ].PressButton();
			yield return new WaitForSeconds( PressDelay );
			++m_nProgress;
		}
		SkippableLockout.Subtract();
		StartCoroutine( OnCompleted() );
	}
}
