/*
 * A tab button for the book: clicking it makes its tab the current one, and Lit plays the select
 * animation forward or back between unlit and lit poses.
 */
using UnityEngine;

[RequireComponent(typeof(Sprite))]
public class BookTabButton : GameGUIItem
{
    public BookTab m_tab;
    public Book m_book;
    public Animation m_select;

    private bool m_lit = false;
    public bool Lit
    {
        get
        {
            return m_lit;
        }
        set
        {
            if(m_lit != value)
            {
                m_lit = value;

                // Lighting plays from the start at normal speed, and unlighting plays from the end
                // in reverse, so one clip serves both ways.
                foreach(AnimationState animState in m_select)
                {
                    animState.normalizedTime = m_lit ? 0.0f : 1.0f;
                    animState.speed = m_lit ? 1.0f : -1.0f;
                }
                m_select.Play();
            }
        }
    }

    private void Start()
    {
        m_lit = Book.CurrentTab == m_tab;        

        m_select.Play();
        foreach(AnimationState animState in m_select)
        {
            animState.normalizedTime = m_lit ? 1.0f : 0.0f;
        }
        // Sample applies the chosen pose at once, and Stop keeps it from advancing, so the tab
        // starts in place without animating.
        m_select.Sample();
        m_select.Stop();
    }

    private void OnInputDown()
    {
        if(GameGUIManager.Interactive)
        {
            Book.CurrentTab = m_tab;
        }
    }
}
