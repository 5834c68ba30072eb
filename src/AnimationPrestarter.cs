using UnityEngine;

/// <summary>
/// Animation prestarter.
/// </summary>
[AddComponentMenu("Miscellaneous/Animation Utils/Animation Prestarter")]
public class AnimationPrestarter : MonoBehaviour 
{
	/// <summary>
	/// _start time
	/// </summary>
	public float m_startTime;

	/// <summary>
	/// samples all animation states at the start time when enabled
	/// </summary>
	void OnEnable()
	{
		foreach (AnimationState state in animation)
		{
			state.enabled = true;
			state.time = m_startTime;
		}

		animation.Sample();
	}
}
