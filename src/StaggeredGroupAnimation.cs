/*
 * Plays random groups of its animations at random intervals, never restarting one still running.
 * Awake resets each clip to its first frame and schedules the first start; once that time passes,
 * Update picks a group size and, if enough clips are idle, starts that many idle clips. FinishPlay
 * clears each clip's playing flag after the clip's length, and the next start is rescheduled
 * whether or not a group played.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class StaggeredGroupAnimation : MonoBehaviour
{
	[SerializeField] protected Animation[] m_anims;
	[SerializeField] protected float m_interval1;
	[SerializeField] protected float m_interval2;
	[SerializeField] protected int m_maxGroupSize;
	
	//is flying
	protected bool[] m_playing;
	
	//time to , when is > time, will playanimation
	protected float m_nextPlayTime;

	protected void Awake()
	{
		m_playing = new bool[m_anims.Length];
		m_nextPlayTime = Time.time + UnityEngine.Random.Range(0, m_interval1) + UnityEngine.Random.Range(0, m_interval2);
		
		//force animation rewind
		for(int i = 0; i < m_anims.Length; ++i)
		{
			m_anims[i].Play();
			m_anims[i].Rewind();
			m_anims[i].Sample();
			m_anims[i].Stop();
		}
	}
	
	void Update()
	{	
		// If it is time to start something, stard it.
		if(Time.time > m_nextPlayTime)
		{
			// Integer Range excludes its upper bound, so sizes run from 1 to m_maxGroupSize.
			int groupSize = UnityEngine.Random.Range(0, m_maxGroupSize) + 1;		
			if(Array.FindAll(m_playing, delegate(bool x){return !x;}).Length >= groupSize)
			{	
				int n = 0;
				int init = UnityEngine.Random.Range(0, m_anims.Length);
	
				for(int j = 0; j < m_anims.Length; ++j)
				{
					// Wrapping from a random index spreads picks across the array.
					int k = (init + j) % m_anims.Length;
	
					if(!m_playing[k])
					{
						m_playing[k] = true;
	        			m_anims[k].Stop();
						m_anims[k].Play();
					  	StartCoroutine(FinishPlay(k, m_anims[k].clip.length));
						
						n++;
						
						if(n == groupSize)
						{
							break;
						}
					}
				}
			}
	
			m_nextPlayTime = Time.time + UnityEngine.Random.Range(0, m_interval1) + UnityEngine.Random.Range(0, m_interval2);
		}
	}
	
	IEnumerator FinishPlay(int flightNumber, float time)
	{
		yield return new WaitForSeconds(time);
		m_playing[flightNumber] = false;
	}
}
