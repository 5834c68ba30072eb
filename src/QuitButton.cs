/*
 * Registers an Exit button with the signed-up menu in Awake; clicking it calls Application.Quit to
 * close the application.
 */
using UnityEngine;

public class QuitButton : MonoBehaviour
{
	[Localizable]
	public const string kExitKey = "Exit";

	[SerializeField]
	protected SystemGUIMenuSignup m_menu;

	protected void Button()
	{
		if (GUILayout.Button(LocalText.Get(kExitKey)))
		{
			Application.Quit();
		}
	}

	protected void Awake()
	{
		m_menu.menu.AddButton(Button, m_menu.drawOrder);
	}
}
