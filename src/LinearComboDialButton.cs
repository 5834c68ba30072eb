/*
 * On release, plays the optional sound and moves the linked dial by m_adjustment symbols; negative
 * values scroll the other way.
 */
using UnityEngine;

[AddComponentMenu("Activity/Linear Combo Lock/Adjuster Button")]
public class LinearComboDialButton : MonoBehaviour
{
	public LinearComboDial m_dial;
	public AudioClip m_sfx;
	public int m_adjustment = 0;
	
	protected void OnInputUp ()
	{
		if (m_sfx)
			AudioManager.PlaySFX(m_sfx);
		m_dial.Move(m_adjustment);
	}
}
