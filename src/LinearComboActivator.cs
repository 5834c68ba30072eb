using System;
using UnityEngine;

[AddComponentMenu("Activity/Linear Combo Lock/Activator Button")]
public class LinearComboActivator : MonoBehaviour
{
	protected void OnInputUp()
	{
		if (this.m_sfx)
		{
			AudioManager.PlaySFX(this.m_sfx);
		}
		this.m_puzzle.CheckCompleted();
	}

	public LinearComboPuzzle m_puzzle;

	public AudioClip m_sfx;
}
