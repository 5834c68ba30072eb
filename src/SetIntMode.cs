/*
 * Two modes, Increment and Set, valued 0 and 1 in order.
 */
using UnityEngine;

public enum SetIntMode
{
    Increment,
    Set
}
