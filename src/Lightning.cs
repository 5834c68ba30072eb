/*
 * Produces lightning flashes while the control state is active. A self-rescheduling DelayedFlash
 * coroutine calls Flash after a random wait between m_minDelay and m_maxDelay. With a
 * ParticleSystem attached, Flash plays it; otherwise it shows the renderer, sub-renderers and
 * light at full strength and starts FadeOut. Each FadeOut carries an ID from GetNewCoroutineID, so
 * a newer flash makes the older fade stop without touching the visuals it now owns.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Generates a semi-random storm-like effect given the activation of control state.
/// </summary>
[AddComponentMenu("Effects/Lightning")]
public class Lightning : MetaStateActivated
{
    public AudioClip[] m_thunderSFX;
    public Renderer[] m_subRenderers;
    public Light m_light;

    protected int m_currentID;
    protected float m_lastFlashTime;
    protected ParticleSystem m_particles;

    public float m_minDelay = 2f;
    public float m_maxDelay = 8f;

    public float m_fadeTime = 0.5f;

    public bool m_autoFlash = true;

    public void Flash()
    {
        // Recorded so that DelayedFlash skips an automatic flash that would come m_minDelay or
        // less after the previous one, including one from a direct call to Flash.
        m_lastFlashTime = Time.time;

        AudioManager.PlaySFX(m_thunderSFX, true);
        // We are using mesh flash mode
        if (m_particles == null)
        {
            var c = renderer.material.color;
            // Mesh mode starts every flash at half alpha, and FadeOut scales down from this same
            // 0.5.
            c.a = 0.5f;
            renderer.material.color = c;

            renderer.enabled = true;
            foreach (var sm in m_subRenderers)
            {
                sm.material.color = c;
                sm.enabled = true;
            }
            if (m_light)
            {
                m_light.intensity = 8;
            }
            StartCoroutine(FadeOut(GetNewCoroutineID()));
        }
        else
            m_particles.Play();
    }

    protected void Awake()
    {
        m_particles = GetComponent<ParticleSystem>();
        // Without a ParticleSystem the meshes start hidden; Flash shows them and FadeOut hides
        // them again.
        if (m_particles == null)
        {
            renderer.enabled = false;
            foreach (var r in m_subRenderers)
            {
                r.enabled = false;
            }
        }
    }

    protected override void Start()
    {
        base.Start();

        if (Active)
        {
            StartCoroutine(DelayedFlash(Random.Range(m_minDelay, m_maxDelay)));
        }
    }

    protected override void Activate()
    {
        StartCoroutine(DelayedFlash(Random.Range(m_minDelay, m_maxDelay)));
    }

    protected IEnumerator DelayedFlash(float seconds)
    {
        yield return new WaitForSeconds(seconds);

        if (Active)
        {
            if (m_autoFlash && Time.time - m_lastFlashTime > m_minDelay)
            {
                Flash();
            }
            yield return new WaitForSeconds(m_fadeTime);

            StartCoroutine(DelayedFlash(Random.Range(m_minDelay, m_maxDelay)));
        }
    }

    protected IEnumerator FadeOut(int id)
    {
        var t = 0f;
        while (t < m_fadeTime)
        {
            var c = renderer.material.color;
            // Alpha and light intensity fall linearly to zero; with m_fadeTime 0.5 and t = 0.25,
            // alpha is 0.25 and intensity is 4.
            c.a = 0.5f * (1 - t / m_fadeTime);
            renderer.material.color = c;
            foreach (var sm in m_subRenderers)
            {
                sm.material.color = c;
            }
            if (m_light)
            {
                m_light.intensity = 8 * (1 - t / m_fadeTime);
            }
            yield return 1;
            // A later Flash has raised m_currentID, so this fade quits at once and leaves the
            // renderers enabled for the newer fade to finish and hide.
            if (m_currentID == id)
            {
                t += Time.deltaTime;
            }
            else
            {
                yield break;
            }
        }
        renderer.enabled = false;
        foreach (var sm in m_subRenderers)
        {
            sm.enabled = false;
        }
        if (m_light)
        {
            m_light.intensity = 0;
        }
    }

    protected int GetNewCoroutineID()
    {
        return ++m_currentID;
    }
}
