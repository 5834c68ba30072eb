using UnityEngine;

/// <summary>
/// A button that opens game support.
/// </summary>
public class SupportButton : MonoBehaviour
{
    /// <summary>
    /// The "Support" key.
    /// </summary>
    [Localizable]
    public const string kSupportKey = "Support";

    /// <summary>
    /// The menu to add to
    /// </summary>
    [SerializeField]
    protected SystemGUIMenuSignup m_menu = null;

    /// <summary>
    /// Draw the button!
    /// </summary>
    protected void Button()
    {
        if ((GUILayout.Button(LocalText.Get(kSupportKey), SystemGUI.LocalButtonStyle)) &&
            InternetChecker.TellMeIfTheresInternetAndShowAnAlertIfNot())
        {
            BFGLib.ShowSupport();
        }
    }

    protected void Awake()
    {
        m_menu.menu.AddButton(Button, m_menu.drawOrder);
    }
}
