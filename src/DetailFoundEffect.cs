using UnityEngine;

/// <summary>
/// Controls the effect that plays when a detail is found - yellow butterfly fizzle out.
/// </summary>
[AddComponentMenu("Effects/Detail Found")]
public class DetailFoundEffect : MonoBehaviour 
{
    public float m_emitTime;
    public float m_lifeTime;
    protected float m_timeAlive = 0;
    protected bool m_emitting = true;

	protected void Update () 
    {
        m_timeAlive += Time.deltaTime;

        if (m_timeAlive > m_emitTime && m_emitting)
        {
            m_emitting = false;
            GetComponent<ParticleEmitter>().emit = false;
        }
        if (m_timeAlive > m_lifeTime)
        {
            Destroy(gameObject);
        }
	}
}
