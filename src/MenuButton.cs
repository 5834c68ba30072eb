/*
 * Opens the in-game menu through SystemGUI when pressed.
 */
using UnityEngine;

[AddComponentMenu("GUI/Menu Button")]
public class MenuButton : MonoBehaviour 
{
	public void OnButtonPressed()
	{
		SystemGUI.StartInGameMenu();
	}
}
