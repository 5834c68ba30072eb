/*
 * On input release, plays its optional sound and asks its linear combo puzzle to check for
 * completion.
 */
using System;
using UnityEngine;

[AddComponentMenu("Activity/Linear Combo Lock/Activator Button")]
public class LinearComboActivator : MonoBehaviour
{
	protected void OnInputUp()
	{
		if (m_sfx)
		{
			AudioManager.PlaySFX(m_sfx);
		}
		m_puzzle.CheckCompleted();
	}

	public LinearComboPuzzle m_puzzle;

	public AudioClip m_sfx;
}
