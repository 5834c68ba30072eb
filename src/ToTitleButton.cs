using UnityEngine;

/// <summary>
/// A button that exits the game back to the title screen.
/// </summary>
public class ToTitleButton : MonoBehaviour
{
    /// <summary>
    /// The "Exit to Title" key.
    /// </summary>
    [Localizable]
    public const string kExitToTitleKey = "Exit to Title";

    /// <summary>
    /// The menu to add to.
    /// </summary>
    [SerializeField]
    protected SystemGUIMenuSignup m_menu = null;

    /// <summary>
    /// Draw the button!
    /// </summary>
    protected void Button()
    {
        if (GUILayout.Button(LocalText.Get(kExitToTitleKey)))//This piece may be a graphic in the designer's mockups
        {
            // The menu state is popped and the exit handler run before the title scene load
            // begins.
            SystemGUI.PopState();
            SystemGUI.OnExitToTitle();
            SceneLoader.LoadSceneThroughBlack(SystemGUI.GetTitleSceneName());
        }
    }

    /// <summary>
    /// Automatically get attached to the menu.
    /// </summary>
    protected void Awake()
    {
        m_menu.menu.AddButton(Button, m_menu.drawOrder);
    }
}
