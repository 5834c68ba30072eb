/*
 * Opens the assigned Zoomup on input release. It also moves the object between its default and
 * ignore layers, based on both the per-state LinkedBool entry and an optional OptionControlled
 * controller. Option changes and meta-state changes run the same layer update.
 */
using UnityEngine;

[AddComponentMenu("Game Building/Open Zoomup")]
public class OpenZoomup : MonoBehaviour, IMetaStateControlled, IOptionControlled
{
	public Zoomup m_zoomup = null;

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
	
	protected OptionControlled m_optionController;
	/// <summary>
	/// Records that a lookup was done, so a missing option controller is searched for only once
	/// instead of on every read.
	/// </summary>
	protected bool m_optionControllerCached = false;
	
	public OptionControlled OptionController
	{
		get
		{
			if ( !m_optionController && !m_optionControllerCached )
			{
				m_optionController = OptionControlled.FindController( transform );
				m_optionControllerCached = true;
			}
			
			return m_optionController;
		}
		set
		{
			m_optionController = value;
			m_optionControllerCached = true;
		}
	}
	
	public void OnInputUp()
	{
		m_zoomup.Open();
	}
	
	void Reset()
	{
		SyncToMetaState();
	}

	public void OnOptionChange()
	{
		OnMetaStateChange();
	}

	public void OnMetaStateChange()
	{
		if ( Controller == null )
		{
			Debug.LogWarning( name + " cannot handle callback without MetaState component" );
			return;
		}
		
		if ( Controller.State >= m_info.Length )
		{
			Debug.LogWarning( name + " lacks info for state " + Controller.State + ", is it synced?" );
			return;
		}
		
		// Default layer only when the state's entry is true and there is either no option
		// controller or it is enabled; any other case uses the ignore layer.
		if ( m_info[Controller.State].val && ( OptionController == null || OptionController.Enabled ) )
			Layer.SetLayerRecursive( gameObject, Layer.GetDefault( gameObject ) );
		else
			Layer.SetLayerRecursive( gameObject, Layer.GetIgnore( gameObject ) );

	}
	
	public void SyncToMetaState()
	{
		if ( Controller != null )
		{
			Controller.StandardSync<LinkedBool>( this, ref m_info, ( LinkedBool lb ) => { lb.val = true; } );
		}
	}
	
}
