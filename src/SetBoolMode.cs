/*
 * Two modes, SetTrue and SetFalse, valued 0 and 1 in order.
 */
using UnityEngine;

public enum SetBoolMode
{
    SetTrue,
    SetFalse
}
