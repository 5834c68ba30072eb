/*
 * One parameterless Skip call with no return value, for implementers to define.
 */
using UnityEngine;

public interface ISkippable
{
    void Skip();
}
