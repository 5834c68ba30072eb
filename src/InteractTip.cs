/*
 * Shows a floating interaction icon over this object while HybridInput reports it as last hovered,
 * and hides the icon otherwise or whenever any suppression condition holds. Update drives Activate
 * and Deactivate each frame. The icon is spawned once through InteractTipManager and then reused,
 * and its position is recomputed only after the object has moved. The tip's type and enabled flag
 * come from m_info: entry 0, or the entry for the MetaState controller's current state.
 */
using UnityEngine;
using System.Collections.Generic;


[AddComponentMenu("Game Building/Interact Tip")]
public class InteractTip : MonoBehaviour, IHasCustomCursor, IMetaStateControlled
{
	protected const float m_noInputTimeOut = 25f;

	protected const int m_frustrationInputs = 3;
	protected const float m_frustrationTimeOut = 3f;
	protected const float m_frustrationUpTime = 5f;
	
	public InteractTipState[] m_info;

	public bool m_useMetaState = false;
	
	protected MetaState m_controller;
	
	/// <summary>
	/// In the editor outside play mode the controller is searched for again on every read;
	/// otherwise the cached one is reused until it is null or destroyed.
	/// </summary>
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
	
	protected bool m_active = false;
	protected GameObject m_icon = null;
	protected bool m_refreshIconPosition = false;
	protected Vector3 m_oldPosition;
	
	/// <summary>
	/// Shared by every InteractTip; if any delegate returns true, all tips are suppressed.
	/// </summary>
	protected static List<SuppressorDelegate> m_suppressors = new List<SuppressorDelegate>();
	public static List<SuppressorDelegate> Suppressors
	{
		get{ return m_suppressors; }
	}

	public InteractTipState CurrentState
	{
		get
		{
			// Requires m_info to have an entry for the controller's current state.
			if ( m_useMetaState )
				return m_info[Controller.State];
			else
				return m_info[0];
		}
	}
	
	public CustomCursor Cursor
	{
		get
		{
			return InteractTipManager.CursorForInteraction( CurrentState.type );
		}
	}
	
	public void OnMetaStateChange()
	{}
	
	public void SyncToMetaState()
	{
		if ( m_useMetaState && Controller != null )
		{
			// The callback sets enabled to true on each entry that StandardSync hands it.
			Controller.StandardSync<InteractTipState>( this, ref m_info, ( InteractTipState its ) => { its.enabled = true; } );
		}
	}
	
	void Reset()
	{
		m_info = new InteractTipState[1];
		m_info[0] = new InteractTipState();
	}
	
	void Update()
	{
		if ( IsSuppressed() )
		{
			Deactivate();
		}
		else if ( !m_active && HybridInput.LastHovered == gameObject )
		{
			Activate();
		}
		else if ( m_active && HybridInput.LastHovered != gameObject )
		{
			Deactivate();
		}
	}
	
	protected void Activate()
	{
		if ( !m_active )
		{
			// The icon type comes from the state current at first spawn; later activations reuse
			// that icon.
			if ( m_icon == null )
			{
				m_icon = InteractTipManager.SpawnIcon( CurrentState.type );
				m_refreshIconPosition = true;
			}
			else if ( transform.position != m_oldPosition )
			{
				m_refreshIconPosition = true;
			}
			
			if ( m_refreshIconPosition )
			{
				Layer.SetLayerRecursive( m_icon.gameObject, gameObject.layer );
				
				Sprite sprite = GetComponent<Sprite>();
				MeshCollider mc = GetComponent<MeshCollider>();
				float zPos;
				// Bands by depth: z = -1500 falls in the second band and the icon sits at -2010,
				// while z = -2500 gives -2505.
				if ( transform.position.z > -1000.0f )
				{
					zPos = -950.0f;
				}
				else if ( transform.position.z > -2000.0f )
				{
					zPos = -2010.0f;
				}
				else
				{
					zPos = transform.position.z - 5.0f;
				}
				
				if ( sprite != null && mc != null && sprite.m_collisionPolygons != null && sprite.m_collisionPolygons.Length > 0 )
				{
					// Anchors the icon at the first vertex of the first collision polygon,
					// converted from local to world space.
					Vector2 point = sprite.m_collisionPolygons[0].points[0];
					Vector3 worldPoint = transform.TransformPoint( new Vector3( point.x, point.y, 0f ) );
					
					m_icon.transform.position = new Vector3( worldPoint.x, worldPoint.y, zPos );
				}
				else
				{
					m_icon.transform.position = new Vector3( transform.position.x, transform.position.y, zPos );
				}
			
				m_refreshIconPosition = false;
				m_oldPosition = transform.position;
			}
				
			m_icon.GetComponentInChildren<InteractIcon>().Show();
			m_active = true;
		}
	}
	
	protected void Deactivate()
	{
		if ( m_active )
		{
			m_icon.GetComponentInChildren<InteractIcon>().Hide();
			m_active = false;
		}
	}
	
	protected bool IsSuppressed()
	{
		return InventoryDisplay.CurrentlySelectedItem != null
			|| SkippableLockout.Active
			|| SystemGUI.IsOpen
			|| CursorManager.UseCustomCursors
			|| !Layer.IsInputLayer( gameObject )
			|| !CurrentState.enabled
			|| Suppressors.Exists( x => x() );
	}
	
	public delegate bool SuppressorDelegate();
}
