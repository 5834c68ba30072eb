using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scripted Actions are contained in an ActionQueue . You add Action s, and choose which Actions to play at which state, and how long to wait after each Action.
/// </summary>
[AddComponentMenu("")]
public abstract class ActionQueueElement : MonoBehaviour
{
    /// <summary>
    /// The description of the element.
    /// </summary>
    public string m_description = string.Empty;

    /// <summary>
    /// Whether the the object is expanded in the editor.
    /// </summary>
    public bool m_isExpanded = true;
    
    /// <summary>
    /// Whether the object is being edited in the editor.
    /// </summary>
    public bool m_isEditingDescription;

    /// <summary>
    /// Whether an error has been exposed in the editor.
    /// </summary>
    public bool m_errorDetected;

    /// <summary>
    /// Gets the name of the action.
    /// </summary>
    /// <value>The name of the action.</value>
    public virtual string ActionName { get { return "AQ Element"; } }

    /// <summary>
    /// Gets the profile lock requirement of the action.
    /// </summary>
    /// <value>The profile lock requirements.</value>
    public virtual ProfileLockRequirement LockRequirement { get { return ProfileLockRequirement.None; } }

    /// <summary>
    /// Gets a value indicating whether this <see cref="Action"/> requires a profile lock.
    /// </summary>
    /// <value><c>true</c> if requires a profile lock; otherwise, <c>false</c>.</value>
    public bool RequiresProfileLock { get { return LockRequirement > ProfileLockRequirement.None; } }

    /// <summary>
    /// Gets a value indicating whether this <see cref="Action"/> consumes the profile lock.
    /// </summary>
    /// <value><c>true</c> if consumes the profile lock; otherwise, <c>false</c>.</value>
    public bool ConsumesProfileLock { get { return LockRequirement == ProfileLockRequirement.Consumes; } }

    /// <summary>
    /// Gets the children ActionQueueElement s.
    /// </summary>
    /// <value>The child actions.</value>
    public abstract ActionQueueElement[] Children { get; }

    /// <summary>
    /// Gets or sets a value indicating whether an error was detected in the action this frame.
    /// </summary>
    /// <value><c>true</c> if error detected; otherwise, <c>false</c>.</value>
    public virtual bool ErrorDetected { get { return m_errorDetected; } set { m_errorDetected = value; } }

    /// <summary>
    /// Gets or sets the error message.
    /// </summary>
    /// <value>The error message.</value>
    public string ErrorText { get; set; }

    /// <summary>
    /// Checks the profile lock requirement of this element.
    /// </summary>
    /// <returns>The profile lock requirement.</returns>
    /// <param name="incoming">Whether the action or structure ahead of it can lock.</param>
    /// <param name="visited">Set of ActionQueues that we've visited so far. Used to detect loops.</param>
    protected abstract ProfileLockRequirement CheckProfileLockRequirement(ProfileLockRequirement incoming, HashSet<ActionQueue> visited);

    /// <summary>
    /// Performs the recursive profile lock checks, and performs local checks as well.
    /// </summary>
    /// <returns>The status message.</returns>
    /// <param name="incoming">Whether the action or structure ahead of it can lock.</param>
    /// <param name="visited">Set of ActionQueues that we've visited so far. Used to detect loops.</param>
    public ActionStatus GetStatus(ProfileLockRequirement incoming, HashSet<ActionQueue> visited)
    {
        ActionStatus s = new ActionStatus();
        PreCheck();
        s.LockRequirement = CheckProfileLockRequirement(incoming, visited);
        s.ErrorDetected = CheckStatus();
        s.ErrorText = ErrorText;
        return s;
    }

    /// <summary>
    /// Work to check status of any errors in action setup.
    /// </summary>
    protected virtual bool CheckStatus()
    {
        return ErrorDetected;
    }

    /// <summary>
    /// Action to do before checking status, such as clearing the error flag and the error text.
    /// </summary>
    protected virtual void PreCheck()
    {
        ErrorDetected = false;
        ErrorText = string.Empty;

    }
}
