/*
 * Fills a hint meter over time and spends it when the player asks for a hint. Update adds
 * deltaTime / (m_secondsToFill * HintTimeMultiplier) each frame to a static power clamped to 0..1,
 * and Fullness reads or writes the active puzzle's fill factor instead whenever a puzzle is
 * active. PressedHintButton hands the request to a registered hint user when one exists; otherwise
 * it falls back to GiveChallengeGraphHint. That method looks up the challenge node for the current
 * location, empties the meter only for a new node, raises the event and shows HintDisplay. The
 * multiplier properties depend on an instance having run Awake.
 */
using System;
using UnityEngine;

/// <summary>
/// Handles the progress toward earning a hint.
/// </summary>
[AddComponentMenu("")]
public class HintStatus : MonoBehaviour, IProfileDependent
{
	/// <summary>
	/// Event issued when a normal challenge graph hint is given.
	/// </summary>
	public delegate void ChallengeGraphHintEventHandler(ChallengeNode hintNode);
	public static event ChallengeGraphHintEventHandler OnChallengeGraphHint;

	/// <summary>
	/// Event issued when a non-target-specific hind is given.
	/// </summary>
	public delegate void HintEventHandler();
	public static event HintEventHandler OnHint;
	
	/// <summary>
	/// Checked in order, and the first entry whose option is true supplies both multipliers, so
	/// earlier entries take priority.
	/// </summary>
	[SerializeField] protected HintTimeMultiplier[] m_multipliers;

	/// <summary>
	/// Only the first Awake sets this, and the multiplier properties dereference it, so they throw
	/// if no HintStatus has awoken.
	/// </summary>
	static HintStatus s_instance;
	/// <summary>
	/// The node given last: asking again for the same node re-shows it without emptying the meter.
	/// ResetStatus clears it.
	/// </summary>
	static ChallengeNode s_lastChallengeNode;
	static float s_hintPower;

	/// <summary>
	/// At multiplier 1 the meter goes from empty to full in 30 seconds; at multiplier 2 it takes
	/// 60.
	/// </summary>
	public float m_secondsToFill = 30;
	
	public static IHintUser RegisteredHintUser { get; set; }

	public static float Fullness
	{
		get
		{
			if(PuzzleBase.ActivePuzzle)
				return PuzzleBase.ActivePuzzle.HintFillFactor;
			else
				return s_hintPower;
		}
		set
		{
			// Only the static meter is clamped here; a value for the active puzzle is passed
			// through as given.
			if(PuzzleBase.ActivePuzzle)
				PuzzleBase.ActivePuzzle.HintFillFactor = value;
			else
				s_hintPower = Mathf.Clamp01(value);
		}
	}
	
	public static HintMode DetectCurrentMode()
	{
		// The cast uses Unity's overloaded bool test, so a destroyed hint user counts as absent,
		// not just a null reference.
		if((MonoBehaviour)RegisteredHintUser)
			return RegisteredHintUser.GetHintMode();
		else
			return HintMode.HINT;
	}
	
	/// <summary>
	/// Reset the status of the hint system (but don't actually alter the hint power)
	/// </summary>
	public static void ResetStatus()
	{
		s_lastChallengeNode = null;
	}
	
	/// <summary>
	/// Assuming we have a hint, take it.
	/// </summary>
	/// <returns>True if we had a hint and gave it.</returns>
	public static bool PressedHintButton()
	{
		if((MonoBehaviour)RegisteredHintUser)
		{
			// With a hint user, a meter below full returns false. When full, CONSUME raises OnHint
			// and empties the meter, FALLTHROUGH gives a graph hint, and any other mode does
			// nothing but still returns true.
			if(Fullness == 1.0f)
			{
				HintUsageMode mode = RegisteredHintUser.OnHintRequest();
				if(mode == HintUsageMode.CONSUME)
				{
					if(OnHint != null)
						OnHint();
					Empty();
				}
				else if(mode == HintUsageMode.FALLTHROUGH)
				{
					GiveChallengeGraphHint();
				}
			}
			else
			{
				return false;
			}
		}
		else
		{
			// Without a hint user this path always returns true: a full meter gives a graph hint,
			// and a partial one re-shows the last hint if there is one.
			if(Fullness == 1.0f)
			{
				GiveChallengeGraphHint();
			}
			else if(s_lastChallengeNode != null)
			{
				HintDisplay.Show();
			}
		}
		return true;
	}
	
	public static void GiveChallengeGraphHint()
	{
		GiveChallengeGraphHint(false);
	}
	
	public static void GiveChallengeGraphHint(bool free)
	{
		//find location
		Debug.Log("Issuing DAG hint");
		ChallengeNode curr = ChallengeGraph.GetChallenge(StateManager.CurrentLocationVar().Value);
		if(curr == null)
		{
             Debug.LogError("Asked for challenge node but got null.");
            return;
		}
        // Only a new node costs the meter, and free waives even that; the event and display fire
        // in both cases.
        if(curr != s_lastChallengeNode)
		{
            Debug.Log("Received fresh DAG hint: " + curr.Name);
			s_lastChallengeNode = curr;
			if(!free)
				Empty();
		}
        else
        {
            Debug.Log("DAG hint was the same as the last one you got: " + s_lastChallengeNode.Name);
        }
		if(OnChallengeGraphHint != null)
			OnChallengeGraphHint(curr);
		HintDisplay.Show();
	}

	public static float SkipTimeMultiplier
	{
		get
		{
			for(int i = 0; i < s_instance.m_multipliers.Length; i++)
			{
				if(s_instance.m_multipliers[i].m_option.Value)
					return s_instance.m_multipliers[i].m_skipTimeMultiplier;
			}
			return 1.0f;
		}
	}

	public static float HintTimeMultiplier
	{
		get
		{
			for(int i = 0; i < s_instance.m_multipliers.Length; i++)
			{
				if(s_instance.m_multipliers[i].m_option.Value)
					return s_instance.m_multipliers[i].m_hintTimeMultiplier;
			}
			return 1.0f;
		}
	}
	
	static void Empty()
	{
		// Writes only the static meter, not the active puzzle's fill factor.
		s_hintPower = 0.0f;
	}

	void Awake()
	{
		if(s_instance != null)
		{
			Debug.LogWarning("Multiple instances of HintStatus");
		}
		else
		{
			s_instance = this;
		}
		
		SystemGUI.OnExitToTitleCleanup += ResetStatus;
		
		ProfileManager.RegisterDependent(this);
	}
	
	public void ProfileReset()
	{
		ResetStatus();
	}

	void Update()
	{
		//accumulate power
		s_hintPower += Time.deltaTime / (m_secondsToFill * HintTimeMultiplier);
		// Clamping keeps the meter exactly 1.0 once full, which the equality tests in
		// PressedHintButton rely on.
		s_hintPower = Mathf.Clamp01(s_hintPower);
	}
}

[Serializable]
public class HintTimeMultiplier
{
	public OptionBool m_option;
	public float m_hintTimeMultiplier;
	public float m_skipTimeMultiplier;
}
