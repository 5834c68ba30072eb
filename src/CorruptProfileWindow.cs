/*
 * Shows the corrupted-profile notice; Ok clears SystemGUI's corruption flag, without which
 * ProfileErrorCheck would keep forcing this mode, then rebuilds the stack from what survived.
 */
using UnityEngine;

public class CorruptProfileWindow : SystemGUIModule
{
	public override string[] ActiveModes
	{
		get { return new[] { "corruptedProfile" }; }
	}

	[Localizable]
	public const string kCorruptProfileKey = "One or more profiles are corrupted. The corrupted profiles have been lost.";
	[Localizable]
	public const string kOkKey = "Ok";

	[SerializeField]
	protected float m_width;

	public override void DrawGUI()
	{
		SystemGUI.StartFlexibleCenteredBox(m_width);
		GUILayout.Label(LocalText.Get(kCorruptProfileKey));
		if (GUILayout.Button(LocalText.Get(kOkKey)))
		{
			SystemGUI.NotifyProfilesCorrupted = false;
			// A current profile returns to main, other profiles open the list, none opens
			// creation, each above "main".
			if (ProfileManager.CurrentProfile != null)
			{ // Just in case there are still good profiles
				SystemGUI.SetStateStack(new[] { "main" });
			}
			else if (ProfileManager.Profiles.Length > 0)
			{
				SystemGUI.SetStateStack(new[] { "main", "profiles" });
			}
			else
			{
				SystemGUI.SetStateStack(new[] { "main", "profiles/createNew" });
			}
		}
		SystemGUI.EndFlexibleCenteredBox();
	}
}
