/*
 * Abstract component; each subclass chooses which GameObject GetHintTarget returns.
 */
using UnityEngine;

public abstract class HiddenObjectHintDirector : MonoBehaviour
{    
    public abstract GameObject GetHintTarget();
}
