/*
 * Shows the current challenge task as text and fades it in from transparent whenever the task
 * changes; while the game GUI is hidden, the text is cleared.
 */
using UnityEngine;
using System.Collections;




[AddComponentMenu("GUI/Task Display")]
public class TaskDisplay : GameGUIItem
{
	public TextMesh m_text;
	public float m_fadeTime;
	public Animation m_animation;

    protected bool m_fadingOut = false;
    protected string m_newText;
    protected Color m_colour;

    /// <summary>
    /// Stores the material's starting colour as the target colour that each fade ends on.
    /// </summary>
    protected void Start()
    {
        m_colour = renderer.material.color;
    }

    protected override void Update()
    {
        string challenge = GameGUIManager.Visible ? ChallengeGraph.GetChallenge().Task : string.Empty;
        // A change starts a new fade coroutine, so several fades can overlap.
        if(challenge != m_newText)
        {
            m_newText = challenge;

            StartCoroutine(FadeToText(challenge));
        }
    }

    protected IEnumerator FadeToText(string text)
    {
        if (m_fadingOut)
            yield break;

        Color downColour = Color.clear;
        Color upColour = m_colour;

        if(m_animation != null && text != string.Empty)
        {
            Debug.Log("playing!");
            m_animation.Play();
        }

        m_text.text = m_newText;

        float t = 0;

        while(t < m_fadeTime)
        {
            // A newer fade has replaced the text, so this older coroutine stops and leaves the
            // colour to the newer one.
            if (m_text.text != m_newText)
                yield break;

            // With a fade time of 1 and t = 0.5, the colour is halfway between fully transparent
            // black and the stored colour.
            renderer.material.color = Color.Lerp(downColour, upColour, t / m_fadeTime);
            yield return 0;

            t += Time.deltaTime;
        }

        renderer.material.color = m_colour;
    }
}
