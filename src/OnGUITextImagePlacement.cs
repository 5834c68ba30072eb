/*
 * Two placements, ABOVE and BELOW, valued 0 and 1 in order.
 */
using UnityEngine;

public enum OnGUITextImagePlacement
{
    ABOVE,
    BELOW
}
