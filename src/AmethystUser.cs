/*
 * Marks an object that can use a full amethyst: it registers with the Amethyst on Start,
 * unregisters on destroy, and TryUse runs OnUsedAmethyst when it is Active. Active needs the
 * object's layer to be the active layer and the flag for the current meta-state to be true.
 * PendingActive reports whether any later state has its flag set. Layer changes and meta-state
 * changes both call Amethyst.UserActiveChanged, so the amethyst's user objects stay in step.
 */
using UnityEngine;

/// <summary>
/// Linking to this means that it can get amethyst.
/// </summary>
public class AmethystUser : MonoBehaviour, IMetaStateControlled
{
	protected MetaState m_CController;
	
	bool m_bActiveLayer;
	
	public ActionQueue OnUsedAmethyst;
	
	public bool Active
	{
		// With no controller, only the layer decides.
		get { return m_bActiveLayer && (Controller == null ? true : m_CInfo[Controller.State].val);}
	}

	public bool PendingActive
	{
		get
		{
			if (Controller != null)
			{
				// States after the current one are scanned; for example, at state 0 with flags
				// false, false, true, this returns true.
				for (int i = Controller.State + 1; i < m_CInfo.Length; i++)
				{
					if (m_CInfo[i].val)
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	public void TryUse()
	{
		if (Active)
		{
			OnUsedAmethyst.StartActionQueue();
		}
	}
	
	//Interface member variables
	[HideInInspector]
	public LinkedBool[] m_CInfo = new LinkedBool[0];
	public MetaState Controller
	{
		get
		{
		if(
			(UnityEngine.Application.isEditor && !UnityEngine.Application.isPlaying)
			||
			!m_CController
			)
		{
					m_CController = MetaState.FindController(transform);
	    	}
	
	    		return m_CController;
		}
		set
		{
		m_CController = value;
		}
	}

	//IMetaStateControlled interface
	public void SyncToMetaState()
					{
		if (Controller != null)
		{
		Controller.StandardSync<LinkedBool>(
			this,
			ref m_CInfo,
			delegate(LinkedBool a_CLinkedBool) {a_CLinkedBool.val = true;}			
			);
				}
			}

	//IMetaStateControlled interface
	public void OnMetaStateChange()
	{
		//Oops, hackish
		Amethyst.UserActiveChanged();
	}
	
	protected void Reset()
	{
		m_CInfo = new LinkedBool[0];
		SyncToMetaState();
	}
	private void Start()
	{
		m_bActiveLayer = Layer.IsActiveLayer(gameObject);
		Amethyst.RegisterUser(this);
	}
	private void OnDestroy()
	{
		Amethyst.UnregisterUser(this);
	}
	void Update()
	{
		if (m_bActiveLayer != Layer.IsActiveLayer(gameObject))
		{
			m_bActiveLayer = !m_bActiveLayer;
			Amethyst.UserActiveChanged();
		}
	}
}
