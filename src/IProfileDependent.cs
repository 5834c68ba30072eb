/*
 * One parameterless ProfileReset callback with no return value to implement.
 */
using UnityEngine;

public interface IProfileDependent
{
    void ProfileReset();
}
