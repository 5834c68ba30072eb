/*
 * Plays a SpriteSequence on the Sprite of the same object by stepping through its frames, starting
 * a crossfade to each one, optionally moving the object by per-frame offsets, and repeating when
 * looping. Play and PlayBackwards each run a coroutine that takes a new id, and Stop or a newer
 * playback changes that id so the running loop exits at its next check.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Essentially transfers material toggling to a function call, with optional looping.
/// </summary>
[AddComponentMenu("Game Building/Sprite Animation")]
[RequireComponent(typeof(Sprite))]
public class SpriteAnimation
    : MonoBehaviour
{
    /// <summary>
    /// A separate counter from Sprite's, so it cancels only this component's playback loops;
    /// Sprite's own counter cancels fades.
    /// </summary>
    protected int m_currentCoroutineID = 0;
    protected int GetNewCoroutineID()
    {
        return ++m_currentCoroutineID;
    }
    protected int CurrentCoroutineID
    {
        get
        {
            return m_currentCoroutineID;
        }
    }

    public SpriteSequence m_sequence;
    public float m_secondsPerFrame = 0.5f;
    public float m_fadingFactor = 0.5f;
    public bool m_playOnAwake;
    public bool m_loop;
    public bool m_useOffsets;
    protected bool m_playing;

    /// <summary>
    /// A looping run includes the wrap from the last frame back to the first, so it has one more
    /// interval: 5 frames at 0.5 s give 2.5 s looping and 2.0 s otherwise.
    /// </summary>
    public float Duration
    {
        get
        {
            if (m_loop)
            {
                return m_secondsPerFrame * m_sequence.sprites.Length;
            }
            else
            {
                return m_secondsPerFrame * (m_sequence.sprites.Length - 1);
            }
        }
    }

    protected void Awake()
    {
        if (m_playOnAwake)
        {
            Play();
        }
    }

    public Coroutine Play()
    {
        return StartCoroutine(_Play());
    }
    protected IEnumerator _Play()
    {
        int id = GetNewCoroutineID();
        Sprite sprite = GetComponent<Sprite>();
        // The first frame is shown at once with no fade; each later frame starts a fade of
        // m_secondsPerFrame * m_fadingFactor (0.5 * 0.5 = 0.25 s by default), then waits the full
        // frame time.
        sprite.SetSpriteUV(m_sequence.sprites[0]);
        m_playing = true;
        int i = 1;
        // Later passes restart at index 0, so the fade from the last frame back to the first is
        // included.
        do
        {
            while (i < m_sequence.sprites.Length)
            {
                if (m_useOffsets)
                {
                    transform.localPosition = new Vector3(m_sequence.offsets[i].x, m_sequence.offsets[i].y, transform.localPosition.z);
                }
                sprite.FadeToSpriteUV(m_sequence.sprites[i], m_secondsPerFrame * m_fadingFactor);
                float endTime = Time.time + m_secondsPerFrame;
                // Only true when m_secondsPerFrame is zero or negative; one frame is still yielded
                // so each step takes at least a frame.
                if (endTime<=Time.time)
                {
                    yield return 1;
                    if (id!=CurrentCoroutineID)
                    {
                        yield break;
                    }
                }
                else
                {
                    while (Time.time < endTime && id == CurrentCoroutineID)
                    {
                        yield return 1;
                    }
                    if (id!=CurrentCoroutineID)
                    {
                        yield break;
                    }
                }
                ++i;
            }
            i = 0;
        }
        while (m_loop);
        // Cleared only when a non-looping run ends; a looping run leaves it true until Stop.
        m_playing = false;
    }

    public Coroutine PlayBackwards()
    {
        return StartCoroutine(_PlayBackwards());
    }
    protected IEnumerator _PlayBackwards()
    {
        int id = GetNewCoroutineID();
        Sprite sprite = GetComponent<Sprite>();
        sprite.SetSpriteUV(m_sequence.sprites[m_sequence.sprites.Length-1]);
        m_playing = true;
        // Starts at the second-to-last frame because the last is shown at once; later passes
        // restart at the last frame.
        int i = m_sequence.sprites.Length-2;
        do
        {
            while (i >= 0)
            {
                if (m_useOffsets)
                {
                    transform.localPosition = new Vector3(m_sequence.offsets[i].x, m_sequence.offsets[i].y, transform.localPosition.z);
                }
                sprite.FadeToSpriteUV(m_sequence.sprites[i], m_secondsPerFrame * m_fadingFactor);
                float endTime = Time.time + m_secondsPerFrame;
                while (Time.time < endTime && id == CurrentCoroutineID)
                {
                    yield return 1;
                }
                if (id!=CurrentCoroutineID)
                {
                    yield break;
                }
                --i;
            }
            i = m_sequence.sprites.Length-1;
        }
        while (m_loop);
        m_playing = false;
    }
    
    /// <summary>
    /// Cancels any running playback and, if one is marked playing, jumps without a fade to the last
    /// frame and its offset, whichever direction was playing.
    /// </summary>
    public void Stop()
    {
        GetNewCoroutineID();
        if (m_playing)
        {
            GetComponent<Sprite>().SetSpriteUV(m_sequence.sprites[m_sequence.sprites.Length-1]);
            if (m_useOffsets)
            {
                transform.localPosition = new Vector3(m_sequence.offsets[m_sequence.offsets.Length-1].x, m_sequence.offsets[m_sequence.offsets.Length-1].y, transform.localPosition.z);
            }
            m_playing = false;
        }
    }
}
