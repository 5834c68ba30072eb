/*
 * Blocks until the static Continue is called. While running, each instance subscribes to one
 * shared static event, so a single Continue call releases every waiting instance. Each
 * unsubscribes once released or when destroyed.
 */
using UnityEngine;
using System.Collections;

public class WaitForSignalAction : Action
{
	public override string ActionName
	{
		get
		{
		    return "Wait For Signal";
		}
	}
	
	public override bool AlwaysWaits
	{
		get
		{
		    return true;
		}
	}
	
	private static event System.Action OnContinue;
	
	public static void Continue()
	{
		if ( OnContinue != null )
			OnContinue();
	}
	
	bool m_waitingForSignal = false;
	
	protected override IEnumerator _StartAction( ActionProcessor processor )
    {
    	if ( Waits )
    	{
			OnContinue += _Continue;
			m_waitingForSignal = true;

			// Polls once per frame until _Continue clears the flag.
			while ( m_waitingForSignal )
				yield return 0;
				
			OnContinue -= _Continue;
		}
	}
	
	public override Coroutine Skip( ActionProcessor processor )
	{
		if ( Waits )
		{
			// A waiting instance ends the processor's skipping, then runs normally so it still
			// waits for the signal.
			processor.StopSkipping();
		}
		
		return StartAction( processor );
	}
	
	void _Continue()
	{
		m_waitingForSignal = false;
	}
	
	void OnDestroy()
	{
		OnContinue -= _Continue;
	}
}
