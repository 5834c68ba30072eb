/*
 * Sends the player to the scene named m_nodeName on input release, playing the transition sound
 * and fading through white or black. When the MetaState changes, the LinkedBool entry in m_info
 * for the current state decides whether the object sits on its default layer or its ignore layer.
 */
using UnityEngine;

[AddComponentMenu("Game Building/Move To Node")]
public class MoveToNode : MonoBehaviour, IMetaStateControlled
{
	public string m_nodeName;
	public bool m_whiteOut = false;
	
	public TransitionType m_moveType;
	public bool m_driveAppearance = false;

	public LinkedBool[] m_info = new LinkedBool[0];
	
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
	
	public void OnInputUp()
	{
		ExecuteMove();
	}
	
	public virtual void ExecuteMove()
	{
		TransitionSounds.Play( m_moveType );
		
		if ( m_whiteOut )
			SceneLoader.LoadSceneThroughWhite( m_nodeName );
		else
			SceneLoader.LoadSceneThroughBlack( m_nodeName );
	}
	
	void Reset()
	{
		m_nodeName = string.Empty;
		SyncToMetaState();
	}

	public void OnMetaStateChange()
	{
		if ( Controller == null )
		{
			Debug.LogWarning( name + " cannot handle callback without MetaState component" );
			return;
		}
		
		// Guards against m_info being shorter than the state count, e.g. before SyncToMetaState
		// has run.
		if ( Controller.State >= m_info.Length )
		{
			Debug.LogWarning( name + " lacks info for state " + Controller.State + ", is it synced?" );
			return;
		}
		
		if ( m_info[Controller.State].val )
			Layer.SetLayerRecursive( gameObject, Layer.GetDefault( gameObject ) );
		else
			Layer.SetLayerRecursive( gameObject, Layer.GetIgnore( gameObject ) );
	}
	
	public void SyncToMetaState()
	{
		if ( Controller == null )
		{
			return;
		}
		
		// The callback sets val to true on each entry that StandardSync hands it.
		Controller.StandardSync<LinkedBool>( this, ref m_info, ( LinkedBool lb ) => { lb.val = true; } );
	}
	
}
