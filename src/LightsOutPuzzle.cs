/*
 * Lights-out puzzle reached through one static instance, so buttons need no reference. A second
 * instance only logs a warning and is not used by the static members. State is one '1' or '0' per
 * button. Completion needs every button on.
 */
using UnityEngine;

public class LightsOutPuzzle : Puzzle
{
	private void Awake()
	{
		if (s_CInstance != null)
		{
			Debug.LogWarning("An instance of LightsOutPuzzle already exists");
		}
		else
		{
			s_CInstance = this;
		}
	}

	public static void CheckComplete()
	{
		// The switch sound plays on every check, before the all-on test.
		if (s_CInstance.SwitchSound != null)
		{
			AudioManager.PlaySFX(s_CInstance.SwitchSound);
		}
		foreach (LightsOutButton lightsOutButton in s_CInstance.Buttons)
		{
			if (!lightsOutButton.On)
			{
				return;
			}
		}
		s_CInstance.StartCoroutine(s_CInstance.OnCompleted());
	}

	public static void SaveState()
	{
		if (s_CInstance.StateVar != null)
		{
			s_CInstance.StateVar.Value = string.Empty;
			for (int i = 0; i < s_CInstance.Buttons.Length; i++)
			{
				s_CInstance.StateVar.Value += s_CInstance.Buttons[i].On ? "1" : "0";
			}
		}
	}

	public override void Skip()
	{
		if (s_CInstance.SwitchSound != null)
		{
			AudioManager.PlaySFX(s_CInstance.SwitchSound);
		}
		foreach (LightsOutButton lightsOutButton in s_CInstance.Buttons)
		{
			lightsOutButton.On = true;
		}
		SaveState();
		base.Skip();
	}

	public override bool CanBeActive
	{
		get
		{
			return base.CanBeActive && GetComponent<MetaState>().State == (int)MetaState.PostState.Unsolved;
		}
	}

	protected override void Update()
	{
		if (CanBeActive)
		{
			if (!Active)
			{
				Active = true;
				// State is restored only on the switch to active and only when the lengths match.
				// For three buttons, '101' turns buttons 0 and 2 on, and any character but '0'
				// counts as on.
				if (StateVar != null && StateVar.Value.Length == Buttons.Length)
				{
					for (int i = 0; i < Buttons.Length; i++)
					{
						Buttons[i].On = StateVar.Value[i] != '0';
					}
				}
			}
		}
		else
		{
			Active = false;
		}
		base.Update();
	}

	public static bool IsActive
	{
		get
		{
			return s_CInstance.Active;
		}
	}

	public LightsOutButton[] Buttons;

	public AudioClip SwitchSound;

	public StateString StateVar;

	protected static LightsOutPuzzle s_CInstance;
}
