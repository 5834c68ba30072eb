using UnityEngine;

/// <summary>
/// A variant of the state change button that has options
/// for showing and hiding per platform.
/// </summary>
public class StateChangeButtonWithFlags : StateChangeButton
{
    /// <summary>
    /// Whether to show on the desktop (always used for debugging)
    /// </summary>
    [SerializeField]
    protected bool m_showOnDesktop = false;
    /// <summary>
    /// Whether to show on iOS.
    /// </summary>
    [SerializeField]
    protected bool m_showOnIOS = false;
    /// <summary>
    /// Whether to show on Android.
    /// </summary>
    [SerializeField]
    protected bool m_showOnAndroid = false;
    /// <summary>
    /// Whether this button should only show for the full version
    /// </summary>
    [SerializeField]
    protected bool m_BFGOnly = false;

    /// <summary>
    /// Automatically get attached to the menu, with flags.
    /// </summary>
    protected override void Awake()
    {
        // base.Awake is not called, so the button is added at most once and only when
        // m_showOnDesktop is set. With m_BFGOnly, it also needs EnableBFGLib.
        if (m_showOnDesktop)
        {
            if (!m_BFGOnly || BFGLibSettings.EnableBFGLib)
            {
                m_menu.menu.AddButton(Button, m_menu.drawOrder);
            }
        }
    }

}
