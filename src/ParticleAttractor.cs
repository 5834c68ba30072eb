/*
 * Each physics step pulls the particles of the listed emitters toward this object, capping their
 * speed and holding up their energy, until they come within m_absorbRange.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleAttractor : MonoBehaviour
{
    [SerializeField]
    protected float m_acceleration;
    [SerializeField]
    protected float m_maxVelocity;
    [SerializeField]
    protected float m_energyClamp;
    [SerializeField]
    protected float m_absorbRange;

    [SerializeField]
    protected List<ParticleEmitter> m_emitters = new List<ParticleEmitter>();

    public List<ParticleEmitter> Emitters { get { return m_emitters; } }

    private void FixedUpdate()
    {
        // Drops emitters that have been destroyed before iterating.
        m_emitters.RemoveAll(x => x == null);

        foreach (var emitter in m_emitters)
        {
            var particles = emitter.particles;
            for (var i = 0; i < particles.Length; i++)
            {
                if (Vector3.Distance(particles[i].position, transform.position) > m_absorbRange)
                {
                    // Energy is kept between m_energyClamp times startEnergy and startEnergy: a
                    // clamp of 0.5 with a start of 4 keeps it within 2 to 4. Particles inside the
                    // range are left untouched.
                    particles[i].energy = Mathf.Clamp(particles[i].energy, m_energyClamp * particles[i].startEnergy, particles[i].startEnergy);
                    particles[i].velocity += (transform.position-particles[i].position).normalized * m_acceleration;
                    if (particles[i].velocity.magnitude > m_maxVelocity)
                    {
                        particles[i].velocity = particles[i].velocity.normalized * m_maxVelocity;
                    }
                }
            }
            // Writes the edited array back so the emitter uses the new values.
            emitter.particles = particles;
        }


    }
}
