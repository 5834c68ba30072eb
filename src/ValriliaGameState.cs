/*
 * Four game states valued 0 to 3: SelectGem, SelectBucket, MojoMode, NoClick.
 */
using UnityEngine;

public enum ValriliaGameState
{
    SelectGem,
    SelectBucket,
    MojoMode,
    NoClick
}
