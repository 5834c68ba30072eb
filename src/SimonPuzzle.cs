using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimonPuzzle : Puzzle
{
	public float ButtonFadeTime;
	public float ButtonOnTime;
	public float ButtonOffTime;
	public float ErrorDelay;
	public float SequenceDelay;
	public SimonSequence[] GoalSequences;

	public bool RepeatPreviousSequences;
	public bool ErrorRepeatAll;
	public AudioClip ErrorSound;

	public float StartDelay;
	
	private List<SimonButton> m_CButtons;
	
	private int m_nCurrentSequence;
	private int m_nCurrentButton;
	private List<SimonButton> m_CCurrentSequence;
	private bool m_bWaitingForInput;
	private MetaState m_CMetaState;
	
	/// <summary>
	/// Get everything initialized properly
	/// </summary>
	private void Awake()
	{
		m_bWaitingForInput = false;
		m_CButtons = new List<SimonButton>();
		m_nCurrentSequence = 0;
		m_nCurrentButton = 0;
		m_CCurrentSequence = null;
	}
	
	/// <summary>
	/// register with meta state controller
	/// </summary>
	protected override void Start()
	{
		base.Start();
		m_CMetaState = MetaState.FindController(transform);
	}
	
	/// <summary>
	/// Give the puzzle a registered button
	/// </summary>
	/// <param name="a_CButton"></param>
	public void RegisterButton(SimonButton a_CButton)
	{
		m_CButtons.Add(a_CButton);
	}
	
	/// <summary>
	/// Check that the player presses the right button.
	/// If they do, move forward in the sequence; if they get it all right, restart sequence (possibly from beginning).
	/// If they get it wrong, make a sound, and restart the sequence.
	/// </summary>
	/// <param name="a_CButton"></param>
	/// <returns></returns>
	public IEnumerator PressButton(SimonButton a_CButton)
	{
		m_bWaitingForInput = false;
		yield return new WaitForSeconds(ButtonFadeTime * 2 + ButtonOnTime);
		if (a_CButton == m_CCurrentSequence[m_nCurrentButton])
		{
			if (++m_nCurrentButton >= m_CCurrentSequence.Count)
			{
				m_nCurrentButton = 0;
				yield return new WaitForSeconds(SequenceDelay);
				if (++m_nCurrentSequence >= GoalSequences.Length)
				{
					StartCoroutine(OnCompleted());
				}
				else
				{
					if (!RepeatPreviousSequences)
					{
						m_CCurrentSequence.Clear();
					}
					LoadSequence();
					StartCoroutine(PlaySequence());
				}
			}
			else
			{
				m_bWaitingForInput = true;
			}
		}
		else
		{
			if (ErrorSound != null)
			{
				AudioManager.PlaySFX(ErrorSound);
			}
			yield return new WaitForSeconds(ErrorDelay);
			m_nCurrentButton = 0;
			if (ErrorRepeatAll)
			{
				m_nCurrentSequence = 0;
				m_CCurrentSequence.Clear();
				LoadSequence();
			}
			StartCoroutine(PlaySequence());
		}
	}
	
	/// <summary>
	/// add the next sequence to the list
	/// </summary>
	public void LoadSequence()
	{
		for (int i = 0; i < GoalSequences[m_nCurrentSequence].Buttons.Length; ++i)
		{
			m_CCurrentSequence.Add(GoalSequences[m_nCurrentSequence].Buttons[i]);
		}
	}
	
	/// <summary>
	/// Play the current sequence (blink each object in order with appropriate delays).
	/// </summary>
	/// <returns></returns>
	public IEnumerator PlaySequence()
	{
		m_bWaitingForInput = false;
		for (int i = 0; i < m_CCurrentSequence.Count; ++i)
		{
			StartCoroutine(m_CCurrentSequence[i].Blink());
			yield return new WaitForSeconds(ButtonOnTime + ButtonFadeTime * 2 + ButtonOffTime);
		}
		m_bWaitingForInput = true;
	}
	
	/// <summary>
	/// Check for active + waiting
	/// </summary>
	public bool WaitingForInput
	{
		get {
			return CanBeActive && m_bWaitingForInput;
		}
	}
	
	public override bool CanBeActive
	{
		get {
			return base.CanBeActive && (m_CMetaState == null || m_CMetaState.State == (int)MetaState.PostState.Unsolved);
		}
		
	}
	
	protected override void Update ()
	{
		Active = CanBeActive;
		if (Active && m_CCurrentSequence == null)
		{
			m_CCurrentSequence = new List<SimonButton>();
			LoadSequence();
			StartCoroutine(DelayAndPlay());
		}
		
		base.Update();
	}
	
	private IEnumerator DelayAndPlay()
	{
		yield return new WaitForSeconds(StartDelay);
		StartCoroutine(PlaySequence());
	}
	
}
