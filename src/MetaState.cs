/*
 * Chooses one of an ordered list of states from subscribed state variables and notifies the
 * controlled components in its subtree. Initialize runs on Start or on the first read of State. It
 * collects IMetaStateControlled components below this object, stopping at nested MetaStates, then
 * subscribes to every variable the checkers reference, evaluates, and notifies each component.
 * StateManager callbacks arrive at OnStateChange, which re-evaluates and notifies only when the
 * index changes. Sync and StandardSync keep each component's per-state arrays aligned with
 * m_states by stable ids, so adding or reordering states keeps existing data.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[AddComponentMenu("Game Building/Meta State")]
public class MetaState : MonoBehaviour, IStateListener
{
	public enum PostState { Unsolved = 1 }
	
	/// <summary>
	/// Index 0 is the default state; later entries are tried in order by EvaluateState.
	/// </summary>
	[SerializeField]
	protected MetaStateInfo[] m_states = new MetaStateInfo[1];
	
	public static MetaState FindController( Transform t )
	{
		while ( t != null )
		{
			MetaState ms = t.GetComponent<MetaState>();
			if ( ms )
				return ms;
			else
				t = t.parent;
		}

		return null;
	}
	
	protected int m_state = 0;
	protected bool m_initialized = false;
	
	public int State
	{
		get
		{
			// Reading State before Start triggers initialization, so the value is evaluated
			// whenever it is read.
			if ( !m_initialized )
				Initialize();
				
			return m_state;
		}
	}
	
	public MetaStateInfo[] States
	{
		get{ return m_states; }
		set{ m_states = value; }
	}
	
	public MetaStateInfo StateWithId( int id )
	{
		// Returns null when no state has the id.
		return Array.Find<MetaStateInfo>( m_states, x => { return x.id == id; } );
	}

	protected List<StateVariable> m_subscribedVars = new List<StateVariable>();
	
	protected List<IMetaStateControlled> m_controlled = new List<IMetaStateControlled>();
	
	public void Reset()
	{
		m_states = new MetaStateInfo[1];
		m_states[0] = new MetaStateInfo( this );
		m_states[0].name = "Default";
		// The new entry is already in the array with its default id 0, so IssueUniqueID skips 0
		// and the default state gets id 1.
		m_states[0].id = IssueUniqueID();
		
		Sync();
	}
	
	public void OnStateChange()
	{
		int oldState = State;
		EvaluateState();
		if ( State != oldState )
		{
			foreach ( IMetaStateControlled controlled in m_controlled )
			{
				// Casting to MonoBehaviour uses Unity's overloaded null check, which skips
				// components that have been destroyed.
				if ( (MonoBehaviour)controlled != null )
				{
					controlled.OnMetaStateChange();
				}
			}
		}
	}
	
	public void Sync()
	{
		FindControlled();
		
		foreach ( IMetaStateControlled controlled in m_controlled )
		{
			// The controller is assigned before syncing so each component's StandardSync runs
			// against this instance.
			controlled.Controller = this;
			controlled.SyncToMetaState();
		}
	}
	
	public delegate void StandardSyncMod<T>( T input );
	public void StandardSync<T>( UnityEngine.Object obj, ref T[] info ) where T: class, IMetaStateLinked, new()
	{
		StandardSync( obj, ref info, null );
	}
	
	/// <summary>
	/// Builds a new array in state order. Each slot reuses the first existing entry with that
	/// state's id, or else creates a new T with the id and passes it to modFunc. Entries matching
	/// no state are dropped. For example, info ids [3,1] with state ids [1,2] become [old 1, new
	/// 2].
	/// </summary>
	public void StandardSync<T>( UnityEngine.Object obj, ref T[] info, StandardSyncMod<T> modFunc ) where T: class, IMetaStateLinked, new()
	{
		T[] newInfo = new T[States.Length];

		for ( int msiIndex = 0; msiIndex < States.Length; ++msiIndex )
		{
			T t = null;
			for ( int infoIndex = 0; infoIndex < info.Length; ++infoIndex )
			{
				if ( info[infoIndex].StateID == States[msiIndex].id )
				{
					t = info[infoIndex];
					break;
				}
			}

			if ( t == null )
			{
				t = new T();
				t.StateID = States[msiIndex].id;

				if ( modFunc != null )
					modFunc( t );
			}

			newInfo[msiIndex] = t;
		}

		info = newInfo;
	}
	
	public int IssueUniqueID()
	{
		int id = 0;
		// Probes upward for the smallest unused non-negative id, ignoring null entries; ids
		// {0,1,3} give 2.
		while ( Array.Exists<MetaStateInfo>( States, msi => { return msi != null && msi.id == id; } ) )
			++id;
			
		return id;
	}
	
	void Start()
	{
		Initialize();
	}

	protected void Initialize()
	{
		if ( !m_initialized )
		{
			FindControlled();
			
			// Set before subscribing and notifying so a read of State from OnMetaStateChange does
			// not run Initialize again.
			m_initialized = true;
			
			for ( int i = 0; i < m_states.Length; ++i )
			{
				foreach ( StateVariableChecker svc in m_states[i].checks )
				{
					// Recorded so OnDestroy and Refresh can unsubscribe from the same variables.
					m_subscribedVars.Add( svc.Relevant() );
					StateManager.Subscribe( svc.Relevant(), this );
				}
			}
			
			EvaluateState();
			foreach ( IMetaStateControlled controlled in m_controlled )
			{
				controlled.OnMetaStateChange();
			}
		}
	}

	void OnDestroy()
	{
		foreach ( StateVariable sv in m_subscribedVars )
		{
			StateManager.Unsubscribe( sv, this );
		}
	}
	
	protected void FindControlled()
	{
		m_controlled.Clear();
		
		List<Transform> transformStack = new List<Transform>();
		transformStack.Add( transform );
		// Depth-first walk that uses the list as a stack; an object holding another MetaState is
		// skipped together with its whole subtree.
		while ( transformStack.Count > 0 )
		{
			Transform t = transformStack[transformStack.Count - 1];
			transformStack.RemoveAt( transformStack.Count - 1 );
			
			MetaState ms = t.GetComponent<MetaState>();
			if ( ms != null && ms != this )
				continue;
			
			Component[] components = t.GetComponents<Component>();
			
			foreach ( Component component in components )
			{
				if ( component is IMetaStateControlled )
				{
					m_controlled.Add( component as IMetaStateControlled );
				}
			}
			
			foreach ( Transform childT in t )
			{
				transformStack.Add( childT );
			}
		}
	}
	
	[UnityEngine.ContextMenu( "Acquire Ownership" )]
	protected void AcquireOwnership()
	{
		foreach ( MetaStateInfo msi in States )
		{
			msi.owner = this;
		}
	}
	
	[UnityEngine.ContextMenu( "Refresh" )]
	protected void Refresh()
	{
		if ( !Application.isPlaying )
		{
			Debug.LogWarning( "Cannot refresh while game is not playing." );
			return;
		}
		
		foreach ( StateVariable sv in m_subscribedVars )
		{
			StateManager.Unsubscribe( sv, this );
		}
		m_subscribedVars.Clear();
		
		m_initialized = false;
		Initialize();
	}
	
	void EvaluateState()
	{
		m_state = 0;
		// Advances while the next state's checks all pass and stops at the first that fails; an
		// empty check list passes. If state 1 passes, 2 fails and 3 passes, the result is 1.
		while ( m_state < m_states.Length - 1 && Array.TrueForAll<StateVariableChecker>( m_states[m_state+1].checks, svc => svc.Check() ) )
		{
			++m_state;
		}
	}
}


[System.Serializable]
public class MetaStateInfo
{
	/// <summary>
	/// The id stays 0 until the caller assigns one.
	/// </summary>
	public MetaStateInfo( MetaState owner )
	{
		name = string.Empty;
		checks = new StateVariableChecker[0];
		this.owner = owner;
	}
	
	public int id;
	
	public string name = string.Empty;
	public MetaState owner = null;
	public StateVariableChecker[] checks = null;
}
