using UnityEngine;

/// <summary>
/// Waypoint provider that causes Wanderers to move across the surface of a mesh.
/// </summary>
[RequireComponent(typeof(MeshCollider))]
public class MeshWanderSurface : WandererWaypointProvider
{
    public int AverageWaypoints;
    public int WaypointRandomness;

    private Mesh m_CMesh;

    private float m_fTotalArea;
    private float[] m_fCumulativeArea;

    public override void GetWaypoints (Wanderer a_CWanderer)
    {
        // Always at least one waypoint. Random.Range on ints excludes its max, so Average 5 and
        // Randomness 2 give 3..6, plus 1 makes 4..7.
        var l_iNumWaypoints = Mathf.Max(AverageWaypoints + Random.Range(-WaypointRandomness, WaypointRandomness), 0) + 1;
        var l_axWaypoints = new Vector3[l_iNumWaypoints];

        for (int i=0; i<l_iNumWaypoints; ++i)
        {
            l_axWaypoints[i] = RandomPoint();
        }

        // Taken before sorting because this point becomes the route's end.
        var l_vEndPoint = l_axWaypoints[l_iNumWaypoints-1];
        var l_vStartPoint = a_CWanderer.transform.position;
        // Orders by distance to start over distance to end, so points near the start come first;
        // the end point divides by zero and normally sorts last.
        System.Array.Sort(l_axWaypoints, delegate(Vector3 a_v1, Vector3 a_v2) 
            { return (Vector3.Distance(a_v1,l_vStartPoint)/Vector3.Distance(a_v1,l_vEndPoint)).CompareTo(Vector3.Distance(a_v2,l_vStartPoint)/Vector3.Distance(a_v2,l_vEndPoint)); });

        for (int i=0; i<l_iNumWaypoints; ++i)
        {
            a_CWanderer.AddWaypoint(l_axWaypoints[i]);
        }
    }

    void Awake ()
    {
        m_CMesh = GetComponent<MeshCollider>().sharedMesh;

        m_fCumulativeArea = new float[m_CMesh.triangles.Length/3];
        for (int t=0; t<m_CMesh.triangles.Length; t+=3)
        {
            // Figure out the area of this triangle (for triangle-randoming)
            Vector3 l_v1 = m_CMesh.vertices[m_CMesh.triangles[t+0]];
            Vector3 l_v2 = m_CMesh.vertices[m_CMesh.triangles[t+1]];
            Vector3 l_v3 = m_CMesh.vertices[m_CMesh.triangles[t+2]];
            float l_fTriangleArea = Mathfx.TriangleArea(l_v1, l_v2, l_v3);

            m_fTotalArea += l_fTriangleArea;

            // Running sum, never decreasing, and the last entry equals the total. Areas 2, 3, 5
            // give 2, 5, 10.
            m_fCumulativeArea[t/3] = m_fTotalArea;
        }
    }

    /// <summary>
    /// Picks a triangle with probability proportional to its area by finding the first cumulative
    /// entry at or above a roll in 0..total. With 2, 5, 10, a roll of 4 gives index 1.
    /// </summary>
    private int RandomTriangleByArea ()
    {
        // Find a random triangle
        float l_fRandomArea = Random.Range (0, m_fTotalArea);

        // Binary search the sorted m_fCumulativeArea for the triangle we roll
        int l_iLowerBound = 0;
        int l_iUpperBound = m_fCumulativeArea.Length;
        int l_iSearchIndex = (l_iUpperBound-l_iLowerBound)/2 + l_iLowerBound;

        while (true)
        {
            if (m_fCumulativeArea[l_iSearchIndex] >= l_fRandomArea)
            {
                // This seems to be the right index, let's check the one before to be sure
                if (l_iSearchIndex == 0 || m_fCumulativeArea[l_iSearchIndex-1] < l_fRandomArea)
                {
                    return l_iSearchIndex;
                }

                // Nope, it wasn't (race car sound)
                l_iUpperBound = l_iSearchIndex;
                l_iSearchIndex = (l_iUpperBound-l_iLowerBound)/2 + l_iLowerBound;
            }
            else
            {
                l_iLowerBound = l_iSearchIndex;
                l_iSearchIndex = (l_iUpperBound-l_iLowerBound)/2 + l_iLowerBound;
            }
        }
    }

    public override Vector3 RandomPoint ()
    {
        // Note - this is assuming the MeshCollider's mesh is set up as triangles without any cut-up vertices.
        //  (i.e. GameObject.CreatePrimitive(PrimitiveType.Capsule); )
        int l_iRandomTriangle = RandomTriangleByArea();

        Vector3 l_vWorldPoint = Randomx.PointInTriangle(m_CMesh.vertices[m_CMesh.triangles[l_iRandomTriangle*3+0]],
                                                        m_CMesh.vertices[m_CMesh.triangles[l_iRandomTriangle*3+1]],
                                                        m_CMesh.vertices[m_CMesh.triangles[l_iRandomTriangle*3+2]]);
        // The sampled point is in mesh space, so it is moved into world space here.
        return transform.TransformPoint(l_vWorldPoint);
    }
}
