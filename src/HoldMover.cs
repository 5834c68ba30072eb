using UnityEngine;

public class HoldMover : LensMover
{
	public void OnInputDown(Vector3 a_vPoint)
	{
		if (this.m_bInputDown)
		{
			this.OnInputUp();
		}
		this.m_bInputDown = true;
		this.m_fPointX = a_vPoint.x;
	}

	public void OnInputDrag(Vector3 a_vPoint)
	{
		this.m_fPointX = a_vPoint.x;
	}

	public void OnInputUp()
	{
		this.m_bInputDown = false;
	}

	protected override void Update()
	{
		base.Update();
		if (this.m_bInputDown && base.Active)
		{
			this.Offset += this.m_fPointX * Time.deltaTime * this.SpeedFactor;
		}
	}

	public float SpeedFactor;

	private bool m_bInputDown;

	private float m_fPointX;
}
