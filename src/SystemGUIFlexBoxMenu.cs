using UnityEngine;

/// <summary>
/// A menu in which the buttons are automatically placed in a centered flexible box area.
/// This uses the same button placement scheme as the rest of the BFG SystemGUI.
/// </summary>
public class SystemGUIFlexBoxMenu : SystemGUIMenu
{
    public override void DrawGUI()
    {
        SystemGUI.StartFlexibleCenteredBox(m_area.width);
        foreach (MenuButtonInfo button in m_buttons)
        {
            button.drawFunction();
        }
        SystemGUI.EndFlexibleCenteredBox();
    }
}
