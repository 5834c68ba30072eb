/*
 * One Rewind call taking a single bool argument named skipped.
 */
using UnityEngine;

public interface IRewindableAction
{
    void Rewind(bool skipped);
}
