/*
 * Flies the object along a quadratic curve from its spawn point, through a serialized midpoint, to
 * Amethyst. Amethyst's position is read again each frame, so a moving target is followed. On
 * arrival it destroys the listed objects and, three seconds later, itself.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Fly to Amethyst and then disappear.
/// </summary>
public class AmethystComet : MonoBehaviour 
{
    [SerializeField] private Vector3 m_midpoint;
    [SerializeField] private float m_duration;

    [SerializeField] private GameObject[] m_killOnArrive;

    protected void Start ()
    {
        StartCoroutine(Fly());
    }

	protected IEnumerator Fly () 
    {
        // Determine position of amethyst at start
        var startingPosition = transform.position;
        var endPosition = Amethyst.Position;
        // Start and midpoint z are set 20 less than Amethyst's z, which also overwrites the
        // serialized midpoint's z; the end point keeps Amethyst's own z.
        startingPosition.z = m_midpoint.z = endPosition.z - 20;

        var t = 0f;
        while (t < m_duration) 
        {
            // Determine position of amethyst now
            endPosition = Amethyst.Position;

            var u = t / m_duration;
            var p1 = Vector3.Lerp(startingPosition, m_midpoint, u);
            var p2 = Vector3.Lerp(m_midpoint, endPosition, u);
            // Nested lerps give a quadratic Bezier: at u = 0.5, p = 0.25 start + 0.5 midpoint +
            // 0.25 end.
            var p = Vector3.Lerp(p1, p2, u);
            transform.position = p; 
            yield return 1;
            t += Time.deltaTime;
        }

	    foreach (var o in m_killOnArrive)
	    {
	        Object.Destroy(o);
	    }
        Object.Destroy(gameObject, 3);
    }
}
