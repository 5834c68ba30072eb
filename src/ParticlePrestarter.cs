using UnityEngine;

/// <summary>
/// Particle prestarter particles
/// </summary>
[AddComponentMenu("Particles/Particle Prestarter")]
public class ParticlePrestarter : MonoBehaviour
{
	/// <summary>
	/// _time step s/nf i
	/// </summary>
	public float m_timeStep = 0.2f;
	
	/// <summary>
	/// _num steps s/nf i (-1)
	/// </summary>
	public int m_numSteps = -1;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		Appearance controller = Appearance.FindController(transform);
		if (controller != null)
			if (!controller.CurrentAppearance().Visible)
				return;

		//grab the mesh hardCoded emitter... seems kinda "lazy" of the particle creator!
		var hardCoded = GetComponent<CustomMeshParticleEmitter>();
		var emitter = GetComponent<ParticleEmitter>();

		var particleSystem = GetComponent<ParticleSystem>();

		//redundant niceities
		if (emitter != null)
		{
			//if it's a normal particle we have to be pushy (self-destruct style)
			if (m_numSteps <= 0)
				m_numSteps = (int)(emitter.maxEnergy / m_timeStep);
		}
		//redundant niceities
		if (particleSystem != null)
		{
			//if it's a normal particle we have to be pushy (self-destruct style)
			if (m_numSteps <= 0)
				m_numSteps = (int)(particleSystem.startLifetime / m_timeStep);
		}

		//if we want pushy behavior
		if (emitter != null)
			for (int i = 0; i < m_numSteps; i++)
				if (hardCoded != null)
					hardCoded.Simulate(m_timeStep);
				else
					emitter.Simulate(m_timeStep);

		//if we want pushy behavior
		if (particleSystem != null)
		{
			if (hardCoded != null)
			{
				for (int i = 0; i < m_numSteps; i++)
					hardCoded.Simulate(m_timeStep);
			}
			else
			{
				particleSystem.Simulate(particleSystem.startLifetime);
				particleSystem.Play();
			}
		}

	}
}
