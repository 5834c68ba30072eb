/*
 * Plays a sequence that shows queued trophies one by one, then returns the zoomup to its closed
 * state. PresentTrophyAtEndOfLevel queues indices, and PresentTrophies runs the coroutine only
 * when the queue holds any. For each trophy, the coroutine plays particles, shows the toast with
 * the award text and fades the large sprite to that trophy. It then waits for the continue
 * collider to clear Wait, and flies the sprite into its case slot. Each queued index is used
 * directly into m_awardText, m_progressText, m_trophyCaseSprites, m_trophyUVs and
 * m_particleGroups, so the index must be valid in every array.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ValriliaTrophyPresenter : MonoBehaviour
{
    [SerializeField] protected Zoomup m_zoomup;
    [SerializeField] protected ValriliaToast m_toast;
    [SerializeField] protected SpriteText m_textDisplay;
    [SerializeField] protected TaggedText[] m_awardText;
    [SerializeField] protected TaggedText[] m_progressText;
    [SerializeField] protected Sprite m_trophySprite;
    [SerializeField] protected Sprite[] m_trophyCaseSprites;
    [SerializeField] protected SpriteUV[] m_trophyUVs;
    [SerializeField] protected ParticleSystemGroup[] m_particleGroups;
    [SerializeField] protected GameObject m_continueCollider;
    [SerializeField] protected SubtitledAudio m_rewardSubtitle;
    [SerializeField] protected TaggedText m_conceptUnlockedText;

    /// <summary>
    /// Indices are kept in the order queued, duplicates included; the list is cleared only near the
    /// end of the coroutine.
    /// </summary>
    private List<int> m_trophiesToPresent = new List<int>();

    private bool m_wait;
    public bool Wait
    {
        get
        {
            return m_wait;
        }
        set
        {
            m_wait = value;

            // The collider sits on its default layer while waiting and on the ignore layer
            // otherwise, so it only takes clicks during a pause.
            Layer.SetLayerRecursive(m_continueCollider, value ? Layer.GetDefault(m_continueCollider) : Layer.GetIgnore(m_continueCollider));
        }
    }

    public void PresentTrophyAtEndOfLevel(int trophy)
    {
        m_trophiesToPresent.Add(trophy);
    }

    public SpriteUV SmallTrophySpriteUV(int trophy)
    {
        return m_trophyCaseSprites[trophy].m_spriteUV;
    }

    /// <summary>
    /// Returns null when nothing is queued; yielding a null in Unity just waits one frame, so
    /// callers can yield the result either way.
    /// </summary>
    public Coroutine PresentTrophies()
    {
        if (m_trophiesToPresent.Count > 0)
        {
            return StartCoroutine(_PresentTrophies());
        }

        return null;
    }

    private void Start()
    {
        Wait = false;
    }

    private IEnumerator _PresentTrophies()
    {
        // The case slots are hidden first so each reappears only when its trophy lands there.
        foreach (int trophy in m_trophiesToPresent)
        {
            m_trophyCaseSprites[trophy].gameObject.SetActive(false);
        }
        yield return m_zoomup.Open();

        Subtitles.PlaySubtitle(m_rewardSubtitle);

        for (int i = 0; i < m_trophiesToPresent.Count; i++)
        {
            int trophy = m_trophiesToPresent[i];
            m_particleGroups[trophy].Play();
            m_toast.Show = true;
            m_textDisplay.Text = LocalText.Get(Stringx.InterpretEscapeStrings(m_awardText[trophy].text));
            yield return m_trophySprite.FadeToSpriteUV(m_trophyUVs[trophy], 0.5f);
            Wait = true;
            while (Wait)
            {
                yield return 0;
            }
            m_toast.Show = false;
            m_particleGroups[trophy].Stop();
            // The scale is the case size over the large sprite size; a 32-unit slot against a
            // 128-unit sprite gives 0.25.
            Vector3 targetScale = new Vector3(m_trophyCaseSprites[trophy].m_spriteUV.size.x / m_trophySprite.m_spriteUV.size.x, m_trophyCaseSprites[trophy].m_spriteUV.size.y / m_trophySprite.m_spriteUV.size.y, 1.0f);
            Vector3 startPosition = m_trophySprite.transform.position;
            Vector3 endPosition = m_trophyCaseSprites[trophy].transform.position;
            // The sprite's own depth is kept so the move changes only x and y.
            endPosition.z = startPosition.z;
            // t advances by real frame time, so the flight takes about one second and may stop
            // just short of lerp 1; the sprite is reset right after.
            for (float t = 0.0f; t < 1.0f; t += Time.deltaTime)
            {
                float lerp = Mathfx.SmoothStep01(t / 1.0f);
                m_trophySprite.transform.localScale = Vector3.Lerp(Vector3.one, targetScale, lerp);
                m_trophySprite.transform.position = Vector3.Lerp(startPosition, endPosition, lerp);
                yield return 0;
            }
            m_trophyCaseSprites[trophy].gameObject.SetActive(true);
            m_trophySprite.SetSpriteUV(null);
            m_trophySprite.transform.localScale = Vector3.one;
            m_trophySprite.transform.position = startPosition;
            // There is a 1.5 s pause between trophies, but none after the last one.
            if (i < m_trophiesToPresent.Count - 1)
            {
                yield return new WaitForSeconds(1.5f);
            }
        }

        m_toast.Show = true;
        m_textDisplay.Text = LocalText.Get(Stringx.InterpretEscapeStrings(m_conceptUnlockedText.text));
        yield return new WaitForSeconds(3.0f);
        m_toast.Show = false;
        yield return new WaitForSeconds(0.3f);
        m_toast.Show = true;
        // Only the last queued trophy's progress text is shown, whatever came before it.
        m_textDisplay.Text = LocalText.Get(Stringx.InterpretEscapeStrings(m_progressText[m_trophiesToPresent[m_trophiesToPresent.Count - 1]].text));
        yield return new WaitForSeconds(3.0f);
        m_toast.Show = false;
        // The queue is emptied before the close, so a later PresentTrophies call returns null
        // unless new trophies are queued.
        m_trophiesToPresent.Clear();
        
        yield return m_zoomup.Close();
    }
}
