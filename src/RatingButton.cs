/*
 * Adds a rating prompt button to the signed-up menu, drawn only when the external library is
 * enabled and allows the rate button.
 */
using UnityEngine;

public class RatingButton : MonoBehaviour
{
	[SerializeField]
	protected SystemGUIMenuSignup m_menu;

	public void Button()
	{
		if (BFGLibSettings.EnableBFGLib && BFGLib.CanShowMainMenuRateButton)
		{
			if (GUILayout.Button(LocalText.Get("Like Empress 3?")))
			{
				RatingTeaser.ShowTeaser();
			}
		}
	}

	protected void Awake()
	{
		m_menu.menu.AddButton(Button, m_menu.drawOrder);
	}
}
