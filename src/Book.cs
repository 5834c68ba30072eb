/*
 * Runs a single book panel with journal, map and quest tabs, driven almost entirely through static
 * members that forward to the one registered instance. Opening the book activates its root object,
 * recomputes which journal pages are unlocked, and shows the items for the current tab. Each
 * journal page gets a recency number when its state bool turns true. Sorting by recency puts
 * unlocked pages first, and m_maxPage marks the last unlocked index. The page index loads a page
 * prefab, and the page recencies are saved to and restored from the user profile as strings.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("")] 
public class Book : MonoBehaviour, IStateListener, IProfileData
{
    // Bool that turns on and off this book's icon, within larger game logic
    public StateBool m_existanceBool;
    
    public PixelCorrectSpriteText m_bubbleText;
    public Sprite m_mapBubble;
    bool m_mapAreaActive = false;

    public Sprite m_backgroundSprite;
    public SpriteUV m_mapBackground;
    public SpriteUV m_journalBackground;
    public SpriteUV m_questBackground;

    public BookTabButton m_journalTabButton;
    public BookTabButton m_mapTabButton;
    public BookTabButton m_questTabButton;

    public GameObject m_mapItems;
    public GameObject m_questItems;

    /// <summary>
    /// Static and shared by every Book; the setter does work only when the tab actually changes.
    /// </summary>
    static BookTab s_currentTab = BookTab.JOURNAL;
    public static BookTab CurrentTab
    {
        get
        {
            return s_currentTab;
        }
        set
        {
            if(s_currentTab != value)
            {
                s_currentTab = value;
                // The page-turn sound plays only while the book is visible; UpdateTab itself does
                // nothing when the book is closed.
                if(m_bookVisibility)
                    AudioManager.PlaySFX(m_instance.m_pageTurnSound);
                UpdateTab();
            }
        }
    }

    // Audio feedback
    public AudioClip m_bookOpenSound;
    public AudioClip m_bookCloseSound;
    public AudioClip[] m_pageTurnSound;

    static bool m_bookVisibility = false;
    public static bool Open
    {
        get
        {
            return m_bookVisibility;
        }
        set
        {
            if(m_instance == null)
                Debug.LogWarning("Trying to open/close book, but there's no instance yet.");
        
            // Only a closed-to-open or open-to-closed transition does anything, so setting the
            // same value twice plays no sound and changes nothing.
            if(value && !m_bookVisibility)
            {            
                AudioManager.PlaySFX(m_instance.m_bookOpenSound);
                ShowBook();
            }

            if(!value && m_bookVisibility)
            {
                AudioManager.PlaySFX(m_instance.m_bookCloseSound);
                HideBook();
            }
        }
    }

    public GameObject m_journalItems;
    public GUISkin m_guiSkin;
    public JournalPageData[] m_journalPageData;

    public BookPageButton m_pageLeftButton;
    public BookPageButton m_pageRightButton;

    /// <summary>
    /// Assigned by the first Book to run Awake; later instances log a warning but are still
    /// registered with the profile and subscribed to state changes.
    /// </summary>
    static Book m_instance;
    public static Transform InstanceTransform {
        get {
            return m_instance.transform;
        }
    }
    /// <summary>
    /// A sorted copy of m_journalPageData; indices 0 through m_maxPage hold the unlocked pages,
    /// oldest first.
    /// </summary>
    protected JournalPageData[] m_journalsDisplaySorted;
    protected int m_currentPage = 0;
    protected int m_maxPage = 0;
    public string FileName
    {
        get
        {
            return "journal";
        }
    }

    /// <summary>
    /// Static, so a single page object exists at a time; it is destroyed before any other page is
    /// loaded.
    /// </summary>
    static GameObject m_currentPageObject;
    protected int Page
    {
        get
        {
            return m_currentPage;
        }
        set
        {
            m_currentPage = value;
            // An index outside 0..m_maxPage loads nothing and destroys the current page. For
            // example, with m_maxPage 2, setting 3 clears the page, and m_currentPage keeps the
            // value 3.
            if(m_currentPage >= 0 && m_currentPage <= m_maxPage)
                LoadJournalPage(m_journalsDisplaySorted[m_currentPage]);
            else
                LoadJournalPage(null);
            
            CheckPageButtons();
        }
    }

    [ContextMenu("Get All Journal Pages")]
    public void Debug_GetAllJournalPages()
    {
        foreach(JournalPageData jpd in m_journalPageData)
            jpd.m_var.Value = true;
    }

    public static void ResetAndHide()
    {
        if(m_instance != null)
        {
            m_instance.LoadJournalPage(null);
            HideBook();
        }
    }
    
    public static void ShowMostRecentJournalEntry()
    {        
        m_instance.Page = m_instance.m_maxPage;
    }
    
    public static void NextPage()
    {
        m_instance.Page++;
    }
    
    public static void PrevPage()
    {
        m_instance.Page--;
    }
    
    static void HideBook()
    {
        m_bookVisibility = false;
        m_instance.transform.root.gameObject.SetActive(false);
    }

    /// <summary>
    /// The root is activated before OnStateChange re-sorts the pages, and UpdateTab then reloads
    /// the current page from the fresh sort. If a page was unlocked since the last opening, the
    /// book jumps to it and clears the flag.
    /// </summary>
    static void ShowBook()
    {
        m_bookVisibility = true;
        m_instance.transform.root.gameObject.SetActive(true);
        m_instance.OnStateChange();
        UpdateTab();
        
        if(m_newJournalPage)
        {
            ShowMostRecentJournalEntry();
            m_newJournalPage = false;
        }
    }

    public static bool Exists
    {
        get
        {
            // A book with no existence bool assigned counts as present whenever an instance
            // exists.
            return m_instance != null && (m_instance.m_existanceBool == null || m_instance.m_existanceBool.Value);
        }
    }

    protected static bool m_newJournalPage = false;
    public static bool NewEntry
    {
        get
        {
            return m_newJournalPage;
        }
    }

    public void OnStateChange()
    {
        for(int i = 0; i < m_journalPageData.Length; ++i)
        {
            JournalPageData jpd = m_journalPageData[i];
            // A page with no state bool gets recency 0, so it is always unlocked and sorts as the
            // oldest. A page whose bool is false is locked at -1.
            if(!jpd.m_var)
                jpd.Recency = 0;
            else if(!jpd.m_var.Value)
                jpd.Recency = -1;
            else if(jpd.Recency < 0)
            {
                // A newly unlocked page gets one more than the last unlocked index. For example,
                // with recencies 0, 0 and 1, m_maxPage is 2, so the new page gets 3 and sorts
                // last. Pages unlocked in the same call share a value and are ordered by
                // m_tiebreakOrder.
                jpd.Recency = m_maxPage + 1;
                // Pages unlocked while a save is being restored are not flagged as new.
                if(!StateManager.Loading)
                    m_newJournalPage = true;
            }
        }

        SortJournalPages();
    }
    
    /// <summary>
    /// Writes one string per page in m_journalPageData order; LoadFromStrings assigns them back by
    /// the same index.
    /// </summary>
    public string[] SaveToStrings()
    {
        string[] recencies = new string[m_journalPageData.Length];

        for(int i = 0; i < m_journalPageData.Length; ++i)
        {
            recencies[i] = m_journalPageData[i].Recency.ToString();
        }
        
        return recencies;
    }

    public void LoadFromStrings(string[] strings)
    {
        // Destroys the shown page and hides the book before the restored recencies replace the
        // current ones.
        ResetAndHide();

        for(int i = 0; i < strings.Length; ++i)
        {
            m_journalPageData[i].Recency = int.Parse(strings[i]);
        }
        
        // Flags a new entry so the next opening jumps to the most recent page.
        m_newJournalPage = true;
        SortJournalPages();
    }

    protected void Awake()
    {
        if(m_instance != null)
        {
            Debug.LogWarning("Multiple instances of Book singleton.");
        }
        else
        {
            m_instance = this;
        }
        
        UserProfile.RegisterData(this);

        // The static ResetAndHide runs on exit to title, which clears the page and hides the book.
        SystemGUI.OnExitToTitleCleanup += new SystemGUI.OnExitToTitleHandler(ResetAndHide);

        // Interact tips are suppressed for as long as the book is open.
        InteractTip.Suppressors.Add(() => { return Open; });
    }

    private void Start()
    {
        foreach(JournalPageData jd in m_journalPageData)
        {
            // Only pages with a state bool trigger OnStateChange; pages without one are still
            // re-evaluated whenever any subscribed bool changes.
            if(jd.m_var != null)
                StateManager.Subscribe(jd.m_var, this);
        }
        
        CheckPageButtons();
    }

    /// <summary>
    /// The map bubble persists only while MapAreaHovered keeps being called. Each Update consumes
    /// the flag, and the first frame without a call clears the icon and text.
    /// </summary>
    private void Update()
    {
        if(m_mapAreaActive)
        {
            m_mapAreaActive = false;
        }
        else
        {
            m_mapBubble.SetSpriteUV(null);
            m_bubbleText.Text = string.Empty;
        }
    }
    
    public static void MapAreaHovered(SpriteUV icon, string textKey)
    {
        m_instance.m_mapAreaActive = true;
        m_instance.m_mapBubble.SetSpriteUV(icon);
        m_instance.m_bubbleText.Text = LocalText.Get(textKey);
    }

    /// <summary>
    /// Destroys any shown page, then, for a non-null page, instantiates its prefab under
    /// m_journalItems. Passing null only clears the page.
    /// </summary>
    protected void LoadJournalPage(JournalPageData jp)
    {
        if(m_currentPageObject)
            Destroy(m_currentPageObject);
            
        if(jp != null)
        {
            // The parent setter keeps world pose, so the page is attached while this transform is
            // at identity local pose. Restoring the pose afterwards carries any children of this
            // transform along with it.
            Vector3 preScale = transform.localScale;
            Vector3 prePos = transform.localPosition;
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;

            m_currentPageObject = (GameObject) Instantiate(jp.m_prefab, Vector3.zero, Quaternion.identity);
            m_currentPageObject.transform.parent = m_journalItems.transform;
            AudioManager.PlaySFX(m_pageTurnSound);

            transform.localPosition = prePos;
            transform.localScale = preScale;
        }
    }

    protected void SortJournalPages()
    {
        // The copy keeps m_journalPageData in its original order, which saving relies on.
        // FindLastIndex gives -1 when no page is unlocked.
        m_journalsDisplaySorted = new JournalPageData[m_journalPageData.Length];
        m_journalPageData.CopyTo(m_journalsDisplaySorted, 0);
        System.Array.Sort(m_journalsDisplaySorted, 
            (JournalPageData x, JournalPageData y) => { return x.CompareTo(y); });

        m_maxPage = System.Array.FindLastIndex(m_journalsDisplaySorted, 
            (JournalPageData x) => { return x.Recency >= 0; });
    }

    protected void CheckPageButtons()
    {
        // The left arrow shows above page 0 and the right arrow below m_maxPage; with m_maxPage 0,
        // both are hidden.
        m_pageLeftButton.Show = Page > 0;
        m_pageRightButton.Show = Page < m_maxPage;
    }

    /// <summary>
    /// Activates one tab's items, lights its button and swaps the background. The journal case
    /// reassigns Page, which destroys and re-instantiates the current page prefab.
    /// </summary>
    static void UpdateTab()
    {
        if(Open)
        {
            switch(s_currentTab)
            {
            case BookTab.JOURNAL:
                MapShown = false;
                JournalShown = true;
                QuestShown = false;
                
                m_instance.m_journalTabButton.Lit = true;
                m_instance.m_mapTabButton.Lit = m_instance.m_questTabButton.Lit = false;
                
                m_instance.m_backgroundSprite.SetSpriteUV(m_instance.m_journalBackground);
                m_instance.Page = m_instance.m_currentPage;
                break;
            case BookTab.MAP:
                MapShown = true;
                JournalShown = false;
                QuestShown = false;
                
                m_instance.m_mapTabButton.Lit = true;
                m_instance.m_questTabButton.Lit = m_instance.m_journalTabButton.Lit = false;
                
                m_instance.m_backgroundSprite.SetSpriteUV(m_instance.m_mapBackground);
                break;
            case BookTab.QUEST:
                MapShown = false;
                JournalShown = false;
                QuestShown = true;
                
                m_instance.m_questTabButton.Lit = true;
                m_instance.m_mapTabButton.Lit = m_instance.m_journalTabButton.Lit = false;
                
                m_instance.m_backgroundSprite.SetSpriteUV(m_instance.m_questBackground);
                break;
            default:
                Debug.LogError("Book is on an unknown tab.");
                break;
            }
        }
    }

    static bool MapShown
    {
        set
        {
            m_instance.m_mapItems.SetActive(value);
        }
    }
    
    static bool JournalShown
    {
        set
        {
            m_instance.m_journalItems.SetActive(value);
        }
    }

    static bool QuestShown
    {
        set
        {
            m_instance.m_questItems.SetActive(value);
        }
    }
}

[System.Serializable]
public class JournalPageData
{
    protected int m_recency = -1;

    public string m_name;
    public GameObject m_prefab;
    public StateBool m_var;
    public int m_tiebreakOrder;

    public int Recency
    {
        get
        {
            return m_recency;
        }
        set
        {
            m_recency = value;
        }
    }

    /// <summary>
    /// Unlocked pages (recency 0 or more) sort before locked ones; within each group, lower recency
    /// comes first and ties fall to m_tiebreakOrder. For example, recencies 2, -1 and 0 sort as 0,
    /// 2, -1.
    /// </summary>
    public int CompareTo(JournalPageData other)
    {
        if(Recency < 0 && other.Recency >= 0)
            return 1;
        if(other.Recency < 0 && Recency >= 0)
            return -1;
        
        return (Recency != other.Recency) ?
                Recency.CompareTo(other.Recency)
            :   m_tiebreakOrder.CompareTo(other.m_tiebreakOrder);
    }
}
