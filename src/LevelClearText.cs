/*
 * Animates the text's mesh each frame: every character quad (four vertices per character, starting
 * at index i*4) grows in from an oversized scale, bobs up and down on a cosine, and takes a colour
 * from a gradient that cycles along the text. Go starts the coroutine, which claims a new id; a
 * later Go or Stop bumps the shared id so the older loop exits on its next frame and writes the
 * unscaled vertices back.
 */
using UnityEngine;
using System.Collections;

public class LevelClearText : SpriteText {
    [SerializeField]
    protected float m_bouncePeriod;
    [SerializeField]
    protected float m_bounceAmplitude;
    [SerializeField]
    protected float m_bounceCharWidth;

    [SerializeField]
    protected float m_initialOversizeFactor;
    [SerializeField]
    protected float m_oversizeTime;

    [SerializeField]
    protected Gradient m_color;
    [SerializeField]
    protected float m_colorPeriod;
    [SerializeField]
    protected float m_colorCharWidth;

    /// <summary>
    /// Incremented by each Go and Stop; a running coroutine keeps going only while its own id still
    /// matches this value.
    /// </summary>
    protected int m_currentCoroutineId;

    [ContextMenu("Go")]
    public Coroutine Go() {
        return StartCoroutine(_Go());
    }

    public void Stop() {
        GetNewCoroutineID();
    }

    protected int GetNewCoroutineID() {
        return ++m_currentCoroutineId;
    }

    protected int CurrentCoroutineID {
        get { return m_currentCoroutineId; }
    }

    private IEnumerator _Go() {
        int id = GetNewCoroutineID();

        Mesh mesh = null;

        float startTime = Time.time;

        Vector3[] startVertices = null,
                  vertices = null;
        Vector2[] startUV = null;
        Color[] colors = null;
        int[] startTriangles = null;

        // Checked once per frame, so after Stop the loop still finishes the frame it is in before
        // ending.
        while (id == CurrentCoroutineID) {
            // The mesh and its starting data are read only once; if the MeshFilter has no shared
            // mesh, the coroutine ends without touching anything.
            if (mesh == null) {
                mesh = GetComponent <MeshFilter>().sharedMesh;
                if (mesh != null) {
                    startVertices = mesh.vertices;
                    vertices = new Vector3[startVertices.Length];
                    startUV = mesh.uv;
                    colors = new Color[vertices.Length];
                    startTriangles = mesh.triangles;
                } else {
                    break;
                }
            }
            for (int i = 0; i < Text.Length; ++i) {
                float bounceParam = (Time.time - startTime) / m_bouncePeriod;
                // Staggers when characters appear: with 10 characters and m_bounceCharWidth 2,
                // character 5 appears once bounceParam reaches 1, one bounce period after start.
                float minBounceParamForDisplay =
                    i * m_bounceCharWidth / Text.Length;

                float letterScale;
                Vector3 letterOffset;

                // A zero scale collapses the quad onto its centre, so the character is hidden.
                if (bounceParam < minBounceParamForDisplay) {
                    letterScale = 0;
                    letterOffset = Vector3.zero;
                } else {
                    // Lerp clamps its parameter, so the scale falls from m_initialOversizeFactor
                    // to 1 over m_oversizeTime bounce periods and then stays at 1.
                    letterScale = Mathf.Lerp(
                        m_initialOversizeFactor, 1,
                        (bounceParam - minBounceParamForDisplay) /
                         m_oversizeTime);
                    letterOffset = Vector3.up * m_bounceAmplitude *
                                   Mathf.Cos(Mathf.PI * 2 *
                                    (bounceParam - minBounceParamForDisplay))
                                   * letterScale +
                                   Vector3.right * (letterScale - 1) *
                                   FontSize * 0.3f;
                }

                Vector3 letterCenter = (startVertices[i * 4] +
                    startVertices[i * 4 + 1] + startVertices[i * 4 + 2] +
                    startVertices[i * 4 + 3]) / 4;

                vertices[i * 4] = letterCenter + (startVertices[i * 4] -
                    letterCenter) * letterScale + letterOffset;

                vertices[i * 4 + 1] = letterCenter + (startVertices[i * 4 + 1] -
                    letterCenter) * letterScale + letterOffset;

                vertices[i * 4 + 2] = letterCenter + (startVertices[i * 4 + 2] -
                    letterCenter) * letterScale + letterOffset;

                vertices[i * 4 + 3] = letterCenter + (startVertices[i * 4 + 3] -
                    letterCenter) * letterScale + letterOffset;

                // Uses absolute time rather than startTime; Repeat wraps the value into the 0 to 1
                // range the gradient expects.
                float colorParam = Mathf.Repeat((Time.time +
                        i * m_colorCharWidth) / m_colorPeriod, 1);
                Color c = m_color.Evaluate(colorParam);
                colors[i * 4] = c;
                colors[i * 4 + 1] = c;
                colors[i * 4 + 2] = c;
                colors[i * 4 + 3] = c;
            }

            // Clearing first lets the vertex count change before triangles are reassigned, since
            // triangle indices are checked against the current vertices.
            mesh.Clear();
            mesh.vertices = vertices;
            mesh.uv = startUV;
            mesh.triangles = startTriangles;
            mesh.colors = colors;
            yield return 0;
        }

        // Restores the original geometry; the colours keep their last computed values.
        if (mesh != null) {
            mesh.Clear();
            mesh.vertices = startVertices;
            mesh.triangles = startTriangles;
            mesh.uv = startUV;
            mesh.colors = colors;
        }
    }
}
