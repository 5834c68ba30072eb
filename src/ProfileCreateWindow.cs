using System.Text.RegularExpressions;
using UnityEngine;

public class ProfileCreateWindow : SystemGUIModule
{
  public override string[] ActiveModes
  {
    get { return new[] { "profiles/createNew" }; }
  }

  [Localizable]
  public const string kEnterNameKey = "What is your Name?";
  [Localizable]
  public const string kNameFailedKey = "Please choose a different name.";
  [Localizable]
  public const string kOkKey = "Ok";
  [Localizable]
  public const string kCancelKey = "Cancel";

  [SerializeField]
  protected float m_newProfileWidth;
  [SerializeField]
  protected int m_maxNameLength;

  protected bool m_active;
  protected bool m_acceptName;
  protected bool m_invalidNotification;
  protected bool m_disallowProfileCreation;
  protected bool m_justCreatedFirstProfile;
  protected string m_typedName = string.Empty;

  public override void DrawGUI()
  {
    OnEnter();
    SystemGUI.StartFlexibleCenteredBox(m_newProfileWidth);
    if (Event.current.type == EventType.KeyUp)
    {
      if (Event.current.keyCode == KeyCode.Return
        || Event.current.keyCode == KeyCode.KeypadEnter)
      {
        Event.current.Use();
        m_acceptName = true;
      }
    }
    GUILayout.Label(LocalText.Get(kEnterNameKey));
    GUI.SetNextControlName("Input");
    m_typedName = LiveSanitize(GUILayout.TextField(m_typedName, GUILayout.Height(50.0f)));
    GUI.FocusControl("Input");
    if (m_invalidNotification)
    {
      GUILayout.Label(LocalText.Get(kNameFailedKey));
    }
    m_acceptName |= GUILayout.Button(LocalText.Get(kOkKey));
    if (m_acceptName && !m_disallowProfileCreation)
    {
      if (Validate(m_typedName))
      {
        UserProfile p = ProfileManager.CreateProfile(m_typedName);
        if (p == null)
        { // Restores invalid name screen, which got canceled by publishProfile()
          NotifyInvalid();
        }
        else
        {
          if (ProfileManager.Profiles.Length == 1)
          { // globalquest mentions that setting the new profile the first one will cause objmsgs
            // to be shown on first profile screen when switching to "main"... I just keep track
            // of when the one and only new profile is created, since the same issue holds for
            // there 1 and only one has already been created before, I don't think leaving either
            // the 1-and-only-profile or once-deleted-to-1 cases should have objmsgs rolling in on
            // profile screen... also, gq doesn't write the profile as last prof on creation.
            m_justCreatedFirstProfile = true;
          }
          ProfileManager.CurrentProfile = p;
          m_invalidNotification = false;
          m_disallowProfileCreation = true;
          m_typedName = string.Empty;
          Exit();
        }
      }
      else
      {
        NotifyInvalid();
      }
    }
    if (ProfileManager.Profiles.Length > 0 && !m_justCreatedFirstProfile && GUILayout.Button(LocalText.Get(kCancelKey)))
    {
      m_disallowProfileCreation = true;
      Exit(); 
    }
    GUILayout.Space(10.0f);
    SystemGUI.EndFlexibleCenteredBox();
    m_acceptName = false;
  }

  public void CommitName(string name)
  {
    m_typedName = name;
    m_acceptName = true;
  }

  protected void Awake()
  {
  }

  protected string LiveSanitize(string s)
  {
    s = s.Substring(0, Mathf.Min(s.Length, m_maxNameLength));
    if (s == " ") // This is such a tiny corner case that I still think this is sufficient
    {
      s = string.Empty;
    }
    return s;
  }

  protected bool Validate(string s)
  {
    string[] validStrings = new string[] { "^\\s*$" };
    for (int i = 0; i < validStrings.Length; ++i)
    {
      if (Regex.IsMatch(s, validStrings[i]))
      {
        return false;
      }
    }
    return true;
  }

  protected void NotifyInvalid()
  {
    m_invalidNotification = true;
    m_acceptName = false;
  }

  protected void OnEnter()
  {
    if (!m_active)
    {
      m_typedName = string.Empty;
      if (GUI.enabled)
      { // Port
        m_disallowProfileCreation = false;
        m_invalidNotification = false;
        m_active = true;
        m_justCreatedFirstProfile = false;
      }
    }
  }

  protected void Exit()
  {
    if (m_active)
    {
      m_active = false;
      SystemGUI.SetStateStack(new[] { "main" });
    }
  }
}
