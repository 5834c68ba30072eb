using UnityEngine;

public class DragMover : LensMover
{
	public void OnInputDown(Vector3 a_vPoint)
	{
		this.m_fLastX = a_vPoint.x;
		this.m_bMouseDown = true;
	}

	public void OnInputDrag(Vector3 a_vPoint)
	{
		if (base.Active)
		{
			this.Offset -= (a_vPoint.x - this.m_fLastX) / base.transform.localScale.x * 0.5f;
			this.SetVolume(Mathf.Abs(a_vPoint.x - this.m_fLastX) / 10f);
		}
		this.m_fLastX = a_vPoint.x;
	}

	public void OnInputUp()
	{
		this.m_bMouseDown = false;
	}

	protected override void Update()
	{
		base.Update();
		if (!this.m_bMouseDown || !base.Active)
		{
			this.SetVolume(0f);
		}
	}

	private void SetVolume(float a_fValue)
	{
		if (this.m_CSound != null)
		{
			float num = Time.deltaTime;
			if (this.m_CSound.pitch > a_fValue + num)
			{
				a_fValue = this.m_CSound.pitch - num;
			}
			else if (this.m_CSound.pitch < a_fValue - num)
			{
				a_fValue = this.m_CSound.pitch + num;
			}
			this.m_CSound.pitch = a_fValue;
			if (this.m_CVolume != null)
			{
				this.m_CVolume.m_volumeMultiplier = a_fValue;
			}
			else if (this.m_CSound != null)
			{
				this.m_CSound.volume = a_fValue;
			}
		}
	}

	protected override void Start()
	{
		base.Start();
		this.m_CSound = base.GetComponent<AudioSource>();
		this.m_CVolume = base.GetComponent<RespectGameSFXVolume>();
		if (this.m_CSound != null)
		{
			this.SetVolume(0f);
			this.m_CSound.Play();
		}
	}

	private bool m_bMouseDown;

	private float m_fLastX;

	private AudioSource m_CSound;

	private RespectGameSFXVolume m_CVolume;
}
