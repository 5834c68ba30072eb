/*
 * Base for offset-driven movers. It keeps Offset wrapped in [0,1) and, each frame, shifts scroller
 * textures and wraps mover transforms by the change in Offset. It also drives animation speed and
 * sound from that change, and fires action queues as the offset enters or leaves a goal window.
 * While active, Update fires OnComplete once the offset has stayed on goal for GoalActivateTime,
 * and advances each scroller. Subclasses change Offset and call base Update and Start.
 */
using UnityEngine;

public class LensMover : MonoBehaviour
{
	public bool Active
	{
		get
		{
			// UpdateOffset checks only m_bActive, so offset motion and its effects continue even
			// while ActiveVar is false.
			return (null == ActiveVar || ActiveVar.Value) && m_bActive;
		}
	}

	private void UpdateOffset()
	{
		if (!m_bActive)
		{
			return;
		}
		// Wraps any value above -1. For example, 1.2 becomes 0.2 and -0.3 becomes 0.7. Clamping to
		// the limits happens after wrapping.
		Offset = (Offset + 1f) % 1f;
		if (LimitMovement)
		{
			if (Offset < LeftLimit)
			{
				Offset = LeftLimit;
			}
			else if (Offset > RightLimit)
			{
				Offset = RightLimit;
			}
		}
		// Across the wrap, for example from 0.95 to 0.05, delta is -0.9 rather than +0.1.
		float delta = Offset - m_fOldOffset;
		foreach (ScrollerData scrollerData in Scrollers)
		{
			Vector2 textureOffset = scrollerData.AttachedMaterial.GetTextureOffset("_MainTex");
			textureOffset.x += delta;
			scrollerData.AttachedMaterial.SetTextureOffset("_MainTex", textureOffset);
		}
		delta *= transform.localScale.x;
		foreach (Transform mover in Movers)
		{
			float x = mover.position.x - delta;
			// Movers wrap within a band one object-width wide around world x 0. With scale 4, a
			// mover at x 2.5 moves to -1.5.
			x += ((x <= transform.localScale.x * 0.5f) ? ((x >= transform.localScale.x * -0.5f) ? 0f : transform.localScale.x) : (-transform.localScale.x));
			mover.position = new Vector3(x, mover.position.y, mover.position.z);
		}
		// Proximity is 1 on the goal, 0 half a unit away, and negative beyond that. At 0.25 off it
		// is 0.5, so animations run at half MaxAnimSpeed.
		float proximity = 2f * (0.5f - Mathf.Abs(Offset - GoalOffset));
		float speed = proximity * MaxAnimSpeed;
		foreach (Animation animation in ProximityAnimations)
		{
			foreach (AnimationState animationState in animation)
			{
				animationState.speed = speed;
			}
		}
		if (Mathf.Abs(delta) > 0f)
		{
			m_volumePitchCapacitor += m_volumePitchIncreaseRate * Time.deltaTime;
		}
		else
		{
			m_volumePitchCapacitor -= m_volumePitchDecreaseRate * Time.deltaTime;
		}
		// Abs is taken before clamping, so an undershoot to -0.1 becomes 0.1 rather than 0.
		m_volumePitchCapacitor = Mathf.Clamp01(Mathf.Abs(m_volumePitchCapacitor));
		SetVolumeAndPitch(m_volumePitchCapacitor);
		bool bWasOnGoal = m_bOnGoal;
		// The distance is not wrapped, so offset 0.98 against goal 0.02 counts as 0.96 away.
		m_bOnGoal = (Mathf.Abs(Offset - GoalOffset) < GoalRadius);
		if (m_bOnGoal && !bWasOnGoal)
		{
			m_fGoalEnteredTime = Time.time;
			if (null != OnGoalEntered)
			{
				OnGoalEntered.StartActionQueue();
			}
		}
		else if (!m_bOnGoal && bWasOnGoal && null != OnGoalLeft)
		{
			OnGoalLeft.StartActionQueue();
		}
		m_fOldOffset = Offset;
	}

	protected virtual void Update()
	{
		UpdateOffset();
		if (Active)
		{
			// Completion clears m_bActive, which also freezes UpdateOffset and keeps OnComplete
			// from firing again.
			if (m_bOnGoal && Time.time > m_fGoalEnteredTime + GoalActivateTime && null != OnComplete)
			{
				OnComplete.StartActionQueue();
				m_bActive = false;
			}
			foreach (ScrollerData scrollerData in Scrollers)
			{
				scrollerData.Update();
			}
		}
	}

	protected virtual void Start()
	{
		m_bActive = true;
		m_bOnGoal = false;
		// m_fOldOffset is still 0 here, so the first UpdateOffset shifts textures and movers by
		// the whole start offset.
		Offset = StartOffset;
		m_CSound = GetComponent<AudioSource>();
		m_CVolume = GetComponent<RespectGameSFXVolume>();
		if (m_CSound != null && Active)
		{
			SetVolumeAndPitch(0f);
			m_CSound.Play();
		}
	}

	private void SetVolumeAndPitch(float a_fValue)
	{
		// A false ActiveVar silences the sound whatever the capacitor holds.
		if (ActiveVar != null && !ActiveVar.Value)
		{
			a_fValue = 0f;
		}
		if (m_CVolume != null)
		{
			m_CVolume.m_volumeMultiplier = a_fValue;
		}
		else if (m_CSound != null)
		{
			m_CSound.volume = a_fValue;
		}
		if (m_CSound != null)
		{
			m_CSound.pitch = a_fValue;
		}
	}

	public float GoalOffset;

	public float GoalRadius;

	public float GoalActivateTime;

	public float StartOffset;

	public ActionQueue OnGoalEntered;

	public ActionQueue OnGoalLeft;

	public ActionQueue OnComplete;

	public ScrollerData[] Scrollers;

	public Transform[] Movers;

	public bool LimitMovement;

	public float LeftLimit;

	public float RightLimit;

	public Animation[] ProximityAnimations;

	public float MaxAnimSpeed;

	public StateBool ActiveVar;

	public float m_volumePitchIncreaseRate;

	public float m_volumePitchDecreaseRate;

	public float Offset;

	private float m_fOldOffset;

	private bool m_bOnGoal;

	private float m_fGoalEnteredTime;

	private bool m_bActive;

	private AudioSource m_CSound;

	private RespectGameSFXVolume m_CVolume;

	private float m_volumePitchCapacitor;
}
