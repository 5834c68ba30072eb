using System.Collections;
using UnityEngine;

/// <summary>
/// The component that starts the title screen.
/// </summary>
[AddComponentMenu("GUI/Title Screen")]
public class TitleScreenLauncher : MonoBehaviour 
{


    /// <summary>
    /// The delay before the menu appears.
    /// </summary>
    [SerializeField]
    private float m_delayBeforeMenuAppears = 0f;


    /// <summary>
    /// Start this instance.
    /// </summary>
    /// <returns>
    /// The start.
    /// </returns>
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(m_delayBeforeMenuAppears);

        //The menu came up
        SystemGUI.StartMainMenu();
        GameGUIManager.Visible = false;
    }
}
