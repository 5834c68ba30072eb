/*
 * Base for components that switch on or off with the state of a MetaState controller found from
 * this transform. Start activates unconditionally when no controller exists. Otherwise it defers
 * to OnMetaStateChange, which reads this component's per-state flag in m_info and calls the
 * Activate or Deactivate hook that subclasses override.
 */
using UnityEngine;

public abstract class MetaStateActivated : MonoBehaviour, IMetaStateControlled
{
	public bool Active { get; protected set; }
	[HideInInspector] public LinkedBool[] m_info;
	
	protected virtual void Start()
	{
		if(Controller == null)
		{
			Active = true;
			Activate();
		}
		else
		{
			OnMetaStateChange();
		}
	}
	
	protected MetaState m_controller;
	public MetaState Controller
	{
		get
		{
			// Outside play mode in the editor the controller is looked up on every access, so
			// hierarchy edits take effect. At runtime the first non-null result is cached.
			if((Application.isEditor && !Application.isPlaying) || m_controller == null)
			{
				m_controller = MetaState.FindController(transform);
			}
			return m_controller;
		}
		set
		{
			m_controller = value;
		}
	}
	
	/// <summary>
	/// Set (and in order for the work to be done, requires) MetaStatesActivated
	/// to be always active in every MetaState.
	/// </summary>
	public void SyncToMetaState()
	{
		if(Controller != null)
		{
			Controller.StandardSync(this, ref m_info, (lb) => {
				lb.val = true;
			});
		}
	}
	
	public virtual void OnMetaStateChange()
	{
		// m_info is indexed by the controller's State, so it needs an entry for each state.
		// m_initialized forces the first call through even when the result equals Active's default
		// false.
		bool newActive = Controller == null ? true : m_info[Controller.State].val;
		if(newActive != Active || !m_initialized)
		{
			Active = newActive;
			m_initialized = true;
			if(Active)
			{
				Activate();
			}
			else
			{
				Deactivate();
			}
		}
	}
	
	protected virtual void Activate()
	{
	}
	
	protected virtual void Deactivate()
	{
	}
	
	protected bool m_initialized = false;
}
