/*
 * Runs an endless loop that waits a random delay, then plays a sound and emits one burst of
 * particles. If a skippable lockout is active, or the controller's current state has its linked
 * flag off, it rechecks every m_missedDelay seconds and emits only once both clear.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Periodically emits particles.
/// </summary>
[AddComponentMenu("Effects/Periodic Particles")]
public class PeriodicParticles : MonoBehaviour, IMetaStateControlled
{
    public float m_minDelay = 2f;
    public float m_maxDelay = 8f;

    public float m_missedDelay = 1f;

    public AudioClip[] m_sfx = null;

    [HideInInspector]
    public LinkedBool[] m_info;

    protected ParticleEmitter m_emitter;
    protected MetaState m_controller;

    public MetaState Controller
    {
        get
        {
            if ((Application.isEditor && !Application.isPlaying) || (!m_controller))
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

    public void SyncToMetaState()
    {
        if (Controller != null)
        {
            Controller.StandardSync <LinkedBool> (this, ref m_info, delegate (LinkedBool lb)
            {
                // The delegate sets val to true on each LinkedBool that StandardSync hands it,
                // which permits emission in that state.
                lb.val = true;
                }
            );
        }
    }

    // we're ignoring this function.
    public void OnMetaStateChange()
    {

    }

    protected IEnumerator Start()
    {
        m_emitter = GetComponent<ParticleEmitter>();

        while (true)
        {
            yield return new WaitForSeconds(Random.Range(m_minDelay, m_maxDelay));

            // Without a controller only the lockout can hold emission back; the state is read here
            // rather than in OnMetaStateChange.
            while (SkippableLockout.Active || (Controller && ! m_info[Controller.State].val))
            {
                yield return new WaitForSeconds(m_missedDelay);
            }
            AudioManager.PlaySFX(m_sfx);
            m_emitter.Emit();
        }
    }
}
