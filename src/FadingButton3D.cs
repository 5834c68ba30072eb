/*
 * Turns an input release into an OnButtonPressed message, but only while the GUI is interactive.
 */
using UnityEngine;

[AddComponentMenu("GUI/Fading Button 3D")]
public class FadingButton3D : FadingGUIItem
{
    private void OnInputUp()
    {
        if(GameGUIManager.Interactive)
        {
            SendMessage("OnButtonPressed");
        }
    }
}
