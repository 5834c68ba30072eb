using System;
using UnityEngine;

[Serializable]
public class LeverSimonSequence
{
	/// <summary>
	/// Unity's serializer skips auto-properties like this one, unlike the public fields below.
	/// </summary>
	public SpriteUV GoalSpriteUV { get; set; }

	public Sprite GoalSprite;

	public LeverSimonLever[] Levers;
}
