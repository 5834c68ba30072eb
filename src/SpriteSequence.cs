/*
 * Asset holding sprite frames and a separate array of 2D offsets.
 */
using UnityEngine;

public class SpriteSequence
    : ScriptableObject
{
    public SpriteUV[] sprites;
    public Vector2[] offsets;
}
