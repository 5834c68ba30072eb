using UnityEngine;

/// <summary>
/// A button that performs the "send a friend a tell flow".
/// </summary>
public class TellFriendButton : MonoBehaviour
{
    /// <summary>
    /// The "Send a Tell" key.
    /// </summary>
    [Localizable]
    public const string kSendFriendTellKey = "Tell a Friend";
    /// <summary>
    /// The "Ok" key.
    /// </summary>
    [Localizable]
    public const string kOkKey = "Ok";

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
        if (GUILayout.Button(LocalText.Get(kSendFriendTellKey)))
        {
            BFGLib.LogTellAFriendTapped();
            BFGLib.SendFriendTell();
        }
    }

    protected void Awake()
    {
        m_menu.menu.AddButton(Button, m_menu.drawOrder);
    }
}
