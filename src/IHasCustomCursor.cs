/*
 * Exposes one read-only CustomCursor property, Cursor, for implementers to supply.
 */
using UnityEngine;

public interface IHasCustomCursor
{
    CustomCursor Cursor { get; }
}
