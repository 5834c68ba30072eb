using UnityEngine;

/// <summary>
/// Base class for all SystemGUI modules.
/// </summary>
public abstract class SystemGUIModule : MonoBehaviour
{
    /// <summary>
    /// The drawing modes for which this GUI object operates.
    /// </summary>
    public abstract string[] ActiveModes { get; }

    /// <summary>
    /// Whether to show based on the state system.
    /// </summary>
    public bool Showing
    {
        get
        {
            string mode = SystemGUI.GetCurrentMode();
            for (int i = 0; i < ActiveModes.Length; i++)
            {
                if (mode == ActiveModes[i])
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Draw the GUI.
    /// </summary>
    public abstract void DrawGUI();

    /// <summary>
    /// Handles the escape key.
    /// </summary>
    public virtual void HandleEscape()
    {
        //nuthin doin
    }
}
