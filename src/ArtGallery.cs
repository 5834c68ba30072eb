/*
 * Runs a trophy gallery screen. One instance registers itself in Awake, and static entry points
 * use it to grow a chosen trophy from its small icon into a large centred sprite over a dimming
 * black overlay. They then fill a row of concept-art thumbnails for that trophy, while a locked
 * trophy fades in an unlock toast instead. Opening a thumbnail switches to a large view of its
 * texture, where Next and Prev step through thumbnails and roll over into the neighbouring trophy.
 * m_currentTrophy, m_showingLarge and m_currentThumbnail are the shared state the paging
 * properties read, and SetShowButtons refreshes the page buttons after each change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ArtGallery : MonoBehaviour
{
    [SerializeField] protected Sprite           m_largeTrophySprite;
    [SerializeField] protected SpriteUV[]       m_largeTrophyUVs;
    [SerializeField] protected Sprite[]         m_smallTrophies;
    /// <summary>
    /// Indexed by trophy, like m_largeTrophyUVs, m_smallTrophies and m_unlockText; a true Value
    /// shows the trophy and its art, a false one shows the unlock toast instead.
    /// </summary>
    [SerializeField] protected StateBool[]      m_trophyVars;

    [SerializeField] protected GameObject       m_black;

    [SerializeField] protected AudioSource      m_projectorSfx;
    [SerializeField] protected Renderer         m_projectorGlow;

    [SerializeField] protected ArtGalleryThumbnail[]
                                                m_thumbnails;

    [SerializeField] protected GameObject       m_largeView;
    [SerializeField] protected GameObject       m_largeViewMesh;

    [SerializeField] protected Sprite           m_pageLeftButton;
    [SerializeField] protected Sprite           m_pageRightButton;
    [SerializeField] protected Sprite           m_pageDownButton;
    [SerializeField] protected Sprite           m_largePageLeftButton;
    [SerializeField] protected Sprite           m_largePageRightButton;
    [SerializeField] protected Sprite           m_largePageDownButton;
    [SerializeField] protected SpriteUV         m_pageLeftUV;
    [SerializeField] protected SpriteUV         m_pageRightUV;
    [SerializeField] protected SpriteUV         m_pageDownUV;

    [SerializeField] protected ValriliaToast         m_unlockToast;
    [SerializeField] protected SpriteText       m_unlockToastText;
    [SerializeField] protected TaggedText[]     m_unlockText;
    
    /// <summary>
    /// Set in Awake; every static method dereferences it, so none may run before this component has
    /// awoken.
    /// </summary>
    static protected ArtGallery m_instance;
    protected bool  m_showingLarge;
    /// <summary>
    /// -1 means no trophy is open; _HideTrophy restores it after each hide.
    /// </summary>
    protected int   m_currentTrophy = -1;
    protected int   m_currentThumbnail;

    /// <summary>
    /// Opens the large view on a thumbnail slot and sizes the mesh at one unit per texture pixel,
    /// so a 1024x768 texture gives scale (1024, 768, 1). The slot must already hold a texture from
    /// Show, since tex is used directly.
    /// </summary>
    static public void ShowLarge(int index)
    {
        m_instance.m_currentThumbnail = index;

        m_instance.m_showingLarge = true;
        m_instance.m_largeView.SetActive(true);
        Texture2D tex = m_instance.m_thumbnails[index].Texture;
        m_instance.m_largeViewMesh.transform.localScale = new Vector3(tex.width, tex.height, 1);
        m_instance.m_largeViewMesh.renderer.material.mainTexture = tex;
        
        // Buttons switch at once, and CanPrev and CanNext now apply the thumbnail rules because
        // m_showingLarge is already true.
        m_instance.SetShowButtons(true, true);
    }

    static public void Next()
    {
        if (m_instance.m_showingLarge)
        {
            // At the last thumbnail, the trophy behind the large view is swapped without
            // animation, and the view opens on the first thumbnail of the next trophy.
            if (m_instance.m_currentThumbnail == m_instance.m_thumbnails.Length - 1)
            {
                m_instance.ShowTrophyBackground(m_instance.m_currentTrophy + 1);
                ShowLarge(0);
            }
            else
            {
                ShowLarge(m_instance.m_currentThumbnail + 1);
            }
        }
        else
        {
            // Outside the large view, paging moves whole trophies with the full hide and show
            // animation.
            ShowTrophy(m_instance.m_currentTrophy + 1);
        }
    }

    public bool CanNext
    {
        get
        {
            if (m_showingLarge)
            {
                // In the large view, paging right is possible while thumbnails remain, or at the
                // last one if a following trophy exists and its flag is true.
                return m_currentThumbnail < m_thumbnails.Length - 1
                        || (m_currentTrophy < m_trophyVars.Length - 1
                            && m_trophyVars[m_currentTrophy + 1].Value);
            }
            else
            {
                // Outside the large view, this needs a following trophy and a true flag on the
                // current trophy itself.
                return m_currentTrophy < m_trophyVars.Length - 1
                        && m_trophyVars[m_currentTrophy].Value;
            }
        }
    }
    public bool CanPrev
    {
        get
        {
            if (m_showingLarge)
            {
                return m_currentThumbnail > 0 || (m_currentTrophy > 0
                    && m_trophyVars[m_currentTrophy - 1].Value);
            }
            else
            {
                return m_currentTrophy > 0 && m_trophyVars[m_currentTrophy - 1].Value;
            }
        }
    }

    static public void Prev()
    {
        if (m_instance.m_showingLarge)
        {
            // Mirror of Next: at the first thumbnail, step back to the previous trophy and open
            // its last thumbnail.
            if (m_instance.m_currentThumbnail == 0)
            {
                m_instance.ShowTrophyBackground(m_instance.m_currentTrophy - 1);
                ShowLarge(m_instance.m_thumbnails.Length - 1);
            }
            else
            {
                ShowLarge(m_instance.m_currentThumbnail - 1);
            }
        }
        else
        {
            ShowTrophy(m_instance.m_currentTrophy - 1);
        }
    }
    
    /// <summary>
    /// The first Back leaves the large view with the trophy still open; a second Back hides the
    /// trophy.
    /// </summary>
    static public void Back()
    {
        if (m_instance.m_showingLarge)
        {
            m_instance.m_showingLarge = false;
            m_instance.m_largeView.SetActive(false);
            // The buttons are re-evaluated with the trophy-level rules now that m_showingLarge is
            // false.
            m_instance.SetShowButtons(true, true);
        }
        else
        {
            m_instance.HideTrophy();
        }
    }

    [ContextMenu("Test All Trophies")]
    public void TestAll()
    {
        StartCoroutine(_Test());
    }

    [ContextMenu("Test Trophy 0")]
    public void Test()
    {
        ShowTrophy(0);
    }

    /// <summary>
    /// Editor helper that shows trophies 0 to 9 in turn; yielding the returned Coroutine waits for
    /// each show animation before the 5 second pause.
    /// </summary>
    IEnumerator _Test()
    {
        for (int i = 0; i < 10; i++)
        {
            yield return ShowTrophy(i);
            yield return new WaitForSeconds(5);
        }
    }

    static public Coroutine ShowTrophy(int trophy)
    {
        // If the trophy isn't available, show the first unavailable one
        if (!m_instance.m_trophyVars[trophy].Value)
        {
            // For example, with flags [true, true, false, false], ShowTrophy(3) shows trophy 2; a
            // request for a trophy whose flag is true is never redirected.
            for (int i = 0; i < m_instance.m_trophyVars.Length; i++)
            {
                if (!m_instance.m_trophyVars[i].Value)
                {
                    trophy = i;
                    break;
                }
            }
        }
        return m_instance.StartCoroutine(m_instance._ShowTrophy(trophy));
    }

    public Coroutine HideTrophy()
    {
        return StartCoroutine(_HideTrophy());
    }

    IEnumerator _ShowTrophy(int trophy)
    {
        // A trophy that is already open is hidden first, and the yield waits for its whole hide
        // animation.
        if (m_currentTrophy >= 0)
        {
            yield return StartCoroutine(_HideTrophy());
        }
        m_black.renderer.enabled = true;
        // On the Default layer the overlay can take raycasts; _HideTrophy moves it back to
        // IgnoreRaycast.
        Layer.SetLayerRecursive(m_black.gameObject, (int)Layers.Default);
        
        m_currentTrophy = trophy;
        if (m_trophyVars[trophy].Value)
        {
            // Show the Trophy
            m_largeTrophySprite.SetSpriteUV(m_largeTrophyUVs[trophy]);
            // The large sprite starts at the small icon's size, with each axis set to small size
            // over large size (64/256 gives 0.25), and grows to scale one.
            Vector3 targetScale = new Vector3(
                m_smallTrophies[trophy].m_spriteUV.size.x / m_largeTrophySprite.m_spriteUV.size.x,
                m_smallTrophies[trophy].m_spriteUV.size.y / m_largeTrophySprite.m_spriteUV.size.y, 1);
            Vector3 endPosition = m_largeTrophySprite.transform.position;
            Vector3 startPosition = m_smallTrophies[trophy].transform.position;
            // Only x and y travel; z stays at the large sprite's depth.
            startPosition.z = endPosition.z;
            // t advances by frame time, so the animation lasts about one second at any frame rate;
            // SmoothStep01 eases it while the overlay alpha rises to 0.4.
            for (float t = 0; t < 1; t += Time.deltaTime)
            {
                float u = Mathfx.SmoothStep01(t);
                m_largeTrophySprite.transform.localScale = Vector3.Lerp(targetScale, Vector3.one, u);
                m_largeTrophySprite.transform.position = Vector3.Lerp(startPosition, endPosition, u);
                m_black.renderer.material.color = new Color(0, 0, 0, 0.4f * u);
                yield return 0;
            }
            // The loop exits with u still below 1, so the end values are set exactly here.
            m_black.renderer.material.color = new Color(0, 0, 0, 0.4f);
            m_largeTrophySprite.transform.position = endPosition;
            m_largeTrophySprite.transform.localScale = Vector3.one;

            // Play projector sound
            m_projectorSfx.Play();
            m_projectorGlow.enabled = true;
            
            // Show thumbnails
            for (int thumb = 0; thumb < m_thumbnails.Length; thumb++)
            {
                // Thumbnail numbers advance by six per trophy; for example, trophy 2 gives
                // thumbnail 0 the number 13 and thumbnail 1 the number 14.
                m_thumbnails[thumb].Show(trophy * 6 + thumb + 1);
            }
        }
        else
        {
            m_unlockToast.Show = true;
            // A locked trophy's large sprite fades in place over 0.75 s without the grow
            // animation, and the toast text comes from m_unlockText with escapes interpreted
            // before localization.
            m_largeTrophySprite.FadeToSpriteUV(m_largeTrophyUVs[trophy], 0.75f);
            m_unlockToastText.Text = LocalText.Get(Stringx.InterpretEscapeStrings(m_unlockText[trophy].text));
            for (float t = 0; t < 1; t += Time.deltaTime)
            {
                float u = Mathfx.SmoothStep01(t);
                m_black.renderer.material.color = new Color(0, 0, 0, 0.4f * u);
                yield return 0;
            }
            m_black.renderer.material.color = new Color(0, 0, 0, 0.4f);
        }
        // Buttons fade in only after the animation, with CanPrev and CanNext evaluated for the new
        // trophy.
        SetShowButtons(true, false);
    }
    
    /// <summary>
    /// Instant trophy switch used while paging in the large view: it updates the current trophy,
    /// its sprite and the thumbnails, but leaves the overlay, sound and buttons as they are.
    /// </summary>
    void ShowTrophyBackground(int trophy)
    {
        m_currentTrophy = trophy;
        m_largeTrophySprite.SetSpriteUV(m_largeTrophyUVs[trophy]);
        for (int thumb = 0; thumb < m_thumbnails.Length; thumb++)
        {
            m_thumbnails[thumb].Show(trophy * 6 + thumb + 1);
        }
    }

    IEnumerator _HideTrophy()
    {
        if (m_currentTrophy >= 0)
        {
            // Buttons fade out and stop taking input before the hide animation starts.
            SetShowButtons(false, false);

            if (m_trophyVars[m_currentTrophy].Value)
            {
                // Hide the trophy
                m_projectorSfx.Stop();
                m_projectorGlow.enabled = false;
                for (int i = 0; i < m_thumbnails.Length; i++)
                {
                    m_thumbnails[i].Hide();
                }
                
                // Reverse of the show animation: the sprite shrinks back to the icon's size and
                // position while the overlay fades out.
                Vector3 targetScale = new Vector3(
                    m_smallTrophies[m_currentTrophy].m_spriteUV.size.x / m_largeTrophySprite.m_spriteUV.size.x,
                    m_smallTrophies[m_currentTrophy].m_spriteUV.size.y / m_largeTrophySprite.m_spriteUV.size.y, 1);
                Vector3 startPosition = m_largeTrophySprite.transform.position;
                Vector3 endPosition = m_smallTrophies[m_currentTrophy].transform.position;
                endPosition.z = startPosition.z;
                for (float t = 0; t < 1; t += Time.deltaTime)
                {
                    float u = Mathfx.SmoothStep01(t);
                    m_largeTrophySprite.transform.localScale = Vector3.Lerp(Vector3.one, targetScale, u);
                    m_largeTrophySprite.transform.position = Vector3.Lerp(startPosition, endPosition, u);
                    m_black.renderer.material.color = new Color(0, 0, 0, 0.4f * (1 - u));
                    yield return 0;
                }
                // The sprite is cleared and returned to the centred spot at full scale, because
                // _ShowTrophy reads this position as its end point.
                m_largeTrophySprite.SetSpriteUV(null);
                m_largeTrophySprite.transform.position = startPosition;
                m_largeTrophySprite.transform.localScale = Vector3.one;
            }
            else
            {
                m_unlockToast.Show = false;
                m_largeTrophySprite.FadeToSpriteUV(null, 0.75f);
                for (float t = 0; t < 1; t += Time.deltaTime)
                {
                    float u = Mathfx.SmoothStep01(t);
                    m_black.renderer.material.color = new Color(0, 0, 0, 0.4f * (1 - u));
                    yield return 0;
                }
            }
            m_black.renderer.enabled = false;
            // -1 marks that nothing is open, so a later _ShowTrophy skips the hide step.
            m_currentTrophy = -1;
            Layer.SetLayerRecursive(m_black.gameObject, (int)Layers.IgnoreRaycast);
        }
    }
    
    void Awake()
    {
        m_instance = this;
        // Hides every page button at once. With show false, the && short-circuits, so CanNext,
        // which would index m_trophyVars with m_currentTrophy, is not read while that is still -1.
        SetShowButtons(false, true);
    }
    
    /// <summary>
    /// Applies one visibility state to both the small and large copy of each page button: fast
    /// swaps sprites at once, otherwise they fade over 0.2 s. Left and right also need CanPrev and
    /// CanNext. Hidden buttons go to IgnoreRaycast so they stop taking input, and shown ones return
    /// to Default.
    /// </summary>
    void SetShowButtons(bool show, bool fast)
    {
        if (fast)
        {
            m_pageDownButton.SetSpriteUV(show ? m_pageDownUV : null);
            m_pageLeftButton.SetSpriteUV(show && CanPrev ? m_pageLeftUV : null);
            m_pageRightButton.SetSpriteUV(show && CanNext ? m_pageRightUV : null);
            m_largePageDownButton.SetSpriteUV(show ? m_pageDownUV : null);
            m_largePageLeftButton.SetSpriteUV(show && CanPrev ? m_pageLeftUV : null);
            m_largePageRightButton.SetSpriteUV(show && CanNext ? m_pageRightUV : null);
        }
        else
        {
            m_pageDownButton.FadeToSpriteUV(show ? m_pageDownUV : null, 0.2f);
            m_pageLeftButton.FadeToSpriteUV(show && CanPrev ? m_pageLeftUV : null, 0.2f);
            m_pageRightButton.FadeToSpriteUV(show && CanNext ? m_pageRightUV : null, 0.2f);
            m_largePageDownButton.FadeToSpriteUV(show ? m_pageDownUV : null, 0.2f);
            m_largePageLeftButton.FadeToSpriteUV(show && CanPrev ? m_pageLeftUV : null, 0.2f);
            m_largePageRightButton.FadeToSpriteUV(show && CanNext ? m_pageRightUV : null, 0.2f);
        }
        Layer.SetLayerRecursive(m_pageDownButton.gameObject, show ? (int)Layers.Default : (int)Layers.IgnoreRaycast);
        Layer.SetLayerRecursive(m_pageLeftButton.gameObject, (show && CanPrev) ? (int)Layers.Default : (int)Layers.IgnoreRaycast);
        Layer.SetLayerRecursive(m_pageRightButton.gameObject, (show && CanNext) ? (int)Layers.Default : (int)Layers.IgnoreRaycast);
        Layer.SetLayerRecursive(m_largePageDownButton.gameObject, show ? (int)Layers.Default : (int)Layers.IgnoreRaycast);
        Layer.SetLayerRecursive(m_largePageLeftButton.gameObject, (show && CanPrev) ? (int)Layers.Default : (int)Layers.IgnoreRaycast);
        Layer.SetLayerRecursive(m_largePageRightButton.gameObject, (show && CanNext) ? (int)Layers.Default : (int)Layers.IgnoreRaycast);
    }
}
