/*
 * After the initial delay, starts each sprite animation in order, spreading the starts evenly over
 * the configured total time.
 */
using UnityEngine;
using System.Collections;

public class StaggaredSpriteAnimationPlay : MonoBehaviour
{
	[SerializeField]
	private SpriteAnimation[] m_spriteAnimations;
	
	[SerializeField]
	private float m_initialDelay = 0;

	[SerializeField]
	private float m_timeToStartAll = 3;
	
	// Use this for initialization
	IEnumerator Start ()
	{
		if(m_spriteAnimations.Length == 0)
		{
			m_spriteAnimations = GetComponentsInChildren<SpriteAnimation>();
		}
		
		yield return new WaitForSeconds(m_initialDelay);

		for(int i = 0; i < m_spriteAnimations.Length; ++i)
		{
			m_spriteAnimations[i].Play();
			// For example, 3 seconds over 4 animations gives starts 0.75 seconds apart.
			yield return new WaitForSeconds(m_timeToStartAll  / m_spriteAnimations.Length);	
		}
	}
}
