/*
 * Writes the game settings to disk when the application quits.
 */
using UnityEngine;

public class SaveGameSettingsOnExit : MonoBehaviour {

void OnApplicationQuit()
{
	Debug.Log( "Quit detected. Saving Game Settings." );
	GameSettings.SaveSettings();
}
}
