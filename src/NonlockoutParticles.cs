using UnityEngine;

/// <summary>
/// This component switches particle emission according to its meta enabled flag and the
/// skippable lockout state.
/// </summary>
[AddComponentMenu("Particles/Mark Non-lockout")]
public class NonlockoutParticles : MonoBehaviour, ILockoutWatcher
{
	/// <summary>
	/// metaenabled
	/// </summary>
	protected bool m_metaEnabled = true;

	/// <summary>
	/// meta enabled; setting it to false will disable rendering of the particles and all the
	/// gui items attached to the particles.
	/// </summary>
	public bool MetaEnabled
	{
		get { return m_metaEnabled; }
		set
		{
			m_metaEnabled = value;
			UpdateVisibility();
		}
	}

	/// <summary>
	/// on enabling skippable lockout; update the particle visibility
	/// </summary>
	public void OnLockoutEnable()
	{
		UpdateVisibility();
	}
	
	/// <summary>
	/// on disabling skippable lockout; update the particle visibility
	/// </summary>
	public void OnLockoutDisable()
	{
		UpdateVisibility();
	}

	/// <summary>
	/// Update visibility based on MetaEnabled and the lockout activity.
	/// </summary>
	protected void UpdateVisibility()
	{
		bool visible = MetaEnabled && !SkippableLockout.Active;
		var customMeshEmitter = GetComponent<CustomMeshParticleEmitter>();

		if (customMeshEmitter)
			customMeshEmitter.m_emit = visible;
		else
		{
			var emitter = GetComponent<ParticleEmitter>();
			if (emitter)
				emitter.emit = visible;
			else
			{
				var system = GetComponent<ParticleSystem>();
				if (system)
				{
					if (visible)
						system.Play();
					else
						system.Stop();
				}
			}
		}
	}

	/// <summary>
	/// start
	/// </summary>
	void Start()
	{
		SkippableLockout.RegisterWatcher(this);
	}

	/// <summary>
	/// on destroy
	/// </summary>
	void OnDestroy()
	{
		SkippableLockout.DeregisterWatcher(this);
	}
}
