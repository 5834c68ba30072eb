using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An Action that can be played from an ActionQueue .
/// </summary>
[AddComponentMenu("")]
public abstract class Action : ActionQueueElement
{
    /// <summary>
    /// Whether the action should wait for shutdown before playing the next action, except for the last item in the queue and no-wait trios.
    /// </summary>
    public bool m_wait = true;

    /// <summary>
    /// Whether the action is being skipped.
    /// </summary>
    protected bool m_skipping;
    
    /// <summary>
    /// Gets the name of the action.
    /// </summary>
    /// <value>The name of the action.</value>
    public override string ActionName { get { return "Abstract Action"; } }

    /// <summary>
    /// Gets whether the action should wait for shutdown before playing the next action, except for the last item in the queue and no-wait trios. 
    /// </summary>
    public virtual bool Waits {  get { return m_wait; } }

    /// <summary>
    /// Gets a value indicating whether this <see cref="Action"/> always waits, regardless of m_wait flags, even if it's the last action in a queue.
    /// </summary>
    /// <value><c>true</c> if always waits; otherwise, <c>false</c>.</value>
    public virtual bool AlwaysWaits { get { return false; } }

    /// <summary>
    /// Gets children (ActionQueueElements other than steps in an Action).
    /// </summary>
    /// <value>The children.</value>
    public override ActionQueueElement[] Children
    {
        get
        {
            return new ActionQueueElement[0];
        }
    }

    /// <summary>
    /// Start the action.
    /// </summary>
    /// <returns>The action.</returns>
    /// <param name="processor">The parent processor.</param>
    public virtual Coroutine StartAction(ActionProcessor processor)
    {
        return StartCoroutine(_StartAction(processor));
    }
    
    /// <summary>
    /// Play the action in a coroutine. This method encapsulates the real coroutine.
    /// </summary>
    /// <returns>The coroutine.</returns>
    /// <param name="processor">The parent processor.</param>
    protected virtual IEnumerator _StartAction(ActionProcessor processor)
    {
        Debug.LogWarning("Action does not override StartAction");
        yield break;
    }

    /// <summary>
    /// Actions to do after the skip has run.
    /// </summary>
    /// <param name="processor">The parent processor.</param>
    public virtual void SkipPostPlay(ActionProcessor processor)
    {
    }

    /// <summary>
    /// Sets an action to skipping mode while it is playing.
    /// </summary>
    /// <param name="processor">The creator of the action.</param>
    public virtual void SkipWhilePlaying(ActionProcessor processor)
    {
        m_skipping = true;
    }

    /// <summary>
    /// Performs the skipping for the action.
    /// </summary>
    public virtual Coroutine Skip(ActionProcessor processor)
    {
        if ( RequiresProfileLock)
        {
            Debug.LogError("Critical Action does not override Skip()! Playing action normally", this);
            m_skipping = true;
            return StartAction(processor);
        }
        return null;
    }
    
    /// <summary>
    /// Performs the recursive profile lock checks, and performs local checks as well.
    /// </summary>
    /// <returns>The profile lock status.</returns>
    /// <param name="incoming">Whether the action or structure ahead of it can lock.</param>
    /// <param name="visited">Set of visited ActionQueues used to detect loops.</param>
    protected override ProfileLockRequirement CheckProfileLockRequirement(ProfileLockRequirement incoming, HashSet<ActionQueue> visited)
    {
        if (ConsumesProfileLock)
        {
            if (incoming == ProfileLockRequirement.Consumes)
            {
                ErrorDetected = true;
                ErrorText += "Cannot perform action \"" + ActionName + "\", lock is removed by a prior action\n";
            }

            return ProfileLockRequirement.Consumes;
        } 
        if ( RequiresProfileLock )
        {
            if (incoming == ProfileLockRequirement.Consumes)
            {
                ErrorDetected = true;
                ErrorText += "Cannot perform action \"" + ActionName + "\", lock is removed by a prior action\n";
            }
            return ProfileLockRequirement.Requires;
        }
        return ProfileLockRequirement.None;
    }
}
