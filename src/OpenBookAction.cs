/*
 * Opens the book on a chosen tab, or closes it, as one action step. When Waits is set, opening
 * keeps the action running until the book closes or the step is skipped, and the lockout indicator
 * is suppressed for that time.
 */
using System.Collections;
using UnityEngine;

public class OpenBookAction : Action
{
    public BookTab m_bookTab;
    public bool    m_open = true;

    private bool   m_bWaiting = false;

    public OpenBookAction()
    {
        m_wait = false;
    }

    public override string ActionName    
    {
        get
        {
            return "Open Book";
        }
    }

    protected override IEnumerator _StartAction( ActionProcessor processor)
    {
        if ( !m_open )
        {
            Book.Open = false;
        }
        else
        {
            Book.Open = true;
            Book.CurrentTab = m_bookTab;

            if ( Waits )
            {
                LockoutIndicator.AddSuppressor( this );

                m_bWaiting = true;

                // Polls once per frame. The loop ends on a skip or when the book closes.
                // m_skipping is cleared afterwards so the next run does not end at once.
                while ( m_bWaiting && !m_skipping && Book.Open )
                    yield return 1;

                LockoutIndicator.RemoveSuppressor( this );
            }
        }

        m_skipping = false;
    }

    public override Coroutine Skip(ActionProcessor processor)
    {
        if (Waits)
            processor.StopSkipping();

        return StartAction( processor );
    }

    private void StopWaiting()
    {
        m_bWaiting = false;
    }
}
