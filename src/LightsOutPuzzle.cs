using UnityEngine;

public class LightsOutPuzzle : Puzzle
{
	private void Awake()
	{
		if (LightsOutPuzzle.s_CInstance != null)
		{
			Debug.LogWarning("An instance of LightsOutPuzzle already exists");
		}
		else
		{
			LightsOutPuzzle.s_CInstance = this;
		}
	}

	public static void CheckComplete()
	{
		if (LightsOutPuzzle.s_CInstance.SwitchSound != null)
		{
			AudioManager.PlaySFX(LightsOutPuzzle.s_CInstance.SwitchSound);
		}
		foreach (LightsOutButton lightsOutButton in LightsOutPuzzle.s_CInstance.Buttons)
		{
			if (!lightsOutButton.On)
			{
				return;
			}
		}
		LightsOutPuzzle.s_CInstance.StartCoroutine(LightsOutPuzzle.s_CInstance.OnCompleted());
	}

	public static void SaveState()
	{
		if (LightsOutPuzzle.s_CInstance.StateVar != null)
		{
			LightsOutPuzzle.s_CInstance.StateVar.Value = string.Empty;
			for (int i = 0; i < LightsOutPuzzle.s_CInstance.Buttons.Length; i++)
			{
				LightsOutPuzzle.s_CInstance.StateVar.Value += LightsOutPuzzle.s_CInstance.Buttons[i].On ? "1" : "0";
			}
		}
	}

	public override void Skip()
	{
		if (LightsOutPuzzle.s_CInstance.SwitchSound != null)
		{
			AudioManager.PlaySFX(LightsOutPuzzle.s_CInstance.SwitchSound);
		}
		foreach (LightsOutButton lightsOutButton in LightsOutPuzzle.s_CInstance.Buttons)
		{
			lightsOutButton.On = true;
		}
		LightsOutPuzzle.SaveState();
		base.Skip();
	}

	public override bool CanBeActive
	{
		get
		{
			return base.CanBeActive && base.GetComponent<MetaState>().State == 1;
		}
	}

	protected override void Update()
	{
		if (this.CanBeActive)
		{
			if (!base.Active)
			{
				base.Active = true;
				if (this.StateVar != null && this.StateVar.Value.Length == this.Buttons.Length)
				{
					for (int i = 0; i < this.Buttons.Length; i++)
					{
						this.Buttons[i].On = this.StateVar.Value[i] != '0';
					}
				}
			}
		}
		else
		{
			base.Active = false;
		}
		base.Update();
	}

	public static bool IsActive
	{
		get
		{
			return LightsOutPuzzle.s_CInstance.Active;
		}
	}

	public LightsOutButton[] Buttons;

	public AudioClip SwitchSound;

	public StateString StateVar;

	protected static LightsOutPuzzle s_CInstance;
}
