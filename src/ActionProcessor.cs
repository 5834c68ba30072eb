using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Processes the action feed.
/// </summary>
public class ActionFeed
{
    /// <summary>
    /// The actions in this queue.
    /// </summary>
    protected List<ActionQueueElement> m_actions;
    /// <summary>
    /// The index we are currently playing.
    /// </summary>
    protected int m_currentIndex = -1;

    /// <summary>
    /// Initializes a new instance of the <see cref="ActionFeed"/> class.
    /// </summary>
    /// <param name='actions'>
    /// The actions to be in the feed.
    /// </param>
    public ActionFeed(ActionQueueElement[] actions)
    {
        // The list is a copy, so MoveNext can insert children into it without touching the
        // caller's array.
        m_actions = new List<ActionQueueElement>(actions);
    }
    
    /// <summary>
    /// Gets the current action.
    /// </summary>
    public Action Current
    {
        get
        {
            // Before the first MoveNext the index is -1, and after the last it equals Count; both
            // give null.
            if ( m_currentIndex >= 0 && m_currentIndex < m_actions.Count)
            {
                // MoveNext only stops on elements that are Actions, so this cast holds for any
                // in-range index reached through it.
                return (Action)m_actions[m_currentIndex];
            }
            return null;
        }
    }
    
    /// <summary>
    /// Move to next element.
    /// It will change the Current object if the MoveNext succeeds.
    /// </summary>
    public bool MoveNext()
    {
        // Walks the element tree depth-first. Leaving an element inserts its children right after
        // it. For [A(children B, C), D] the order is A, B, C, D.
        while (m_currentIndex < m_actions.Count)
        {
            // The index is -1 on the first call, so nothing is expanded yet.
            if (m_currentIndex >= 0)
            {
                m_actions.InsertRange(m_currentIndex + 1, m_actions[m_currentIndex].Children);
            }
            m_currentIndex++;
            // Elements that are not Actions are passed over, but their children were still
            // inserted above, so those children are played.
            if (m_currentIndex >= m_actions.Count || m_actions[ m_currentIndex ] as Action != null)
            {
                break;
            }
        }
        // Once the end is reached the loop no longer runs, so further calls keep returning false.
        return m_currentIndex < m_actions.Count;
    }
    
}


/// <summary>
/// Runs a queued action element.
/// </summary>
[AddComponentMenu("")]
public class ActionProcessor : MonoBehaviour, ISkippable
{
    /// <summary>
    /// The profile lock for saving progress.
    /// </summary>
    protected ProfileLock m_profileLock = null;
    /// <summary>
    /// Whether or not this is skippable.
    /// Skippability is any-or-all according to designer flags.
    /// </summary>
    protected bool m_skippable = false;
    /// <summary>
    /// Whether the feed is skipping.
    /// </summary>
    protected bool m_skipping;
    /// <summary>
    /// Whether this object should lock out the title screen menus.
    /// </summary>
    protected bool m_lockout;
    /// <summary>
    /// Whether or not there's a child we're waiting for.
    /// </summary>
    protected bool m_waitingForChild = false;
    /// <summary>
    /// The action feed.
    /// </summary>
    protected ActionFeed m_actionFeed;
    /// <summary>
    /// The processor who's waiting for me.
    /// </summary>
    protected ActionProcessor m_parent = null;
    /// <summary>
    /// The history of actions that have been played. Used for rewind support.
    /// </summary>
    protected List<Action> m_history = new List<Action>();

    /// <summary>
    /// Runs the specified ActionFeed.
    /// </summary>
    /// <returns>The new coroutine.</returns>
    /// <param name="name">The name of the processor. Used to make the processor object, and for debugging.</param>
    /// <param name="feed">The ActionFeed to run.</param>
    /// <param name="skippable">Whether or not the object is skippable.</param>
    /// <param name="lockout">Whether or not to lock out the title screen.</param>
    /// <param name="profileLock">A profile lock to use when saving profile data.</param>
    public static UnityEngine.Coroutine Run(string name, ActionFeed feed, bool skippable, bool lockout, ProfileLock profileLock)
    {
        // The fields must be set before Run(), because Run registers lockout and skippability from
        // them and starts the coroutine at once.
        ActionProcessor newProcessor = GetNewProcessor(name);
        newProcessor.m_actionFeed = feed;
        newProcessor.m_profileLock = profileLock;
        newProcessor.m_skippable = skippable;
        newProcessor.m_lockout = lockout;
        return newProcessor.Run();
    }

    /// <summary>
    /// Gets the new processor.
    /// </summary>
    /// <returns>The new processor.</returns>
    /// <param name="name">The name of the new processor object.</param>
    protected static ActionProcessor GetNewProcessor(string name)
    {
        // Each processor has its own GameObject, which Cleanup destroys when the feed ends.
        GameObject proc = new GameObject(name + " Processor", typeof(ActionProcessor));
        return proc.GetComponent<ActionProcessor>();
    }
    
    /// <summary>
    /// Spawn the specified name, feed, skippable, lockout, takeProfileLock and waitForChild.
    /// </summary>
    /// <param name='name'>Name.</param>
    /// <param name='feed'>Feed.</param>
    /// <param name='skippable'>Skippable.</param>
    /// <param name='lockout'>Lockout.</param>
    /// <param name='takeProfileLock'>If set to <c>true</c> take profile lock.</param>
    /// <param name='waitForChild'>If set to <c>true</c> wait for child.</param>
    public void Spawn(string name, ActionFeed feed, bool skippable, bool lockout, bool takeProfileLock, bool waitForChild)
    {
        ActionProcessor child = GetNewProcessor(name);
        child.m_actionFeed = feed;
        // A waiting parent stops between actions until this child's Cleanup calls OnChildFinished.
        // The flag is single, so only one child can be waited on at a time.
        if (waitForChild)
        {
            if (m_waitingForChild)
            {
                Debug.LogError(name + " is already waiting for a child processor!");
            }
            m_waitingForChild = true;
            child.m_parent = this;
        }
        if (takeProfileLock)
        {
            // The lock moves to the child. This processor then no longer saves or clears it.
            child.m_profileLock = m_profileLock;
            m_profileLock = null;
        }
        child.m_skippable = skippable;
        child.m_lockout = lockout;
        // The child starts in the parent's skip state. OnChildFinished copies the child's state
        // back.
        child.m_skipping = m_skipping;
        child.Run();
    }

    /// <summary>
    /// Skip the feed.
    /// </summary>
    public void Skip()
    {
        m_skipping = true;
        // Actions already played get their post-play skip first, then the one in progress.
        foreach (Action doneAction in m_history)
        {
            doneAction.SkipPostPlay(this);
        }
        m_actionFeed.Current.SkipWhilePlaying(this);
    }

    /// <summary>
    /// Stops the skipping.
    /// </summary>
    public void StopSkipping()
    {
        m_skipping = false;
    }

    /// <summary>
    /// Saves the profile using my autosave lock and releases it.
    /// </summary>
    public void SaveAndDropProfileLock()
    {
        ProfileManager.CurrentProfile.Save(m_profileLock);
        if (m_profileLock != null)
        {
            m_profileLock.Clear();
            m_profileLock = null;
        }
    }

    /// <summary>
    /// Transfers the profile lock.
    /// </summary>
    /// <returns>The profile lock.</returns>
    public ProfileLock TransferProfileLock()
    {
        // The caller takes ownership. This processor will not save or clear the lock at cleanup.
        ProfileLock transfered = m_profileLock;
        m_profileLock = null;
        return transfered;
    }

    /// <summary>
    /// Called when a child processor has finished.
    /// </summary>
    protected void OnChildFinished(ActionProcessor child)
    {
        m_waitingForChild = false;
        // A skip that began while the child ran carries on in the parent.
        m_skipping = child.m_skipping;
    }

    /// <summary>
    /// Run this instance.
    /// </summary>
    protected Coroutine Run()
    {
        if (m_lockout)
        {
            SkippableLockout.Add();
        }
        if (m_skippable)
        {
            SkipManager.AddSkippable(this);
        }
        return StartCoroutine(_Run());
    }
    
    /// <summary>
    /// Run this instance.
    /// </summary>
    protected IEnumerator _Run()
    {
        while (m_actionFeed.MoveNext())
        {
            // Any requirement above None needs a valid lock. Breaking still reaches Cleanup, so
            // the remaining actions are dropped but teardown runs.
            if (m_actionFeed.Current.LockRequirement > ProfileLockRequirement.None)
            {
                if (m_profileLock == null || !m_profileLock.Valid)
                {
                    Debug.LogError(name + " cannot run " + m_actionFeed.Current.GetType() + " without a profile lock. Processor terminating.");
                    break;
                }
            }
            if (m_skipping)
            {
                Coroutine skip = m_actionFeed.Current.Skip(this);
                if ( skip != null )
                {
                    yield return skip;
                }
            }
            else
            {
                Coroutine run = m_actionFeed.Current.StartAction(this);
                // A non-waiting action is started and left running while the feed moves on.
                if (m_actionFeed.Current.Waits && run != null)
                {
                    yield return run;
                }
            }

            // Recorded after the action ran or was skipped. Skip and the rewind in Cleanup both
            // rely on this list.
            m_history.Add(m_actionFeed.Current);
            if (m_actionFeed.Current.ConsumesProfileLock && m_profileLock != null)
            {
                // A consumed lock is cleared without saving.
                m_profileLock.Clear();
                m_profileLock = null;
            }

            // Checked after each action, so a child spawned by this action finishes before the
            // next one starts.
            while (m_waitingForChild)
            {
                yield return 0;
            }
        }
        Cleanup();
    }

    /// <summary>
    /// Cleans up the processor.
    /// </summary>
    protected void Cleanup()
    {
        // Saving happens while the lock is still held, before it is cleared.
        if (m_profileLock != null)
        {
            Debug.Log(name + " finished, saving profile.");
            ProfileManager.CurrentProfile.Save(m_profileLock);
            m_profileLock.Clear();
            m_profileLock = null;
        }

        // Rewinds in reverse play order, so the last action played is undone first.
        for (int i = (m_history.Count - 1); i >= 0; i--)
        {
            IRewindableAction rewindable = m_history[i] as IRewindableAction;
            if (rewindable != null)
            {
                rewindable.Rewind(m_skipping);
            }
        }

        if (m_lockout)
        {
            SkippableLockout.Subtract();
            // Flags are cleared so that OnDestroy, which runs after Destroy, does not unregister a
            // second time.
            m_lockout = false;
        }

        if (m_skippable)
        {
            SkipManager.RemoveSkippable(this);
            m_skippable = false;
        }

        // The parent is notified before this object is destroyed.
        if (m_parent != null)
        {
            m_parent.OnChildFinished(this);
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// On destruction, perform sanity checks.
    /// </summary>
    protected void OnDestroy()
    {
        // These checks only fire if Cleanup did not run to the end, since Cleanup clears all
        // three. Here the lock is cleared without saving.
        if (m_profileLock != null)
        {
            Debug.LogWarning(name + " died with profile lock! Possible unfinished business!");
            m_profileLock.Clear();
        }
        if (m_lockout)
        {
            Debug.Log(name + " died without removing lockout. Cleaning up...");
            SkippableLockout.Subtract();
        }
        if (m_skippable)
        {
            Debug.LogWarning(name + " died without deregistering with SkipManager. Cleaning up...");
            SkipManager.RemoveSkippable(this);
        }
    }
}
