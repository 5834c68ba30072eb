using UnityEngine;

/// <summary>
/// The welcome box when a profile is selected on a menu.
/// </summary>
public class WelcomeBox : SystemGUIModule
{
    /// <summary>
    /// The "Welcome" key.
    /// </summary>
    [Localizable]
    public const string kWelcomeKey = "Welcome,";
    /// <summary>
    /// The "Change Profile" key.
    /// </summary>
    [Localizable]
    public const string kChangeProfileKey = "Not you?";

    /// <summary>
    /// The welcome window style.
    /// </summary>
    [SerializeField]
    protected string m_welcomeWindowStyle = null;
    /// <summary>
    /// The welcome text style.
    /// </summary>
    [SerializeField]
    protected string m_welcomeTextStyle = null;

    /// <summary>
    /// The area for the welcome box.
    /// </summary>
    [SerializeField]
    protected ScriptableRect m_area = null;

    /// <summary>
    /// The modes in which this object will operate.
    /// </summary>
    public override string[] ActiveModes
    {
        get
        {
            // Only display this window if multiple profiles are supported
            return ProfileSettings.AllowMultipleProfiles ?
                new string[] { "main" } :
                new string[] { };
        }
    }

    /// <summary>
    /// Draw the GUI.
    /// </summary>
    public override void DrawGUI()
    {
        GUILayout.BeginArea(m_area, GUI.skin.GetStyle(m_welcomeWindowStyle));
        GUILayout.Label(LocalText.Get(kWelcomeKey), m_welcomeTextStyle); //This piece may be a graphic in the designer's mockups
        if (ProfileManager.CurrentProfile != null)
        {
            GUILayout.Label(ProfileManager.CurrentProfile.Name);
        }
        else
        {
            GUILayout.Label("Player");
        }
        if (GUILayout.Button(LocalText.Get(kChangeProfileKey))) //This piece may be a graphic in the designer's mockups
        {
            SystemGUI.PushState("profiles");
        }
        GUILayout.EndArea();
    }
}
