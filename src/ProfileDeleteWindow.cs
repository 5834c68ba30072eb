/*
 * Confirms deleting the profile chosen in ProfileMenu, which sets ProfileToDelete and pushes
 * "profiles/confirmDelete"; either answer pops back to the list.
 */
using UnityEngine;

public class ProfileDeleteWindow : SystemGUIModule
{
  public static UserProfile ProfileToDelete { get; set; }

  public override string[] ActiveModes
  {
    get { return new[] { "profiles/confirmDelete" }; }
  }

  [Localizable]
  public const string kDeleteQueryKey = "Are you sure you want to delete this profile?";
  [Localizable]
  public const string kDeleteConfirmKey = "Yes, delete";
  [Localizable]
  public const string kDeleteCancelKey = "No, don't delete";

  [SerializeField]
  protected float m_width;

  public override void DrawGUI()
  {
    // With no target set, the window pops itself instead of drawing.
    if (ProfileToDelete == null)
    {
      SystemGUI.PopState();
      return;
    }
    SystemGUI.StartFlexibleCenteredBox(m_width);
    GUILayout.Label(LocalText.Get(kDeleteQueryKey));
    // The saved colour is restored right after, so only the name label draws red.
    Color c = GUI.color;
    GUI.color = Color.red;
    GUILayout.Label(ProfileToDelete.Name);
    GUI.color = c;
    if (GUILayout.Button(LocalText.Get(kDeleteConfirmKey)))
    {
      // The target stays set after deletion; the pop right after leaves this mode.
      ProfileToDelete.Delete();
      SystemGUI.PopState();
    }
    if (GUILayout.Button(LocalText.Get(kDeleteCancelKey)))
    {
      SystemGUI.PopState();
    }
    SystemGUI.EndFlexibleCenteredBox();
  }
}
