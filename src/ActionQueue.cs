using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Component that runs a set of Action s in order and allows you to schedule sequences of Scripted Actions. Sequences can be branched (multiple other actionQueues may stem off from a single actionQueue) and nested (an actionQueue can be part of another actionQueue).
/// 
/// You add Action s, and choose which Actions to play at which state, and how long to wait after each action.
/// </summary>
[AddComponentMenu("Game Building/Action Queue")]
public class ActionQueue : MonoBehaviour
{
    /// <summary>
    /// The error message.
    /// </summary>
    public string m_error = string.Empty;
    
    /// <summary>
    /// Actions to play.
    /// </summary>
    public ActionQueueElement[] m_actions = null;

    /// <summary>
    /// Whether we should lock out user input (ex. title menu screen)
    /// </summary>
    public bool m_lockout = false;

    /// <summary>
    /// Whether an action queue is skippable.
    /// </summary>
    public bool m_skippable = false;

    /// <summary>
    /// Whether this element requires a profile lock.
    /// </summary>
    public bool m_requiresProfileLock = false;

    /// <summary>
    /// Gets a value indicating whether this <see cref="ActionQueue"/> requires profile lock.
    /// </summary>
    /// <value><c>true</c> if requires profile lock; otherwise, <c>false</c>.</value>
    public bool RequiresProfileLock { get { return m_requiresProfileLock; } }

    /// <summary>
    /// Starts playing the action queue.
    /// </summary>
    public Coroutine StartActionQueue()
    {
        return Play();
    }

    /// <summary>
    /// Play this actionQueue.
    /// </summary>
    public Coroutine Play()
    {
        return ActionProcessor.Run( name, GetActionFeed(), m_skippable, m_lockout, RequiresProfileLock ? ProfileLock.Get() : null );
    }

    /// <summary>
    /// Gets the action feed.
    /// </summary>
    /// <returns>The action feed.</returns>
    public ActionFeed GetActionFeed()
    {
        return new ActionFeed(m_actions);
    }
    
    /// <summary>
    /// Resets this instance.
    /// </summary>
    protected void Reset()
    {
        m_actions = new Action[0];
    }

    /// <summary>
    /// Recursively checks whether the action queue requires a profile lock. Catches the hanging reference hack and action queues returning to their parent action queue.
    /// </summary>
    /// <returns><c>true</c> if this instance requires profile lock, <c>false</c> otherwise.</returns>
    /// <param name="incoming">Whether the queue receives a profile lock.</param>
    /// <param name="visited">AqQueues visited already, to check for recursion.</param>
    public bool RecursiveRequiresProfileLock(ProfileLockRequirement incoming, HashSet<ActionQueue> visited)
    {
        if (visited.Contains(this))
        {
            return false;
        }
        visited.Add(this);
        ProfileLockRequirement requirement = incoming;
        foreach (ActionQueueElement a in m_actions)
        {
            ProfileLockRequirement cur = a.GetStatus(requirement, visited).LockRequirement;
            if (cur > requirement)
            {
                requirement = cur;
            }
            if (cur > ProfileLockRequirement.None)
            {
                return true;
            }
        }
        return false;
    }
}
