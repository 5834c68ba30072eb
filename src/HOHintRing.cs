/*
 * Draws a particle diamond around this object's position. Two opposite sides are traced at once,
 * then after a pause the other two. Each side is drawn by moving the one shared emitter along the
 * line and emitting a particle per spacing step. The object is destroyed 20 seconds after the
 * second pair starts.
 */
using UnityEngine;
using System.Collections; 

/// <summary>
/// Makes a diamond out of particles given some side length.
/// </summary>
[AddComponentMenu("Effects/HO Hint")]
public class HOHintRing : MonoBehaviour 
{
    // Set to the raggedness of the lines in order to connect.
    public float m_overlap;
    public float m_slashTime;
    public float m_interSlashTime;
    public float m_particleSpacing;

    public AudioClip m_sound;

    public float m_upperCornerAngle = 90;
	
    protected ParticleEmitter m_emitter;
	
    public float m_sideLength;

    protected IEnumerator Start()
    {
        AudioManager.PlaySFX(m_sound);

        m_emitter = GetComponent<ParticleEmitter>();
        
        var origin = transform.position;

        // Half-widths come from the top corner angle: at 90 degrees with side 1, x = y = about
        // 0.707, so the corners form a square standing on its point.
        var x = Mathf.Sin(Mathf.Deg2Rad * m_upperCornerAngle / 2) * m_sideLength;
        var y = Mathf.Cos(Mathf.Deg2Rad * m_upperCornerAngle / 2) * m_sideLength;

        var topCorner = new Vector3(origin.x, origin.y + y, origin.z);
        var bottomCorner = new Vector3(origin.x, origin.y - y, origin.z);
        var leftCorner = new Vector3(origin.x - x, origin.y, origin.z);
        var rightCorner = new Vector3(origin.x + x, origin.y, origin.z);

        StartCoroutine(DrawSegment(topCorner, rightCorner));
        StartCoroutine(DrawSegment(leftCorner, bottomCorner));
        yield return new WaitForSeconds(m_slashTime + m_interSlashTime);
        StartCoroutine(DrawSegment(topCorner, leftCorner));
        StartCoroutine(DrawSegment(rightCorner, bottomCorner));

		Object.Destroy(gameObject, 20f);
    }

    protected IEnumerator DrawSegment(Vector3 start, Vector3 end)
    {
        var startToEndNormalized = (end - start).normalized;
        // Extends the segment by m_overlap at both ends so neighbouring sides meet at the corners.
        start -= startToEndNormalized * m_overlap;
        end += startToEndNormalized * m_overlap;
        var startToEndMagnitude = (end - start).magnitude;

        var distance = 0f;
        var t = 0f;

        while (true)
        {
            var u = Mathf.InverseLerp(0, m_slashTime, t);
            // Emits until particles cover fraction u of the length; InverseLerp clamps u to 1, so
            // the pass where t reaches m_slashTime fills the remainder and ends the loop.
            while (distance < u * startToEndMagnitude)
            {
                m_emitter.transform.position = start + startToEndNormalized * distance;
                m_emitter.Emit(1);
                distance += m_particleSpacing;
            }

            if (u >= 1f) break;
            yield return 0;
            t += Time.deltaTime;
        }
    }
}
