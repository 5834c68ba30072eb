/*
 * A static front end to a single hint panel: the instance that wakes last is kept, challenge-graph
 * hints set CurrentChallenge, and Show and Hide play the open, new or close animation. The panel
 * starts inactive and is turned off whenever the game GUI is hidden.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("GUI/Hint Display")]
public class HintDisplay : MonoBehaviour
{
    public static ChallengeNode CurrentChallenge { get; set; }

    public static HintDisplay m_instance;
    public GameObject m_hintElements;
    public PixelCorrectSpriteText m_hintText;

    public Animation m_anim;
    public AnimationClip m_newAnimClip;
    public AnimationClip m_openAnimClip;
    public AnimationClip m_closeAnimClip;

    public static void Show()
    {
        // A completed challenge is dropped so that no hint is shown for it.
        if(CurrentChallenge != null && CurrentChallenge.Complete)
            CurrentChallenge = null;

        if(CurrentChallenge != null && !m_instance.m_hintElements.activeSelf)
        {
            m_instance.m_hintElements.SetActive(true);
            // Plays the open clip when the same hint is shown again, and the new clip when the
            // text has changed.
            m_instance.m_anim.clip = (m_instance.m_hintText.Text == CurrentChallenge.Hint) ? 
                m_instance.m_openAnimClip : m_instance.m_newAnimClip;
            m_instance.m_anim.Play();

            m_instance.m_hintText.Text = CurrentChallenge.Hint;
        }
    }

    public static void Hide()
    {
        m_instance.m_anim.clip = m_instance.m_closeAnimClip;
        m_instance.m_anim.Play();
        // Turning the panel off waits the close clip's length so that the animation can finish.
        m_instance.StartCoroutine(m_instance.DelayDisable(m_instance.m_closeAnimClip.length));
    }

    public IEnumerator DelayDisable(float delay)
    {
        yield return new WaitForSeconds(delay);
        m_hintElements.SetActive(false);
    }

    protected void Awake()
    {
        m_instance = this;
        m_hintElements.SetActive(false);
    }

    void Start()
    {
        HintStatus.OnChallengeGraphHint += OnChallengeGraphHint;
    }

    void OnDestroy()
    {
        HintStatus.OnChallengeGraphHint -= OnChallengeGraphHint;        
    }

    void OnChallengeGraphHint(ChallengeNode cNode)
    {
        CurrentChallenge = cNode;
    }

    private void Update()
    {
        if(!GameGUIManager.Visible && m_hintElements.activeSelf)
            m_hintElements.SetActive(false);
    }
}
