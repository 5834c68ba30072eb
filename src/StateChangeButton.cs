using UnityEngine;

/// <summary>
/// A button that makes a state transition when clicked.
/// </summary>
public class StateChangeButton : MonoBehaviour
{
    /// <summary>
    /// The label for this button.
    /// </summary>
    [SerializeField]
    protected TaggedText m_buttonLabel = null;
    /// <summary>
    /// The menu to add to
    /// </summary>
    [SerializeField]
    protected SystemGUIMenuSignup m_menu = null;
    /// <summary>
    /// The state that's pushed when this is clicked.
    /// Can be blank, which means that we pop off.
    /// </summary>
    [SerializeField]
    protected string m_statePushed = string.Empty;

    /// <summary>
    /// Draw the button!
    /// </summary>
    protected void Button()
    {
        if (GUILayout.Button(LocalText.Get(m_buttonLabel.text)))
        {
            // An empty state pops the current one instead of pushing.
            if (m_statePushed != string.Empty)
            {
                SystemGUI.PushState(m_statePushed);
            }
            else
            {
                SystemGUI.PopState();
            }
        }
    }

    /// <summary>
    /// Automatically get attached to the menu.
    /// </summary>
    protected virtual void Awake()
    {
        // Registers once on Awake. m_menu must be assigned, or this throws.
        m_menu.menu.AddButton(Button, m_menu.drawOrder);
    }

}
