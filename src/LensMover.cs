using UnityEngine;

public class LensMover : MonoBehaviour
{
	public bool Active
	{
		get
		{
			return (null == this.ActiveVar || this.ActiveVar.Value) && this.m_bActive;
		}
	}

	private void UpdateOffset()
	{
		if (!this.m_bActive)
		{
			return;
		}
		this.Offset = (this.Offset + 1f) % 1f;
		if (this.LimitMovement)
		{
			if (this.Offset < this.LeftLimit)
			{
				this.Offset = this.LeftLimit;
			}
			else if (this.Offset > this.RightLimit)
			{
				this.Offset = this.RightLimit;
			}
		}
		float num = this.Offset - this.m_fOldOffset;
		foreach (ScrollerData scrollerData in this.Scrollers)
		{
			Vector2 textureOffset = scrollerData.AttachedMaterial.GetTextureOffset("_MainTex");
			textureOffset.x += num;
			scrollerData.AttachedMaterial.SetTextureOffset("_MainTex", textureOffset);
		}
		num *= base.transform.localScale.x;
		foreach (Transform transform in this.Movers)
		{
			float num2 = transform.position.x - num;
			num2 += ((num2 <= base.transform.localScale.x * 0.5f) ? ((num2 >= base.transform.localScale.x * -0.5f) ? 0f : base.transform.localScale.x) : (-base.transform.localScale.x));
			transform.position = new Vector3(num2, transform.position.y, transform.position.z);
		}
		float num3 = 2f * (0.5f - Mathf.Abs(this.Offset - this.GoalOffset));
		float speed = num3 * this.MaxAnimSpeed;
		foreach (Animation animation in this.ProximityAnimations)
		{
			foreach (AnimationState animationState in animation)
			{
				animationState.speed = speed;
			}
		}
		if (Mathf.Abs(num) > 0f)
		{
			this.m_volumePitchCapacitor += this.m_volumePitchIncreaseRate * Time.deltaTime;
		}
		else
		{
			this.m_volumePitchCapacitor -= this.m_volumePitchDecreaseRate * Time.deltaTime;
		}
		this.m_volumePitchCapacitor = Mathf.Clamp01(Mathf.Abs(this.m_volumePitchCapacitor));
		this.SetVolumeAndPitch(this.m_volumePitchCapacitor);
		bool bOnGoal = this.m_bOnGoal;
		this.m_bOnGoal = (Mathf.Abs(this.Offset - this.GoalOffset) < this.GoalRadius);
		if (this.m_bOnGoal && !bOnGoal)
		{
			this.m_fGoalEnteredTime = Time.time;
			if (null != this.OnGoalEntered)
			{
				this.OnGoalEntered.StartActionQueue();
			}
		}
		else if (!this.m_bOnGoal && bOnGoal && null != this.OnGoalLeft)
		{
			this.OnGoalLeft.StartActionQueue();
		}
		this.m_fOldOffset = this.Offset;
	}

	protected virtual void Update()
	{
		this.UpdateOffset();
		if (this.Active)
		{
			if (this.m_bOnGoal && Time.time > this.m_fGoalEnteredTime + this.GoalActivateTime && null != this.OnComplete)
			{
				this.OnComplete.StartActionQueue();
				this.m_bActive = false;
			}
			foreach (ScrollerData scrollerData in this.Scrollers)
			{
				scrollerData.Update();
			}
		}
	}

	protected virtual void Start()
	{
		this.m_bActive = true;
		this.m_bOnGoal = false;
		this.Offset = this.StartOffset;
		this.m_CSound = base.GetComponent<AudioSource>();
		this.m_CVolume = base.GetComponent<RespectGameSFXVolume>();
		if (this.m_CSound != null && this.Active)
		{
			this.SetVolumeAndPitch(0f);
			this.m_CSound.Play();
		}
	}

	private void SetVolumeAndPitch(float a_fValue)
	{
		if (this.ActiveVar != null && !this.ActiveVar.Value)
		{
			a_fValue = 0f;
		}
		if (this.m_CVolume != null)
		{
			this.m_CVolume.m_volumeMultiplier = a_fValue;
		}
		else if (this.m_CSound != null)
		{
			this.m_CSound.volume = a_fValue;
		}
		if (this.m_CSound != null)
		{
			this.m_CSound.pitch = a_fValue;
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
