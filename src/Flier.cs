/*
 * Moves a floating creature through two alternating phases. While hovering it bobs on a sine wave
 * around a fixed point. While travelling it eases toward the next point supplied by a subclass,
 * dipping and tilting as it moves sideways. Each phase ends at m_fNextEventTime, and each switch
 * resets m_fLastEventTime, which both phases use as their time origin.
 */
using UnityEngine;

public abstract class Flier : MonoBehaviour 
{
    public float AverageSpeed;
    public int MinHoverWobbles;
    public int MaxHoverWobbles;
    public float DipFactor;
    public float TiltFactor;
    public float WobbleAmplitude;
    public float WobbleFactor;

    bool m_bHovering;

    float m_fLastEventTime;
    float m_fNextEventTime;

    Vector3 m_vCurrentHoverPoint;
    Vector3 m_vLastHoverPoint;

	protected virtual void Awake () 
    {
        m_vLastHoverPoint = transform.position;
        m_vCurrentHoverPoint = transform.position;

        m_bHovering = true;
        // Shifts the starting phase back by up to one wobble period. Hovers last (n + 0.5)
        // periods, which brings the sine back to zero as the hover ends; with WobbleFactor = pi
        // one period is 2 s, so n = 1 gives 3 s.
        m_fLastEventTime = Time.time - Random.Range(0, Mathf.PI * 2 / WobbleFactor);
        m_fNextEventTime =
            m_fLastEventTime + Mathf.PI * 2 / WobbleFactor * (Random.Range(0, MaxHoverWobbles) + 0.5f);
	}
	
	protected virtual void Update () 
    {
        if (m_bHovering)
        {
            transform.position =
                m_vCurrentHoverPoint +
                Vector3.up * Mathf.Sin((Time.time - m_fLastEventTime) * WobbleFactor) * WobbleAmplitude;

            if (Time.time > m_fNextEventTime)
            {
                m_bHovering = false;
                m_vLastHoverPoint = m_vCurrentHoverPoint;
                m_vCurrentHoverPoint = GetNextHoverPoint();
                m_fLastEventTime = Time.time;
                m_fNextEventTime =
                    Time.time + Vector3.Distance(m_vCurrentHoverPoint, transform.position) / AverageSpeed;
            }
        }
        else
        {
            var lerp = (Time.time - m_fLastEventTime) / (m_fNextEventTime - m_fLastEventTime);
            var baseTransform = new Vector3(
                Mathf.SmoothStep(m_vLastHoverPoint.x, m_vCurrentHoverPoint.x, lerp),
                Mathf.SmoothStep(m_vLastHoverPoint.y, m_vCurrentHoverPoint.y, lerp),
                transform.position.z);

            // Sampling the path 0.1 earlier gives the sideways step just covered. Tilt is the x
            // distance back to that point, which is negative when moving right. Its size also
            // lowers the flier by DipFactor.
            lerp -= 0.1f;
            var lerpPoint0 = new Vector3(
                Mathf.SmoothStep(m_vLastHoverPoint.x, m_vCurrentHoverPoint.x, lerp),
                Mathf.SmoothStep(m_vLastHoverPoint.y, m_vCurrentHoverPoint.y, lerp),
                transform.position.z);
            var tilt = lerpPoint0.x - baseTransform.x;

            transform.position = baseTransform - Vector3.up * Mathf.Abs(tilt) * DipFactor;
            transform.localEulerAngles = new Vector3(0, 0, tilt * TiltFactor);

            if (Time.time > m_fNextEventTime)
            {
                m_bHovering = true;
                m_fLastEventTime = Time.time;
                m_fNextEventTime =
                    Time.time + Mathf.PI * 2 / WobbleFactor * (Random.Range(MinHoverWobbles, MaxHoverWobbles) + 0.5f);
                m_vCurrentHoverPoint = transform.position;
            }
        }
	}

    protected abstract Vector3 GetNextHoverPoint ();
}
