/*
 * Action that always waits, ending after m_seconds of game time or as soon as m_skipping is set.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("")]
public class WaitForSecondsAction : Action
{
	public float m_seconds;
	
	public override string ActionName
	{
		get
		{
		    return "Wait For Seconds";
		}
	}
	
	public override bool AlwaysWaits
	{
		get
		{
		    return true;
		}
	}
	
    protected override IEnumerator _StartAction( ActionProcessor processor )
    {
		// At Time.time 10 with m_seconds 2, the loop yields until Time.time reaches 12.
		float endTime = Time.time + m_seconds;
		
		while ( Time.time < endTime && !m_skipping )
			yield return 1;
		
		m_skipping = false;
	}
	
	void Reset()
	{
		m_wait = true;
	}

}
