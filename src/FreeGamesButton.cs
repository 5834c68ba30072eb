/*
 * Adds a "More Games" button with an image to a signed-up menu, registering Button at its
 * configured draw order in Awake.
 */
using UnityEngine;

public class FreeGamesButton : MonoBehaviour
{
	[Localizable]
	public const string kMoreGamesKey = "More Games";

	[SerializeField]
	protected SystemGUIMenuSignup m_menu;
	[SerializeField]
	protected Texture2D m_image;

	protected void Button()
	{
		if (GUILayout.Button(new GUIContent(LocalText.Get(kMoreGamesKey), m_image), SystemGUI.LocalButtonStyle))
		{
			BFGLib.ShowMoreGames();
		}
	}

	protected void Awake()
	{
		m_menu.menu.AddButton(Button, m_menu.drawOrder);
	}
}
