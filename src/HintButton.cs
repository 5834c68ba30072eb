/*
 * Pressing notifies HintStatus and plays an optional sound; each frame, Update moves a meter
 * toward the hint fullness and picks label text by hint mode, and DisplayText fades the labels out
 * and back in to swap the text.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("GUI/Hint Button")]
public class HintButton : Button3D
{
    [SerializeField]
    protected ParamAnimation m_paramAnimation;

    [SerializeField]
    protected SpriteText[] m_label;
    [SerializeField]
    protected float m_textTransitionTime = 0.25f;

    [SerializeField]
    protected float m_drainTime = 1.0f;

    [SerializeField]
    protected TaggedText m_hintText;
    [SerializeField]
    protected TaggedText m_skipText;
    [SerializeField]
    protected TaggedText m_skipChargingText;

    [SerializeField]
    protected AudioClip m_clickedSound;

    /// <summary>
    /// This is the meter value shown on screen; it jumps up to the real fullness at once but drains
    /// down gradually.
    /// </summary>
    protected float displayedFullness = 0.0f;
    protected string m_fadingTo;

    private void OnButtonPressed()
    {
        HintStatus.PressedHintButton();
        if (m_clickedSound != null)
        {
            AudioManager.PlaySFX(m_clickedSound);
        }
    }

    protected string DisplayText
    {
        set
        {
            // Skips starting a fade when the first label already shows the text or a fade to it
            // has begun, so setting this every frame does not restart the coroutine.
            if(m_label[0].Text != value && m_fadingTo != value)
                StartCoroutine(FadeToText(m_fadingTo = value));
        }
    }

    protected IEnumerator FadeToText(string value)
    {
        // Alpha drops by Time.deltaTime / m_textTransitionTime each frame; at 0.25 seconds and 60
        // fps this takes about 15 frames.
        for(float t = 1.0f; t >= 0.0f; t -= Time.deltaTime / m_textTransitionTime)
        {
            SetTextAlpha(t);
            yield return 1;
        }

        for(int i = 0; i < m_label.Length; ++i )
            m_label[i].Text = value;

        for(float t = 0.0f; t <= 1.0f; t += Time.deltaTime / m_textTransitionTime)
        {
            SetTextAlpha(t);
            yield return 1;
        }

        // Forces full opacity, since the loop can stop with alpha just below 1.
        SetTextAlpha(1.0f);
    }

    protected void SetTextAlpha(float a)
    {
        for(int i = 0; i < m_label.Length; ++i )
        {
            Color label_color = m_label[i].renderer.material.color;
            label_color.a = a;
            m_label[i].renderer.material.color = label_color;
        }
    }

    protected override void Update()
    {
        base.Update();

        // The labels follow the game GUI's visibility every frame.
        for(int i = 0; i < m_label.Length; ++i )
            m_label[i].renderer.enabled = GameGUIManager.Visible;

        // Fill meter
        if(displayedFullness <= HintStatus.Fullness)
        {
            displayedFullness = HintStatus.Fullness;
        }
        else
        {
            // Drains at 1 / m_drainTime per second; with a drain time of 1, falling from 1.0 to
            // 0.4 takes 0.6 seconds.
            displayedFullness -= Time.deltaTime / m_drainTime;
        }
        m_paramAnimation.Position = displayedFullness;

        // Check display mode
        HintMode mode = HintStatus.DetectCurrentMode();
        if(mode == HintMode.HINT)
        {
            // In hint mode, text appears only when the meter is full; otherwise the label fades to
            // null.
            if(HintStatus.Fullness >= 1.0f)
                DisplayText = Stringx.InterpretEscapeStrings(LocalText.Get(Stringx.InterpretEscapeStrings(m_hintText.text)));
            else
                DisplayText = null;
                
        }
        else if(mode == HintMode.CANTSKIP)
        {
            DisplayText = Stringx.InterpretEscapeStrings(LocalText.Get(Stringx.InterpretEscapeStrings(m_skipChargingText.text)));
        }
        else if(mode == HintMode.SKIP)
        {
            DisplayText = Stringx.InterpretEscapeStrings(LocalText.Get(Stringx.InterpretEscapeStrings(m_skipText.text)));
        }
    }
}
