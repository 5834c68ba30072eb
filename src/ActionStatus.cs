using UnityEngine;

//Utility struct to handle returns from LevelAction scripts and similar things.
//Quick to type out and return as the action provides the text displayed to the actor.
public struct ActionStatus
{
    public ProfileLockRequirement LockRequirement;
    public bool ErrorDetected; //if true, don't move
    public string ErrorText;
}
