/*
 * Controls several particle systems as one by forwarding emission, Play and Stop to each of them,
 * and can destroy its own object.
 */
using UnityEngine;
using System.Collections;
using System;

public class ParticleSystemGroup : MonoBehaviour {
    [SerializeField]
    protected ParticleSystem[] m_systems;

    [SerializeField]
    protected bool m_autodestruct;

    public bool enableEmission {
        set {
            for (int i = 0; i < m_systems.Length; ++i) {
                m_systems[i].enableEmission = value;
            }
        }
    }
    
    /// <summary>
    /// With autodestruct on, checks every frame until no listed system is alive, skipping destroyed
    /// ones, then destroys the object.
    /// </summary>
    protected IEnumerator Start() {
        if (m_autodestruct) {
            while (Array.Exists(m_systems, x => {
                return x != null && x.IsAlive();
            })) {
                yield return 0;
            }

            Destroy(gameObject);
        }
    }

    public void Play() {
        for (int i = 0; i < m_systems.Length; ++i) {
            m_systems[i].Play();
        }
    }

    public void Stop() {
        for (int i = 0; i < m_systems.Length; ++i) {
            m_systems[i].Stop();
        }
    }
}
