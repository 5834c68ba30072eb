using UnityEngine;

public class ConfirmNewGameWindow : SystemGUIModule
{
	public delegate void StartGameAction();
	public static StartGameAction StartGame { get; set; }

	public override string[] ActiveModes
	{
		get { return new[] { "confirmNewGame" }; }
	}

	[Localizable]
	public const string kDeleteQueryKey = "Are you sure you want to start a new game?\n" +
		"The current story progress will be lost.";
	[Localizable]
	public const string kDeleteConfirmKey = "Yes";
	[Localizable]
	public const string kDeleteCancelKey = "No";

	[SerializeField]
	protected float m_width;

	public override void DrawGUI()
	{
		SystemGUI.StartFlexibleCenteredBox(m_width);
		GUILayout.Label(LocalText.Get(kDeleteQueryKey));
		
		if (GUILayout.Button(LocalText.Get(kDeleteConfirmKey)))
		{
			// Since profiles can no longer be deleted, replace the current one with a new same-named profile
			if (ProfileManager.CurrentProfile != null)
			{
				string currName = ProfileManager.CurrentProfile.Name;
				ProfileManager.CurrentProfile.Delete();
				ProfileManager.CurrentProfile = ProfileManager.CreateProfile(currName);
			}
			else
			{ 
				// This seemed like an edge case that would never happen based on the flow defined by ProfileErrorCheck().
				// Still preserving a case that was covered in the original deletion code for safety.
				ProfileManager.CurrentProfile = ProfileManager.CreateProfile(string.Empty);
			}
			if (ProfileManager.CurrentProfile.Corrupted)
			{
				ProfileManager.EnsureProfilesValid();
				// No pop because CurrentMode will try to push "profiles" while handling
				// the "corruptedProfile" set stack.
			}
			else
			{ // Bypass pop because a corrupted profile would push "main" to attempt to start game
				StartGame();
			}
		}
		if (GUILayout.Button(LocalText.Get(kDeleteCancelKey)))
		{
			SystemGUI.PopState();
		}
		SystemGUI.EndFlexibleCenteredBox();
	}

	public override void HandleEscape()
	{
		SystemGUI.PopState();
	}
}
