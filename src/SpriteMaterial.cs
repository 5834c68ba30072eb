/*
 * Nine sprite material kinds, valued 0 to 8 in declared order.
 */
using UnityEngine;

public enum SpriteMaterial
{
    Solid,
    AlphaBlended,
    PremultipliedAlpha,
    Additive,
    Multiplicative,
    MaskSolid,
    MaskAdditive,
    MaskedAdditive,
    MaskedAlphaBlended
}
