/*
 * Removes a score popup after it plays. With a particle system, the number goes when its animation
 * clip ends and the whole object goes once the particles die. Otherwise the object goes after the
 * clip.
 */
using UnityEngine;
using System.Collections;

public class ScoreChunk : MonoBehaviour
{
	[SerializeField] protected Number3D m_number3D = null;
	[SerializeField] protected ParticleSystem m_particleSystem = null;

	public Number3D Number3D { get { return m_number3D; } set { m_number3D = value; } }

	protected IEnumerator Start()
	{
		if(m_particleSystem)
		{
			Destroy(m_number3D.gameObject, animation.clip.length);
			while(m_particleSystem.IsAlive())
			{
				yield return 0;
			}
			Destroy(gameObject);
		}
		else
		{
			Destroy(gameObject, animation.clip.length);
		}
	}
}
