/*
 * Fades a toast's background and text renderers in and out as the Show flag changes. Update moves
 * m_alpha by frame time, enables the renderers while alpha is above zero and tints them, cycling
 * the text colour through a gradient. Animate plays the legacy animation and clears Show early
 * enough for the fade-out to end with the clip.
 */
using UnityEngine;
using System.Collections;

public class ValriliaToast : MonoBehaviour
{
    [SerializeField] protected float m_fadeInTime;
    [SerializeField] protected float m_fadeOutTime;
    [SerializeField] protected float m_fadeDistance;
    [SerializeField] protected Gradient m_textColor;
    [SerializeField] protected float m_textColorPeriod;

    [SerializeField] protected Renderer m_background;
    [SerializeField] protected Renderer[] m_text;

    private bool m_show;
    public bool Show
    {
        get
        {
            return m_show;
        }

        set
        {
            m_show = value;
        }
    }
    
    public void Animate()
    {
        StartCoroutine(_Animate());
    }

    private IEnumerator _Animate()
    {
        Show = true;
        animation.Play();
        // Waiting the clip length minus the fade-out time means a 3 s clip with a 0.5 s fade drops
        // Show at 2.5 s, so the fade-out ends with the clip.
        yield return new WaitForSeconds(animation.clip.length - m_fadeOutTime);
        Show = false;
    }

    private float m_alpha;
    private bool m_fadingIn;
    private bool m_fadingOut;

    private void Update()
    {
        if (Show && !m_fadingIn && !m_fadingOut && m_alpha < 1)
        {
            m_fadingIn = true;
        }

        // Fade-out starts only once alpha is exactly 1, so clearing Show during a fade-in lets
        // that fade-in finish before fading out.
        if (!Show && m_alpha == 1)
        {
            m_fadingOut = true;
        }

        if (m_fadingIn)
        {
            // A zero time jumps straight to full alpha; a 0.5 s fade at 60 fps adds about 0.033
            // per frame, reaching 1 after 0.5 s.
            m_alpha += m_fadeInTime > 0f ? Time.deltaTime / m_fadeInTime : 1;

            if (m_alpha >= 1)
            {
                m_alpha = 1;
                m_fadingIn = false;
            }
        }

        if (m_fadingOut)
        {
            m_alpha -= m_fadeOutTime > 0f ? Time.deltaTime / m_fadeOutTime : 1;

            if (m_alpha <= 0)
            {
                m_alpha = 0;
                m_fadingOut = false;
            }
        }

        if (m_alpha > 0)
        {
            m_background.enabled = true;

            for (int j = 0; j < m_text.Length; j++)
            {
                m_text[j].enabled = true;
            }

            // The background stays mid grey, peaking at half opacity when alpha is 1.
            m_background.material.color = new Color(0.5f, 0.5f, 0.5f, m_alpha * 0.5f);
            // Mathf.Repeat wraps the time into the period so the gradient loops; with period 2 and
            // time 5 it samples 1/2 = 0.5.
            Color color = m_textColor.Evaluate(Mathf.Repeat(Time.time, m_textColorPeriod) / m_textColorPeriod);
            color.a *= m_alpha;
            
            for (int j = 0; j < m_text.Length; j++)
            {
                m_text[j].material.color = color;
            }
        }
        else
        {
            m_background.enabled = false;

            for (int j = 0; j < m_text.Length; j++)
            {
                m_text[j].enabled = false;
            }
        }
    }
}
