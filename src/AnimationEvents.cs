/*
 * Receives Unity animation events by method name and turns each one into an action. It can play
 * named or all particle systems, emitters and sprite animations, play clips and subtitles, start
 * action queues by index, or load a node with or without a white fade. The inspector arrays hold
 * the targets that the name and index lookups search.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Coordinates animation events, like turning on particle systems, playing audio, and chaining animation
/// together.
/// </summary>
[AddComponentMenu("Miscellaneous/Animation Utils/Animation Events")]
public class AnimationEvents : MonoBehaviour
{
    public ParticleSystem[] m_particleSystems;
    public ParticleEmitter[] m_particleEmitters;
    public SpriteAnimation[] m_spriteAnimations;
    public ActionQueue[] m_actionQueues;
    public AudioClip[] m_audioClips;

    private IEnumerator WhiteOutToNode(string sceneName)
    {
        // Keeps this object alive through the node load so the coroutine can run the fade back in;
        // the final Destroy removes it once that fade ends.
        DontDestroyOnLoad(this);
        // The lockout count is raised only while fading out and loading, and is lowered before
        // fading back in.
        SkippableLockout.Add();
        yield return FullscreenFader.FadeToWhite();
        Node.LoadNode(sceneName);
        SkippableLockout.Subtract();
        yield return FullscreenFader.FadeFromWhite();
        Destroy(gameObject);
        yield break;
    }

    // Alternative that loads the node instantly, without fading to white.
    private void JumpToNode(string sceneName)
    {
        SkippableLockout.Add();
        Node.LoadNode(sceneName);
        SkippableLockout.Subtract();
        // Removes the whole game object after the load, like the faded path does.
        Destroy(gameObject);
    }

    private void PlaySubtitle(AnimationEvent ae) {
        // The cast expects the event's object parameter to be a SubtitledAudio, and any other
        // asset type makes it throw.
        SubtitledAudio sa = (SubtitledAudio)ae.objectReferenceParameter;
        Subtitles.PlaySubtitle(sa);
    }
    private void PlaySFX(AnimationEvent ae) {
        AudioClip ac = (AudioClip)ae.objectReferenceParameter;
        AudioManager.PlaySFX(ac, true);
    }
    // Animation events are by value, and are therefore limited to float, int, or string...
    private void FireNumberedAQ(int i) {
        // The event's int indexes m_actionQueues, so with three queues i = 3 only logs. Queues
        // that need a profile lock are logged and never started from here.
        if (i<m_actionQueues.Length) {
            if (m_actionQueues[i].RequiresProfileLock) {
                Debug.Log("AnimationEvents.FireNumberedAQ cannot fire Action Queues that change data.");
            }
            else {
                m_actionQueues[i].StartActionQueue();
            }
        }
        else {
            Debug.Log("Tried to play Action Queue #"+i+", but array length is "+m_actionQueues.Length);
        }
    }
    private void PlayRandomClip()
    {
        // Passes the whole clip array in one call rather than choosing a clip here.
        AudioManager.PlaySFX(m_audioClips, true);
    }
    private void FireParticleEmitter(AnimationEvent ae)
    {
        // Matches emitters by name against the event's string. Every emitter with that name emits,
        // and if none match nothing happens.
        foreach (ParticleEmitter pe in m_particleEmitters) {
            if (pe.name==ae.stringParameter) {
                pe.Emit();
            }
        }
    }
    private void FireAllParticleEmitter(AnimationEvent ae)
    {
        // Unlike the named lookup, this searches children at call time and ignores both
        // m_particleEmitters and the event's parameters.
        ParticleEmitter[] pes = GetComponentsInChildren<ParticleEmitter>();
        for (int i = 0; i < pes.Length; ++i)
        {
            pes[i].Emit();
        }
    }
    private void PlayParticleSystem(AnimationEvent ae)
    {
        foreach (ParticleSystem ps in m_particleSystems) {
            if (ps.name==ae.stringParameter) {
                ps.Play();
            }
        }
    }
    private void PlayAllParticleSystems(AnimationEvent ae)
    {
        // Plays every assigned system and ignores the event's string.
        foreach (ParticleSystem ps in m_particleSystems) {
            ps.Play();
        }
    }
    private void StartAllSpriteAnimations(AnimationEvent ae)
    {
        // Found among children at call time, as in FireAllParticleEmitter, rather than taken from
        // m_spriteAnimations.
        SpriteAnimation[] sas = GetComponentsInChildren<SpriteAnimation>();
        for (int i = 0; i < sas.Length; ++i)
        {
            sas[i].Play();
        }
    }
    private void StartSpriteSequence(AnimationEvent ae)
    {
        // Plays every entry in m_spriteAnimations whose name equals the event string.
        foreach (SpriteAnimation sa in m_spriteAnimations) {
            if (sa.name==ae.stringParameter) {
                sa.Play();
            }
        }
    }
}
