/*
 * Gives static access to one badge animation. Show and Hide play it, move every state to its end
 * or start, sample that pose and stop, so the badge changes instantly; Animate plays it normally.
 * Awake stores the latest instance, and every call does nothing if none exists.
 */
using UnityEngine;

/// <summary>
/// Manages the heads-up display when the title is complete.
/// </summary>
[AddComponentMenu("GUI/Node Complete Badge")]
public class NodeCompleteBadge : GameGUIItem
{
	protected static NodeCompleteBadge m_instance = null;
	
	public static void Show()
	{
		if(m_instance)
		{
			m_instance.animation.Play();
			foreach(AnimationState state in m_instance.animation)
			{
				state.normalizedTime = 1.0f;
			}
			m_instance.animation.Sample();
			m_instance.animation.Stop();
		}
	}
	
	public static void Animate()
	{
		if(m_instance)
		{
			m_instance.animation.Play();
		}
	}
	
	public static void Hide()
	{
		if(m_instance)
		{
			m_instance.animation.Play();
			foreach(AnimationState state in m_instance.animation)
			{
				state.normalizedTime = 0.0f;
			}
			m_instance.animation.Sample();
			m_instance.animation.Stop();
		}
	}

	protected override void Awake()
	{
		base.Awake();
		m_instance = this;
	}
}
