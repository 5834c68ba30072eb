using UnityEngine;

/// <summary>
/// A button that shows the terms of use.
/// </summary>
public class TermsOfUseButton : MonoBehaviour
{
    /// <summary>
    /// The "Terms of Use" key.
    /// </summary>
    [Localizable]
    public const string kButtonKey = "Terms of Use";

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
        if ((GUILayout.Button(LocalText.Get(kButtonKey))) &&
            InternetChecker.TellMeIfTheresInternetAndShowAnAlertIfNot())
        {
            BFGLib.ShowTermsOfUse();
        }
    }

    protected void Awake()
    {
        m_menu.menu.AddButton(Button, m_menu.drawOrder);
    }
}
