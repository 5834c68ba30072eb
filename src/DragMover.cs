/*
 * Turns horizontal drag input into changes of the LensMover offset, with a sound driven by drag
 * speed. Input down records the pointer x. Each drag step while active moves Offset against the
 * pointer's motion, scaled by the object's width. Update silences the sound once input is up or
 * the mover is inactive. Pitch and volume ease toward their targets instead of jumping.
 */
using UnityEngine;

public class DragMover : LensMover
{
	public void OnInputDown(Vector3 a_vPoint)
	{
		m_fLastX = a_vPoint.x;
		m_bMouseDown = true;
	}

	public void OnInputDrag(Vector3 a_vPoint)
	{
		if (Active)
		{
			// The change is dx / scale.x * 0.5. For example, a 2-unit drag on a 4-wide object
			// moves Offset by 0.25.
			Offset -= (a_vPoint.x - m_fLastX) / transform.localScale.x * 0.5f;
			SetVolume(Mathf.Abs(a_vPoint.x - m_fLastX) / 10f);
		}
		m_fLastX = a_vPoint.x;
	}

	public void OnInputUp()
	{
		m_bMouseDown = false;
	}

	protected override void Update()
	{
		base.Update();
		// Without input or activity the target is 0, and SetVolume still eases the sound down to
		// it.
		if (!m_bMouseDown || !Active)
		{
			SetVolume(0f);
		}
	}

	private void SetVolume(float a_fValue)
	{
		if (m_CSound != null)
		{
			// Pitch moves by at most deltaTime per call. At pitch 0 with target 1 and a 0.02 s
			// frame, it becomes 0.02.
			float maxStep = Time.deltaTime;
			if (m_CSound.pitch > a_fValue + maxStep)
			{
				a_fValue = m_CSound.pitch - maxStep;
			}
			else if (m_CSound.pitch < a_fValue - maxStep)
			{
				a_fValue = m_CSound.pitch + maxStep;
			}
			m_CSound.pitch = a_fValue;
			if (m_CVolume != null)
			{
				m_CVolume.m_volumeMultiplier = a_fValue;
			}
			else if (m_CSound != null)
			{
				m_CSound.volume = a_fValue;
			}
		}
	}

	protected override void Start()
	{
		base.Start();
		// These are fetched again here because LensMover keeps its own copies private.
		m_CSound = GetComponent<AudioSource>();
		m_CVolume = GetComponent<RespectGameSFXVolume>();
		if (m_CSound != null)
		{
			SetVolume(0f);
			m_CSound.Play();
		}
	}

	private bool m_bMouseDown;

	private float m_fLastX;

	private AudioSource m_CSound;

	private RespectGameSFXVolume m_CVolume;
}
