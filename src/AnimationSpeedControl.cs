using UnityEngine;

/// <summary>
/// This script changes the animation speed for any animations played on this object.
/// </summary>
[AddComponentMenu("Miscellaneous/Animation Utils/Animation Speed Control")]
public class AnimationSpeedControl : MonoBehaviour 
{
	public float Speed = 1.0f;
	void Start ()
	{
		foreach (AnimationState a in animation)
		{
			if (Speed < 0.0f)
			{
				// We're playing backwards, so we need to start at the end
				a.normalizedTime = 1.0f;
			}
			a.speed = Speed;
		}
	} //Start()
}
