using UnityEngine;

/// <summary>
/// "Pie Countdown" with floats [0,1] determining percentage filled.
/// </summary>
public class WaveClock : MonoBehaviour {

    #region Properties

    /// <summary>
    /// Control how much of the mesh to display [0,1].
    /// Used primarily for "Pie Countdown" effects.
    /// The effect is diminished by fewer vertices in the mesh.
    /// </summary>
    public float Display {
        get { return m_display; }
        // Clamping keeps the arc within one full turn and the gradient lookup within [0,1].
        set { m_display = Mathf.Clamp01(value); RebuildMesh(); }
    }

    #endregion

    #region Serialized Fields

    [SerializeField]
    protected int m_vertexCount;

    [SerializeField]
    protected Gradient m_color;

    [SerializeField]
    protected Sprite[] m_pips;

    [SerializeField]
    protected SpriteUV m_greenPip;

    [SerializeField]
    protected SpriteUV m_greyPip;

    #endregion

    #region Private Fields

    private float m_display;

    private Mesh m_mesh;

    #endregion

    #region Private Methods
    public void DisplayWaveCount(int done, int total)
    {

        for (int i = 0; i < done && i < m_pips.Length; ++i){
            m_pips[i].SetSpriteUV(m_greenPip);
        }

        // Pips from done up to total turn grey, and pips from total onward are cleared. Every loop
        // stops at m_pips.Length.
        for (int i = done; i < total && i < m_pips.Length; ++i) {
            m_pips[i].SetSpriteUV(m_greyPip);
        }
        for (int i = total; i < m_pips.Length; ++i) {
            m_pips[i].SetSpriteUV(null);
        }
    }

    /// <summary>
    /// Building a new mesh every time the Display property is changed.
    /// Pie timer: 
    /// Vertices start at (0,0,0) and count counter-clockwise, 
    /// starting at the top, towards (0,1,0).
    /// </summary>
    private void RebuildMesh() {
        if (m_mesh == null) {
            m_mesh = new Mesh();
            m_mesh.name = "Generated Mesh";

            // Notify Mesh Renderer of our new resource
            GetComponent<MeshFilter>().sharedMesh = m_mesh;
        }

        // Resetting
        m_mesh.Clear();
        // Clear comes first and vertices are set before triangles, so the triangle indices are
        // always checked against the current vertex array.
        m_mesh.vertices = GetVertices();
        m_mesh.triangles = GetTriangles();

        // Updating the Color based on the Display Value
        GetComponent<MeshRenderer>().material.color = m_color.Evaluate(Display);
    }

    /// <summary>
    /// Calculates Pie Fractions. 
    /// </summary>
    /// <see cref="http://en.wikipedia.org/wiki/Unit_circle"/>
    private Vector3[] GetVertices() {
        Vector3[] vertices = new Vector3[m_vertexCount + 1];
        vertices[0] = Vector3.zero;

        float maxRadians = 2 * Mathf.PI * Display;

        // Pie Rotation Order:
        for (int i = 0; i < m_vertexCount; ++i) {
            // Dividing by m_vertexCount - 1 puts the last vertex exactly at maxRadians, so the arc
            // ends where Display says. For example, 5 vertices with Display 1 gives steps of 2π/4,
            // a quarter turn each.
            float theta = (maxRadians * i) / (m_vertexCount - 1);

            // Rotation Correction, Same as: Vector3.up (0, 1, 0) * 90 (PI/2)
            theta += (Mathf.PI / 2);

            vertices[i + 1] = new Vector3(Mathf.Cos(theta), Mathf.Sin(theta), 0);
        }

        return vertices;
    }

    #region Wiki Snippet - Polar Data

    /// <summary>
    /// Calculates Pie Triangles for Polar System
    /// </summary>
    private int[] GetTriangles() {
        int triangleCount = m_vertexCount - 1;
        int[] tris = new int[triangleCount * 3];

        // Creating clockwise triangles.
        for (int i = 0; i < triangleCount; ++i) {
            tris[(i * 3)] = 0;
            // Vertices run counter-clockwise, so taking i + 2 before i + 1 gives clockwise
            // winding, which Unity renders as front-facing. Each triangle fans out from the centre
            // vertex 0.
            tris[(i * 3) + 1] = i + 2;
            tris[(i * 3) + 2] = i + 1;
        }

        return tris;
    }

    #endregion

    #region Unity Methods

    private void OnDestroy() {
        if (m_mesh != null) {
            // Destroy the mesh and the material instance we generated.
            Destroy(m_mesh);
            // Reading .material in RebuildMesh gives this renderer its own material instance, and
            // it is destroyed here with the mesh.
            Destroy(GetComponent<MeshRenderer>().sharedMaterial);
        }
    }
    #endregion

    #endregion
}
