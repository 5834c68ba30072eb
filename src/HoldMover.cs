/*
 * Scrolls the LensMover while input is held. Each frame it adds the pointer x times deltaTime
 * times SpeedFactor, so the pointer's side and distance set direction and speed.
 */
using UnityEngine;

public class HoldMover : LensMover
{
	public void OnInputDown(Vector3 a_vPoint)
	{
		if (m_bInputDown)
		{
			OnInputUp();
		}
		m_bInputDown = true;
		m_fPointX = a_vPoint.x;
	}

	public void OnInputDrag(Vector3 a_vPoint)
	{
		m_fPointX = a_vPoint.x;
	}

	public void OnInputUp()
	{
		m_bInputDown = false;
	}

	protected override void Update()
	{
		base.Update();
		if (m_bInputDown && Active)
		{
			Offset += m_fPointX * Time.deltaTime * SpeedFactor;
		}
	}

	public float SpeedFactor;

	private bool m_bInputDown;

	private float m_fPointX;
}
