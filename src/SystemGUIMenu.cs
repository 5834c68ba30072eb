using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base class for all menus that can have buttons added to them.
/// </summary>
public class SystemGUIMenu : SystemGUIModule
{
    /// <summary>
    /// Delegate for drawing a button.
    /// </summary>
    public delegate void MenuButtonDrawFunction();

    /// <summary>
    /// Struct to hold the added button and the order in which it's drawn.
    /// </summary>
    protected struct MenuButtonInfo
    {
        public MenuButtonDrawFunction drawFunction;
        public float drawOrder;

        public MenuButtonInfo(MenuButtonDrawFunction drawFunction, float drawOrder)
        {
            this.drawFunction = drawFunction;
            this.drawOrder = drawOrder;
        }
    }

    /// <summary>
    /// The name of the menu.
    /// This menu will be drawn whenever it's on top of the state stack.
    /// </summary>
    [SerializeField]
    protected string m_menuName;
    /// <summary>
    /// The drawing area for the menu
    /// </summary>
    [SerializeField]
    protected ScriptableRect m_area;
    /// <summary>
    /// Set to TRUE to force the elements to be draw START FROM THE BOTTOM.
    /// </summary>
    [SerializeField]
    protected bool m_fillFromBottom;
    /// <summary>
    /// The buttons that are drawn.
    /// </summary>
    protected List<MenuButtonInfo> m_buttons = new List<MenuButtonInfo>();
    /// <summary>
    /// The active modes for this menu.
    /// </summary>
    public override string[] ActiveModes { get { return new string[] { m_menuName }; } }

    /// <summary>
    /// Draw the menu (and its buttons)
    /// </summary>
    public override void DrawGUI()
    {
        GUILayout.BeginArea(m_area);
        if (m_fillFromBottom)
        {
            GUILayout.FlexibleSpace();
        }
        foreach (MenuButtonInfo button in m_buttons)
        {
            button.drawFunction();
        }
        GUILayout.EndArea();
    }

    /// <summary>
    /// Add a button to the end of the menu.
    /// </summary>
    /// <param name='func'>
    /// The function to call to draw the button.
    /// </param>
    /// <param name='drawOrder'>
    /// The draw order. LOWER VALUES appear earlier in the menu.
    /// </param>
    public virtual void AddButton(MenuButtonDrawFunction func, float drawOrder)
    {
        int idx = 0;
        for ( int i = 0; i < m_buttons.Count; i++ )
        {
            if (drawOrder < m_buttons[i].drawOrder)
            {
                break;
            }
            idx = i + 1;
        }
        m_buttons.Insert(idx, new MenuButtonInfo(func, drawOrder));
    }

    public override void HandleEscape()
    {
        //nuthin doin
    }
}
