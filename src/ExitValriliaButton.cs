/*
 * During Awake, adds a button to a system GUI menu; clicking it pops the system GUI state and then
 * exits through the Valrilia manager.
 */
using UnityEngine;

public class ExitValriliaButton : MonoBehaviour
{
    [Localizable]
    public const string kExitValriliaKey = "Quit Valrilia";    // localized text key

    [SerializeField] protected SystemGUIMenuSignup m_menu;

    protected void Button()
    {
        if ( null != ValriliaManager.Instance )
         if ( GUILayout.Button(LocalText.Get(kExitValriliaKey)) )
        {
            SystemGUI.PopState();
            ValriliaManager.Instance.Exit();
        }
    }

    protected void Awake()
    { m_menu.menu.AddButton(Button, m_menu.drawOrder); }
}
