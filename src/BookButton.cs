/*
 * Toggles the book when pressed, and steps its own sprite through a sequence in proportion to how
 * far the book is open. It lights glow renderers while an unread journal entry waits with the book
 * closed. It also runs a coroutine that flies a sprite copy of a collected item toward the button,
 * through the instance saved in Awake.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("GUI/Book Button")]
public class BookButton : MonoBehaviour
{
    public float m_bookAnimationSpeed = 2.0f;
    public Renderer[] m_newEntryGlows;
    public AudioClip m_journalItemAdded;

    public float m_attractRate;

    // Indirection to collected immutable sprite set
    public SpriteSequence m_spriteSequence;
    /// <summary>
    /// Set by whichever BookButton runs Awake last; CollectJournalItem requires it to be assigned.
    /// </summary>
    protected static BookButton s_instance;
    protected Sprite m_sprite;
    
    protected float m_animationOpenness = 0.0f;

    /// <summary>
    /// Plays the pickup sound and returns the coroutine, so callers can yield until the fly-in
    /// finishes.
    /// </summary>
    public static Coroutine CollectJournalItem(Transform trans, SpriteUV spriteUV, SpriteMaterial material)
    {
        AudioManager.PlaySFX(s_instance.m_journalItemAdded);
        return s_instance.StartCoroutine(
            s_instance._CollectJournalItem(trans, spriteUV, material));
    }

    protected void Awake()
    {
        s_instance = this;
        m_sprite = GetComponent<Sprite>();
    }

    private void OnButtonPressed()
    {
        if(Book.Exists)
        {
            // Read before toggling, because opening the book clears the new-entry flag.
            bool newEntryWasnt = Book.NewEntry;
            Book.Open = !Book.Open;

            if(Book.Open)
            {
                HintDisplay.Show();
                if(newEntryWasnt)
                    Book.CurrentTab = BookTab.JOURNAL;
            }
            else
            {
                HintDisplay.Hide();
            }
        }
    }
    private void Update()
    {
        if(m_newEntryGlows != null)
        {
            for(int i = 0; i < m_newEntryGlows.Length; ++i)
                m_newEntryGlows[i].enabled = Book.Exists && GameGUIManager.Visible && !Book.Open && Book.NewEntry;
        }

        // Hide sprite when book not found
        if(!Book.Exists)
        {
            if(m_sprite.GetSpriteUV() != null)
                m_sprite.SetSpriteUV(null);

            return;
        }

        // Animate UVs
        m_animationOpenness += (Book.Open ? 1.0f : -1.0f) * m_bookAnimationSpeed * Time.deltaTime;
        m_animationOpenness = Mathf.Clamp01(m_animationOpenness);
        
        int sprId = 0;
        // With 8 sprites, openness 0.5 picks index 4. Openness 1.0 would give index 8, past the
        // end, so it maps to the last sprite.
        if(m_animationOpenness == 1.0f)
            sprId = m_spriteSequence.sprites.Length - 1;
        else
            sprId = (int) (m_animationOpenness * m_spriteSequence.sprites.Length);
        
        m_sprite.SetSpriteUV(m_spriteSequence.sprites[sprId]);
    }

    // Animate a journal entry being read
    // Throw an object with the image toward the book's position slowly

    private IEnumerator _CollectJournalItem(Transform trans, SpriteUV spriteUV, SpriteMaterial material)
    {
        if(trans == null)
        {
            Debug.LogWarning("Can't animate acquisition without transform.");
            yield break;
        }

        // The flying actor copies the source's world position, scale and rotation.
        GameObject o = new GameObject("Journal Pickup Actor", typeof(Sprite));
        Sprite s = o.GetComponent<Sprite>();

        s.SpriteMaterial = material;
        s.SetSpriteUV(spriteUV);
        s.transform.position = trans.position;
        s.transform.localScale = trans.lossyScale;
        s.transform.eulerAngles = trans.eulerAngles;
        Vector3 startScale = o.transform.localScale;
        Vector3 endScale = startScale * 0.4f;

        Vector3 start = o.transform.position;
        // The start depth is set 20 units below the button's z before measuring the flight
        // distance.
        start.z = transform.position.z - 20;
        float distance = (start - transform.position).magnitude;
        // For example, a distance of 100 at m_attractRate 50 gives a two-second flight.
        float duration = distance / m_attractRate;
        
        float timer = 0.0f;
        while(timer < duration)
        {
            // If the actor has been destroyed elsewhere, the flight stops early and skips to the
            // button animation.
            if(!o) // Our actor was destroyed?
                break;
            
            float normTime = timer / duration;
            // The target is re-read each frame, so the actor follows the button if it moves;
            // SmoothStep eases the start and end of the flight.
            o.transform.position = Vector3.Lerp(start, transform.position, Mathf.SmoothStep(0.0f, 1.0f, normTime));
            o.transform.localScale = Vector3.Lerp(startScale, endScale, Mathf.SmoothStep(0.0f, 1.0f, normTime));

            yield return 1;
            timer += Time.deltaTime;
        }
        
        if(o)
            Destroy(o);
        
        // Play animation
        if(animation)
            animation.Play();
        
        yield break;
    }
}
