/*
 * Holds one LaunchInfo per MetaState state and starts the action queue for the current state when
 * prompted. Prompting happens through a direct Prompt call, or through OnZoomupFinishedOpening
 * when m_promptOnZoomupOpened is set.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Game Building/Promptable Launcher")]
public class PromptableLauncher : MonoBehaviour, IMetaStateControlled
{
	public LaunchInfo[] m_queues = new LaunchInfo[0];
	
	public ActionQueue ReadyActionQueue
	{
		get{ return m_queues[Controller.State].actionQueue; }
	}
	
	protected MetaState m_controller;
	public MetaState Controller
	{
		get
		{
			if ( ( Application.isEditor && !Application.isPlaying ) || !m_controller )
			{
				m_controller = MetaState.FindController( transform );
			}

			return m_controller;
		}
		set
		{
			m_controller = value;
		}
	}

	public void SyncToMetaState()
	{
		if ( Controller != null )
		{
			Controller.StandardSync<LaunchInfo>( this, ref m_queues );
		}
	}
	
	public Coroutine Prompt()
	{
		// Returns the queue's coroutine, or null when the current state has no queue assigned.
		ActionQueue aq = m_queues[Controller.State].actionQueue;
		if ( aq != null )
			return aq.StartActionQueue();
		
		return null;
	}
	
	public List<ActionQueue> LaunchesQueues()
	{
		List<ActionQueue> returnValue = new List<ActionQueue>();
		// Collects every non-null queue across all states, skipping empty entries.
		foreach ( LaunchInfo info in m_queues )
		{
			if ( info.actionQueue != null )
				returnValue.Add( info.actionQueue );
		}
		
		return returnValue;
	}
	
	void Reset()
	{
		// Clears the array before syncing, so StandardSync starts from no entries.
		m_queues = new LaunchInfo[0];
		SyncToMetaState();
	}
	
	public bool m_promptOnZoomupOpened = false;
	
	void OnZoomupFinishedOpening()
	{
		if ( m_promptOnZoomupOpened )
		{
			Prompt();
		}
	}
	
	public void OnMetaStateChange()
	{}
}
