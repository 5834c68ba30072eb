using System;
using UnityEngine;

/// <summary>
/// Defines a direction for each side of a rotatable tile - connected or not, and bubble particle systems for each.
/// </summary>
[Serializable]
public class PipeRotationTileDirection {
    /// <summary>
    /// Do i connect that way and send data?  (Tightens puzzle up and lets you not skip anything)
    /// </summary>
    public bool Connected;
    /// <summary>
    /// Bubbles for this direction
    /// </summary>
    public ParticleSystem[] Bubbles;
}
