/*
 * Runs a timed sequence: every animation starts at once, the sound plays at 0.5 s, alternate
 * graphics switch on at 1.5 s, and the sequence ends at 3 s. Play returns the Coroutine so callers
 * can yield on it.
 */
using UnityEngine;
using System.Collections;

public class MojoModeEffect : MonoBehaviour {
    [SerializeField]
    protected Animation[] m_animations;

    [SerializeField]
    protected AudioClip m_sfx;

    public Coroutine Play() {
        return StartCoroutine(_Play());
    }

    private IEnumerator _Play() {
        foreach (Animation anim in m_animations) {
            anim.Play();
        }

        yield return new WaitForSeconds(0.5f);

        AudioManager.PlaySFX(m_sfx);

        yield return new WaitForSeconds(1f);

        MojoGraphics.UseAltGraphics = true;

        yield return new WaitForSeconds(1.5f);
    }
}
