/*
 * Launches another ActionQueue from within an action sequence by spawning it on the current
 * ActionProcessor. The spawned queue keeps its own name, feed, skippable, lockout and lock
 * settings, and takes this action's Waits flag. The lock requirement follows the launched queue:
 * when that queue needs the profile lock, this action reports Consumes, so the lock passes to the
 * spawned queue. Validation walks the launched queue recursively to catch a critical launch that
 * comes after an earlier action has already consumed the lock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu( "" )]
public class LaunchActionAction : Action {

    public ActionQueue m_actionQueueToLaunch;

    public override string ActionName
    {
        get
        {
            return "Launch Action";
        }
    }


    public override ProfileLockRequirement LockRequirement
    {
        get
        {
            if ( CanLaunchCritical() ) 
                return ProfileLockRequirement.Consumes;

            return ProfileLockRequirement.None;
        }
    }

    public ActionQueue ActionQueueToLaunch
    {
        get { return m_actionQueueToLaunch; }
    }


    protected override IEnumerator _StartAction(ActionProcessor processor)
    {
        ActionQueue launching = ActionQueueToLaunch;
        if ( launching != null )
        {
            processor.Spawn( launching.name, launching.GetActionFeed(), launching.m_skippable, launching.m_lockout, launching.RequiresProfileLock, Waits ); 
        }
        else if ( ConsumesProfileLock )
        {
            processor.SaveAndDropProfileLock();
        }

        yield break;
    }

    public override Coroutine Skip(ActionProcessor processor)
    {
        return StartAction( processor );
    }

    protected override ProfileLockRequirement CheckProfileLockRequirement( ProfileLockRequirement incoming, HashSet< ActionQueue > visited )
    {
        if ( RecursiveRequiresProfileLock( incoming, visited ) )
        {
            // An incoming Consumes means an earlier action already gave up the lock, so launching
            // a lock-requiring queue here is flagged as an error. The result is still Consumes.
            if ( incoming == ProfileLockRequirement.Consumes )
            {
                ErrorDetected = true;
                ErrorText =  "Cannot perform action \"" + ActionName + "\", criticality is removed by a prior action\n";
            }
            return ProfileLockRequirement.Consumes;
        }

        return ProfileLockRequirement.None;
    }

    protected bool RecursiveRequiresProfileLock( ProfileLockRequirement incoming, HashSet< ActionQueue > visited )
    {
        if ( ActionQueueToLaunch == null )
        {
            return false;
        }

        // The visited set is copied so that queues marked while exploring this launch do not leak
        // into the caller's set. Each branch of the walk starts from only what its ancestors have
        // seen.
        HashSet< ActionQueue > visitedLocal = new HashSet< ActionQueue >( visited );
        if ( ActionQueueToLaunch.RecursiveRequiresProfileLock( incoming, visitedLocal ) )
        {
            return true;
        }

        return false;
    }

    protected bool CanLaunchCritical()
    {
        if ( ActionQueueToLaunch == null ) 
        { 
            return false; 
        }

        if ( ActionQueueToLaunch.RequiresProfileLock ) 
        {
            return true; 
        }

        return false;
    }
}
