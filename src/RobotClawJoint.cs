/*
 * Holds one serialized claw joint and applies its angle and length to scene objects.
 * ForwardsKinematics turns the base about Z by Angle and places the tip Length units along local
 * X. It also centres the optional arm between base and tip and stretches it.
 */
using UnityEngine;
using System;

[Serializable]
public class RobotClawJoint
{
	public RobotClawJointType m_jointType;
	public GameObject m_jointBase = null;
	public GameObject m_jointTip = null; // Not needed for Jacobian, but needed here for FK.
	public GameObject m_arm = null;
	public float m_angle;
	public float m_rate;
	public float m_minLength = 0;
	public float m_maxLength;
	public float m_deployStartLength;
	public float m_deployEndLength;
	public float m_deployStartAngle;

	public RobotClawJointType JointType { get { return m_jointType; } set { m_jointType = value; } }
	public float Angle { get { return m_angle; } set { m_angle = value; } }
	public float Length { get; set; }
	public float StartLength { get; set; }

	public void ForwardsKinematics()
	{
		m_jointBase.transform.localRotation = Quaternion.Euler(0f, 0f, Angle);
		m_jointTip.transform.localPosition = new Vector3(Length, 0f, 0f);
		if(m_arm)
		{
			m_arm.transform.localPosition = new Vector3(Length / 2f, 0f, 0f);
			// Stretch is Length over StartLength, so Length 4 with StartLength 2 gives the arm a Y
			// scale of 2.
			m_arm.transform.localScale = new Vector3(1f, Length / StartLength, 1f);
		}
	}
}
