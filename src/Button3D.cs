using UnityEngine;

// lets you manipulate unityGUI things through out your code
/// <summary>
/// Button3d.
/// </summary>
[AddComponentMenu("GUI/Button 3D")]
public class Button3D : GameGUIItem {
	/// <summary>
	/// handle the input up
	/// </summary>
	void OnInputUp() {
		if (GameGUIManager.Interactive) {		// eh... semi hackish... let's just say for now that buttons can't press while we can't press anything.
			SendMessage("OnButtonPressed");
		}
	}
}
