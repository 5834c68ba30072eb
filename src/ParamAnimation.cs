using UnityEngine;

/// <summary>
/// Scale from 0 to 1 in a certain position of the animation
/// </summary>
[RequireComponent(typeof(Animation))]
public class ParamAnimation : MonoBehaviour
{
	/// <summary>
	/// Position within the animation.
	/// </summary>
	private float m_position = 0.0f;
	public float Position
	{
		get
		{
			return m_position;
		}
		set
		{
			if (m_position != Mathf.Clamp01(value))
			{
				m_position = Mathf.Clamp01(value);
				Sample(m_position);
			}
		}
	}

	/// <summary>
	/// Sample the animation from a certain position.
	/// </summary>
	/// <param name="value">Value.</param>
	private void Sample(float value)
	{
		animation.Play();
		animation[animation.clip.name].time = Mathf.Clamp01(m_position) * animation.clip.length;
		animation.Sample();
		animation.Stop();
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		Sample(0);
	}
}
