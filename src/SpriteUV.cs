/*
 * Asset describing one sprite region in an atlas, with its flags and size.
 */
using UnityEngine;

public class SpriteUV
    : ScriptableObject
{
    public Atlas atlas;
    public bool solid;
    public bool transposed;
    public Rect uvs;
    public Vector2 size;
}
