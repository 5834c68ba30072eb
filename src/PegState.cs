/*
 * Three peg states with explicit values: Off 0, Alpha 1, Beta 2.
 */
using UnityEngine;

public enum PegState
{
    Off = 0,
    Alpha = 1,
    Beta = 2
}
