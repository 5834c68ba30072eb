/*
 * Switches a subtree of objects on and off according to the current state of the nearest MetaState
 * above it, and optionally an OptionControlled. On Awake it collects its own object and its
 * descendants, stopping at nested Appearance components and not descending below a ParticleSystem,
 * and records each Sprite's starting UV. On a meta state or option callback, UpdateVisibility
 * takes the AppearanceInfo for the current state index. It then toggles renderers, sprite
 * animations and particle emitters, and fades sprites to the state's sprite, to their recorded
 * default, or to null. The m_vis array must be synced so its entries line up with the MetaState's
 * States.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Game Building/Appearance")]
public class Appearance : MonoBehaviour, IMetaStateControlled, IOptionControlled
{
	/// <summary>
	/// Shared by every Appearance and passed as the duration of each sprite fade.
	/// </summary>
	public static float CrossfadeTime
	{
		get;
		set;
	}

	/// <summary>
	/// Walks from t up through its parents, checking t itself first, and returns the first
	/// Appearance found or null at the root.
	/// </summary>
	public static Appearance FindController( Transform t )
	{
		while ( t != null )
		{
			Appearance a = t.GetComponent<Appearance>();
			if ( a )
				return a;
			else
				t = t.parent;
		}

		return null;
	}
	
	protected MetaState m_controller;
	
	public MetaState Controller
	{
		get
		{
			// In the editor outside play mode the lookup repeats on every access so hierarchy
			// edits are picked up; at runtime it is cached and only searched again when unset or
			// destroyed.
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
	protected bool m_optionControllerCached = false;
	
	public OptionControlled OptionController
	{
		get
		{
			// The cached flag stops repeated hierarchy searches when no OptionControlled exists,
			// so a null result is remembered too.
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


	#region Save/Load
	/// <summary>
	/// One entry per MetaState state in the same order as Controller.States, so Controller.State
	/// indexes it directly.
	/// </summary>
	public AppearanceInfo[] m_vis = new AppearanceInfo[0];
	#endregion

	protected List<GameObject> m_controlled = new List<GameObject>();
	
	/// <summary>
	/// UVs recorded during discovery, restored when the current state gives no replacement sprite.
	/// </summary>
	protected Dictionary<Sprite,SpriteUV> m_defaultSpriteUVs = new Dictionary<Sprite, SpriteUV>();
	
	public void OnOptionChange()
	{
		UpdateVisibility();
	}
	
	public void OnMetaStateChange()
	{
		UpdateVisibility();
	}
	
	public void SyncToMetaState()
	{
		if ( Controller != null )
		{
			// Rebuilds m_vis to match the controller's states, keeping entries whose StateID still
			// matches a state id.
			Controller.StandardSync<AppearanceInfo>( this, ref m_vis );
		}
	}
	
	public AppearanceInfo CurrentAppearance()
	{
		// No bounds check here; UpdateVisibility checks the index before calling.
		return m_vis[Controller.State];
	}
	
	void Awake()
	{
		FindControlledObjects();
	}

	void Reset()
	{
		// Emptying first means every state gets a freshly created AppearanceInfo from the sync.
		m_vis = new AppearanceInfo[0];
		
		SyncToMetaState();
	}
	
	protected void FindControlledObjects()
	{
		m_controlled.Clear();
		FindControlledObjects( transform );
	}
	
	protected void FindControlledObjects( Transform t )
	{
		Appearance a = t.GetComponent<Appearance>();

		// The root carries this Appearance, so only a different nested Appearance stops the walk,
		// leaving its subtree to that component.
		if ( a && a != this )
			return;//Dont want to find other Appearance's children.
		
		m_controlled.Add( t.gameObject );
		
		Sprite s = t.GetComponent<Sprite>();
		if ( s )
		{
			m_defaultSpriteUVs[s] = s.GetSpriteUV();
		}
		
		// Children of a particle system are not collected.
		if ( !t.GetComponent<ParticleSystem>() )
		{
			foreach ( Transform child in t )
			{
				FindControlledObjects( child );
			}
		}
	}
	
	protected void UpdateVisibility()
	{
		if ( Controller == null )
		{
			Debug.LogWarning( name + " cannot handle callback without MetaState component" );
			return;
		}
		
		// For example, with three states but only two entries in m_vis, state 2 logs this warning
		// and nothing changes.
		if ( Controller.State >= m_vis.Length )
		{
			Debug.LogWarning( name + " lacks info for state " + Controller.State + ", is it synced?" );
			return;
		}
		
		AppearanceInfo info = CurrentAppearance();
		// Visible only when the state's info says so and, if an OptionController exists, that
		// controller is enabled.
		bool enabled = info.Visible && ( !OptionController || OptionController.Enabled );

		foreach ( GameObject go in m_controlled )
		{
			if ( go == null )
				continue;
				
			SpriteAnimation[] anims = go.GetComponents<SpriteAnimation>();
			foreach ( SpriteAnimation anim in anims )
			{
				// On the root object, a state that supplies a new sprite stops its animations so
				// they do not overwrite that sprite; elsewhere animations restart only when set to
				// play on awake.
				if ( !enabled )
				{
					anim.Stop();
				}
				else if ( go == gameObject && info.newSprite != null )
				{
					anim.Stop();
				}
				else if ( anim.m_playOnAwake )
				{
					anim.Play();
				}
			}
			
			Sprite sprite = go.GetComponent<Sprite>();
			if ( sprite != null )
			{
				if ( !enabled )
				{
					sprite.FadeToSpriteUV( null, CrossfadeTime );
				}
				else if ( go == gameObject && info.newSprite != null )
				{
					sprite.FadeToSpriteUV( info.newSprite, CrossfadeTime );
				}
				else
				{
					// Covers objects other than the root, and the root when the state has no new
					// sprite.
					sprite.FadeToSpriteUV( m_defaultSpriteUVs[sprite], CrossfadeTime );
				}
			}
			else
			{
				// Non-sprite objects toggle their mesh renderers directly instead of fading.
				MeshRenderer r = go.GetComponent<MeshRenderer>();
				if ( r )
					r.enabled = enabled;
				
				SkinnedMeshRenderer smr = go.GetComponent<SkinnedMeshRenderer>();
				if ( smr )
					smr.enabled = enabled;
			}
			
			// Only the first particle type found is updated, checked in the order
			// NonlockoutParticles, CustomMeshParticleEmitter, ParticleEmitter, ParticleSystem.
			NonlockoutParticles nlp = go.GetComponent<NonlockoutParticles>();
			if ( nlp )
			{
				nlp.MetaEnabled = enabled;
			}
			else
			{
				CustomMeshParticleEmitter cmpe = go.GetComponent<CustomMeshParticleEmitter>();
				if ( cmpe )
				{
					cmpe.m_emit = enabled;
				}
				else
				{
					ParticleEmitter pe = go.GetComponent<ParticleEmitter>();
					if ( pe )
					{
						pe.emit = enabled;
					}
					else
					{
						ParticleSystem system = go.GetComponent<ParticleSystem>();
						if ( system )
						{
							if ( enabled )
							{
								system.Play();
							}
							else
							{
								system.Stop();
							}
						}
					}
				}
			}
		}
	}
}
