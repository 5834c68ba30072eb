/*
 * Action that shows a popup message. When Waits is true, its coroutine keeps yielding, with the
 * lockout indicator suppressed, until OnMessageCleared is called.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("")]
public class ShowPopupMessageAction : Action
{
   	
   	public PopupMessage m_popupMessage;
   	public PopupMessageStyle m_style;
   	
   	protected bool m_waiting = false;
   	
	public ShowPopupMessageAction()
	{
		// New instances default to not waiting.
		m_wait = false;
	}
	
	public override string ActionName
	{
		get
		{
		    return "Show Popup Message";
		}
	}
	
    protected override IEnumerator _StartAction( ActionProcessor processor )
    {
		if ( Waits )
		{
			LockoutIndicator.AddSuppressor( this );
			m_waiting = true;
			
			PopupMessageDisplay.ShowMessage( m_popupMessage, m_style, OnMessageCleared );
			
			while ( m_waiting )
				yield return 0;
				
			LockoutIndicator.RemoveSuppressor( this );
		}
		else
		{
			PopupMessageDisplay.ShowMessage( m_popupMessage, m_style );
		}
	}
	
	public override Coroutine Skip( ActionProcessor processor )
	{
		if ( Waits )
		{
			// A waiting popup stops the processor's skipping, so the message is still shown and
			// awaited.
			processor.StopSkipping();
		}
		
		return StartAction( processor );
	}
	
	// callbacks
	
	
	public void OnMessageCleared()
	{
		m_waiting = false;
	}
}
