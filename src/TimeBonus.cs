/*
 * Serializable pair of a time value and a score bonus, with read-write properties.
 */
using UnityEngine;

[System.Serializable]
public class TimeBonus
{
	[SerializeField] protected float m_maxTime;
	[SerializeField] protected int m_scoreBonus;

	public float MaxTime { get { return m_maxTime; } set { m_maxTime = value; } }
	public int ScoreBonus { get { return m_scoreBonus; } set { m_scoreBonus = value; } }
}
