using UnityEngine;

/// <summary>
/// The window that appears when a profile exists that's at a higher level
/// than can be played in this version of the game.
/// </summary>
public class UnavailableContentWindow : SystemGUIModule
{
    /// <summary>
    /// The unavailable content key.
    /// </summary>
    [Localizable]
    public const string kUnavailableContentKey = "This profile has progressed beyond the content available in this version of the game.";
    /// <summary>
    /// The "OK" key.
    /// </summary>
    [Localizable]
    public const string kOkKey = "Ok";

    /// <summary>
    /// The width of the board.
    /// </summary>
    [SerializeField]
    protected float m_width = 0f;

    /// <summary>
    /// The modes in which this object will operate.
    /// </summary>
    public override string[] ActiveModes { get { return new string[] { "unavailableContent" }; } }

    /// <summary>
    /// Draw the GUI.
    /// </summary>
    public override void DrawGUI()
    {
        SystemGUI.StartFlexibleCenteredBox(m_width);
        GUILayout.Label(LocalText.Get(kUnavailableContentKey)); //This piece may be a graphic in the designer's mockups
        if (GUILayout.Button(LocalText.Get(kOkKey)))
        {
            SystemGUI.NotifyProfilesCorrupted = false;
            SystemGUI.SetStateStack("main");
        }
        SystemGUI.EndFlexibleCenteredBox();
    }
    
}
