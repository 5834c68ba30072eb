/*
 * Adds a menu button that loads the saved scene, or the start scene when none is saved, unless the
 * current profile is corrupted. With one profile and a saved location it shows Continue plus a New
 * Game button that hands off to the confirmation window.
 */
using UnityEngine;

public class PlayButton : MonoBehaviour
{
	[Localizable]
	public const string kPlayButtonKey = "Play";
	[Localizable]
	public const string kNewGameButtonKey = "New Game";
	[Localizable]
	public const string kContinueButtonKey = "Continue";

	[SerializeField]
	protected SystemGUIMenuSignup m_menu;
	[SerializeField]
	protected string m_startScene;
	[SerializeField]
	protected StateString m_profileLocationVar;

	protected virtual void Button()
	{
		// Play alone shows when multiple profiles are allowed or no location is saved.
		bool simpleButton = ProfileSettings.AllowMultipleProfiles || m_profileLocationVar.Value == string.Empty;
		if (GUILayout.Button(LocalText.Get(simpleButton ? kPlayButtonKey : kContinueButtonKey)))
		{
			if(ProfileManager.CurrentProfile.Corrupted)
			{
				ProfileManager.EnsureProfilesValid();
			}
			else
			{
				StartGame();
			}
		}
		if(!simpleButton)
		{
			if (GUILayout.Button(LocalText.Get(kNewGameButtonKey)))
			{
				// The confirmation window calls this delegate after replacing the profile.
				ConfirmNewGameWindow.StartGame = StartGame;
				SystemGUI.PushState("confirmNewGame");
			}
		}
	}

	protected void Awake()
	{
		m_menu.menu.AddButton(Button, m_menu.drawOrder);
	}

	protected virtual void StartGame()
	{
		SystemGUI.SetStateStack(new string[0]);

		string loc = m_profileLocationVar.Value;
		// An empty saved location falls back to the configured start scene.
		if(loc == string.Empty)
		{
			SceneLoader.LoadSceneThroughBlack(m_startScene);
		}
		else
		{
			SceneLoader.LoadSceneThroughBlack(loc);
		}
	}
}
