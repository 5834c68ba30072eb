/*
 * Exposes a Font plus calls to rebuild a mesh and request characters.
 */
using UnityEngine;

public interface IDynamicFontUser
{
    Font Font { get; }
    void RebuildMesh();
    void RequestCharacters();
}
