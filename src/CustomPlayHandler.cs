/*
 * The first instance to wake is kept statically so the static Play can start its OnPlay action
 * queue, if it has one.
 */
using UnityEngine;

public class CustomPlayHandler : MonoBehaviour
{
    protected static CustomPlayHandler s_CInstance = null;
    public ActionQueue OnPlay;
    private void Awake()
    {
         // A later duplicate only logs a warning, and the first instance stays registered.
         if( null != s_CInstance)
        {
            Debug.LogWarning("An instance of CustomPlayHandler already exists");
            return;
        }

        s_CInstance = this;
    }

    public static void Play()
    {
        if( null == s_CInstance)
        {
            Debug.LogError("No instance of CustomPlayHandler exists");
            return;
        }

        if ( null != s_CInstance.OnPlay)
            s_CInstance.OnPlay.StartActionQueue();
    }
}
