/*
 * Plays the object's animation at random intervals, but only while no skippable lockout is active,
 * the controller's current meta state allows it, and the current location starts with none of the
 * excluded prefixes. The meta-state controller is found from the transform and cached.
 * SyncToMetaState keeps m_info in step with the controller so that Start can index it by
 * Controller.State.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

[AddComponentMenu("Audio/Periodic Animation")]
public class PeriodicAnimation : MonoBehaviour, IMetaStateControlled
{
    public float m_minSeconds = 240f;
    public float m_maxSeconds = 300f;
    public float m_missedDelay = 15;
    
    public string[] m_excludeNodesByPrefix;

    [HideInInspector]
    public LinkedBool[] m_info;
    protected MetaState m_controller;
    public MetaState Controller
    {
        get
        {
            if (Application.isEditor && !Application.isPlaying || !m_controller)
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
            // The delegate sets each flag it is given to true, so synced states allow the
            // animation by default.
            Controller.StandardSync(this, ref m_info, delegate(LinkedBool lb)
            {
                lb.val = true;
            });
        }
    }
    public void OnMetaStateChange()
    {
    }


    protected IEnumerator Start()
    {
        while (true)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(m_minSeconds, m_maxSeconds));
            // While blocked, the check repeats every m_missedDelay seconds instead of drawing a
            // new random wait, and prefix matching ignores case.
            while (SkippableLockout.Active || (Controller && !m_info[Controller.State].val) ||
                    Array.Exists(m_excludeNodesByPrefix,
                        delegate(string prefix)
                            {
                                return StateManager.CurrentLocationVar().Value.ToLower().StartsWith(prefix.ToLower());
                            }))
            {
                yield return new WaitForSeconds(m_missedDelay);
            }
            animation.Play();
            // Waiting out the clip means the next random delay, 240 to 300 seconds by default,
            // starts only after playback ends.
            yield return new WaitForSeconds(animation.clip.length);
        }
    }
}
