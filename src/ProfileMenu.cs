/*
 * Lists profiles in the "profiles" mode: choosing one makes it current and pops, the delete button
 * hands it to ProfileDeleteWindow, and new profiles can be made below the limit.
 */
using UnityEngine;

public class ProfileMenu : SystemGUIModule
{
  public override string[] ActiveModes
  {
    get { return new[] { "profiles" }; }
  }

  [Localizable]
  public const string kChooseProfileInstructionsKey = "Choose a Profile";
  [Localizable]
  public const string kNewProfileKey = "New Profile";
  [Localizable]
  public const string kCancelKey = "Cancel";

  [SerializeField]
  protected float m_profilesWidth;
  [SerializeField]
  protected int m_maxProfiles;

  public override void DrawGUI()
  {
    // Port
    SystemGUI.StartFlexibleCenteredBox(m_profilesWidth);
    GUILayout.Label(LocalText.Get(kChooseProfileInstructionsKey));
    UserProfile[] currentProfiles = ProfileManager.Profiles;
    // At most m_maxProfiles rows are drawn: five profiles with a limit of four show the first
    // four.
    for (int i = 0; i < Mathf.Min(currentProfiles.Length, m_maxProfiles); i++)
    {
      GUILayout.BeginHorizontal();
      if (GUILayout.Button(currentProfiles[i].Name))
      {
        ProfileManager.CurrentProfile = currentProfiles[i];
        SystemGUI.PopState();
      }
      // Pushing, not setting, the confirm mode lets its pop return to this list.
      if (GUILayout.Button(string.Empty, (GUIStyle)"DeleteButton"))
      {
        ProfileDeleteWindow.ProfileToDelete = currentProfiles[i];
        SystemGUI.PushState("profiles/confirmDelete");
      }
      GUILayout.EndHorizontal();
    }
    // The New Profile button disappears once the count reaches m_maxProfiles.
    if (ProfileManager.Profiles.Length < m_maxProfiles)
    {
      GUILayout.Space(50.0f);
      if (GUILayout.Button(LocalText.Get(kNewProfileKey)))
        SystemGUI.PushState("profiles/createNew");
    }
    // Cancel appears only with a current profile; otherwise ProfileErrorCheck would force this
    // list back after popping.
    if (ProfileManager.CurrentProfile != null)
    {
      if (GUILayout.Button(LocalText.Get(kCancelKey)))
        SystemGUI.PopState();
    }
    SystemGUI.EndFlexibleCenteredBox();
  }
}
