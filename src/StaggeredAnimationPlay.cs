/*
 * When StaggeredPlay is called, plays each assigned Animation in array order, waiting the fixed
 * delay after each launch.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// Trigger staggered an animation play sequence.
/// </summary>
[AddComponentMenu("Miscellaneous/Animation Utils/Staggered Animation Play")]
public class StaggeredAnimationPlay : MonoBehaviour {

	public Animation[] m_animations;
	public float m_interLaunchDelay;

	public void StaggeredPlay() {
		StartCoroutine(StaggeredPlayCoroutine());
	}

	protected IEnumerator StaggeredPlayCoroutine() {
		for (int i = 0; i < m_animations.Length; ++i) {
			m_animations[i].Play();
			// The wait follows the last launch too, ending the coroutine one delay later.
			yield return new WaitForSeconds(m_interLaunchDelay);
		}
	}
}
