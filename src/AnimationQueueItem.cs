using System;
using UnityEngine;

[Serializable]
public class AnimationQueueItem
{
    // provided for string-lookup support
    public string name;

    public Animation m_animation;
    public float m_endOverlapTime;
}
