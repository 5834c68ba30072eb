/*
 * Animates a mesh's vertices every frame while its renderer is enabled, moving each vertex from
 * its stored original position by a time-varying sine/cosine offset.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Causes a mesh to bulge over time.
///
/// Works best on highly subdivided spheres.
/// </summary> 
[AddComponentMenu("Effects/Mesh Distorter")]
public class MeshDistortor : MonoBehaviour
{
    [SerializeField] private float m_distance = 10f;
    [SerializeField] private float m_speed = 0.2f;

    private float m_time;
    private Vector3[] m_originals;

    private void OnEnable()
    {
        StartCoroutine(Distort());
    }

    private IEnumerator Distort()
    {
        var m = GetComponent<MeshFilter>().mesh;
        var vs = m.vertices;
        // Originals are cached once and kept across disable and enable, so a restarted coroutine
        // distorts from the undeformed shape rather than the last distorted one.
        var os = m_originals ?? (m_originals = m.vertices);

        while (true)
        {
            if (renderer.enabled)
            {
                m_time += Time.deltaTime * m_speed;
                for (var i = 0; i < m.vertices.Length; i++)
                {
                    var original = os[i];
                    var offset = new Vector3(
                        Mathf.Cos(m_time - original.x),
                        Mathf.Sin(m_time + original.y),
                        Mathf.Sin(m_time + original.z));
                    // Each offset component lies in [-1, 1], so a vertex moves at most m_distance
                    // along each axis from its original.
                    vs[i] = original + offset * m_distance;
                }
                m.vertices = vs;
            }
            yield return 1;
        }
    }
}
