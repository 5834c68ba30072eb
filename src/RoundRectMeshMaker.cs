/*
 * Builds a rounded-rectangle mesh in this object's MeshFilter. GenerateMesh reuses or creates the
 * shared mesh and stores the clamp bounds, then SetToRoundRect lays out a triangle fan whose
 * centre, vertex 0, stays at the origin, using SweepCorner for each corner arc.
 */
using UnityEngine;

public class RoundRectMeshMaker : MonoBehaviour
{
	[SerializeField] protected int m_width;
	[SerializeField] protected int m_height;
	[SerializeField] protected int m_cornerRadius;
	[SerializeField] protected int m_cornerQuality;
	
	protected int m_maxWidth;
	protected int m_maxHeight;
	
	protected Mesh m_mesh;
	
	[ContextMenu("Get Mesh")]
	public void GenerateMesh()
	{
		GenerateMesh(m_width, m_height);
	}
	/// <summary>
	/// The bounds clamp the vertices and scale the UVs, and the overload with no arguments passes
	/// m_width and m_height.
	/// </summary>
	public void GenerateMesh(int maxWidth, int maxHeight)
	{
		var filter = GetComponent<MeshFilter>();
		if(filter.sharedMesh != null)
		{
			m_mesh = filter.sharedMesh;
			filter.sharedMesh.Clear();	
		}
		else
		{
			m_mesh = filter.sharedMesh = new Mesh();
			filter.sharedMesh.hideFlags = HideFlags.HideAndDontSave;	
		}
		
		m_maxWidth = maxWidth;
		m_maxHeight = maxHeight;
		
		SetToRoundRect(m_mesh);
	}
	
	private void SetToRoundRect(Mesh m)
	{
		m.name = "Generated Mesh";
		
		// One centre vertex plus four arcs of m_cornerQuality + 2 vertices each, so a quality of 2
		// gives 17 vertices.
		var vertices = new Vector3[9 + m_cornerQuality * 4];

		float hw = m_width/2f;
		float hh = m_height/2f;

		SweepCorner(vertices, 1, new Vector3(hw - m_cornerRadius, hh - m_cornerRadius, 0), 90,  0);
		SweepCorner(vertices, 3 + m_cornerQuality, new Vector3(hw - m_cornerRadius, -hh + m_cornerRadius, 0), 0 , -90);
		SweepCorner(vertices, 5 + m_cornerQuality*2, new Vector3(-hw + m_cornerRadius, -hh + m_cornerRadius, 0), -90, -180);
		SweepCorner(vertices, 7 + m_cornerQuality*3, new Vector3(-hw + m_cornerRadius, hh - m_cornerRadius, 0), -180, -270);

		// Each triangle is centre, vertex i+1, vertex i+2, and the last one closes the fan from
		// the final vertex back to vertex 1.
		var triangles = new int[(vertices.Length-1)*3];
		
		//join
		for(int i = 0; i < vertices.Length-2; i++)
		{
			triangles[i*3] = 0;
			triangles[i*3+1] = i+1;
			triangles[i*3+2] = i+2;
		}

		triangles[triangles.Length-3] = 0;
		triangles[triangles.Length-2] = vertices.Length-1;
		triangles[triangles.Length-1] = 1;
		
		//map UVs
		var uvs = new Vector2[vertices.Length];
		for(int i = 0; i < vertices.Length; i++)
		{
			// With a bound of 100, x = 50 maps to 1 and x = -50 maps to 0.
			uvs[i] = new Vector2(vertices[i].x/m_maxWidth + 0.5f, vertices[i].y/m_maxHeight + 0.5f);	
		}

		m.vertices = vertices;
		m.triangles = triangles;
		m.uv = uvs;
	}
	
	private void SweepCorner(Vector3[] vertices, int startOffset, Vector3 cornerCenter, float startAngle, float endAngle)
	{
		int totalControlVertices = m_cornerQuality + 2;
		for(int i = 0; i < totalControlVertices; i++)
		{
			// A quality of 0 gives only the start and end angles of each arc.
			float theta = Mathf.Lerp(startAngle, endAngle, (float)i/(totalControlVertices-1)) * Mathf.Deg2Rad;

			vertices[startOffset+i] = cornerCenter + (new Vector3(Mathf.Cos(theta), Mathf.Sin(theta), 0) * m_cornerRadius);
			vertices[startOffset+i].x = Mathf.Clamp(vertices[startOffset+i].x, -m_maxWidth/2f, m_maxWidth/2f);
			vertices[startOffset+i].y = Mathf.Clamp(vertices[startOffset+i].y, -m_maxHeight/2f, m_maxHeight/2f);
		}
	}
	
	private void OnDestroy()
	{
		// This also destroys a shared mesh that was already on the filter and was reused.
		if(m_mesh != null)
		{
			Destroy(m_mesh);
		}
	}
}
