/*
 * Builds a one-triangle mesh whose texture coordinates cut one triangle out of the puzzle image,
 * and rotates it in 120-degree steps when pressed. Direction counts steps from 0 to 2, and the
 * piece is complete at 0. The owning puzzle must set Puzzle before Activate or any input, because
 * scale, grid size, timing and input locking all come from it. After each spin the piece saves the
 * puzzle state and asks the puzzle to check for completion.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (MeshFilter))]
public class TriangleSpinPiece : MonoBehaviour
{
	public bool Right;
	public int Column;
	/// <summary>
	/// The pointed vertex samples the image at Row + 0.5.
	/// </summary>
	public float Row;

	public TriangleSpinPuzzle Puzzle{ get; set; }

	private int m_nDirection;
	private Mesh m_mesh;


	public void Activate( int a_nDirection )
	{
		Vector3[] vertices;
		Vector2[] uv;

		// Right pieces point toward +x and left pieces toward -x; each triangle is centred on its
		// centroid and spans 1 along x, times Scale.
		if ( Right )
		{
			vertices = new Vector3[]
			{
				new Vector3( -0.3333f, 0.57735f, 0 ) * Puzzle.Scale,
				new Vector3( 0.6667f, 0, 0 ) * Puzzle.Scale,
				new Vector3( -0.3333f, -0.57735f, 0 ) * Puzzle.Scale
			};

			// The texture is split into Columns by Rows cells; e.g. Column 2 of 4 spans u 0.5 to
			// 0.75, with the point on the cell's right edge at mid-height.
			uv = new Vector2[]
			{
				new Vector2( (float)(Column) / Puzzle.Columns, Row / Puzzle.Rows ),
				new Vector2( (float)(Column+1) / Puzzle.Columns, (Row+0.5f) / Puzzle.Rows ),
				new Vector2( (float)(Column) / Puzzle.Columns, (Row+1) / Puzzle.Rows )
			};
		}
		else
		{
			vertices = new Vector3[]
			{
				new Vector3( 0.3333f, 0.57735f, 0 ) * Puzzle.Scale,
				new Vector3( 0.3333f, -0.57735f, 0 ) * Puzzle.Scale,
				new Vector3( -0.6667f, 0, 0 ) * Puzzle.Scale
			};

			uv = new Vector2[]
			{
				new Vector2( (float)(Column+1) / Puzzle.Columns, Row / Puzzle.Rows ),
				new Vector2( (float)(Column+1) / Puzzle.Columns, (Row+1) / Puzzle.Rows ),
				new Vector2( (float)(Column) / Puzzle.Columns, (Row+0.5f) / Puzzle.Rows )
			};
		}

		Vector3[] normals = new Vector3[ 3 ];

		for ( int i = 0; i < 3; i++ )
		{
			normals[ i ] = -Vector3.forward;
		}


		int[] triangles = new int[]
		{
			0,
			1,
			2
		};

		// Initialize the mesh
		m_mesh = new Mesh();
		m_mesh.Clear( false );
		m_mesh.name = "Auto-generated sprite";

		// Populate the mesh
		m_mesh.vertices = vertices;
		m_mesh.normals = normals;
		m_mesh.uv = uv;
		m_mesh.triangles = triangles;

		m_mesh.RecalculateBounds();

		// This component creates the mesh, so OnDestroy destroys it.
		GetComponent< MeshFilter >().sharedMesh = m_mesh;

		m_nDirection = a_nDirection;
		// e.g. direction 2 sets a z angle of 240 degrees.
		transform.eulerAngles = new Vector3( 0, 0, m_nDirection * 120 );
	}
     

    public void OnInputDown()
    {
        if (Puzzle.Active && Puzzle.AcceptingInput)
        {

            if ( Puzzle.TurnSound != null )
            {
                AudioManager.PlaySFX( Puzzle.TurnSound );
            }

            StartCoroutine( Spin() );
        }
    }


    public IEnumerator Spin()
    {
        // Input is blocked during the spin and then restored to its earlier value, so spins
        // started during a skip leave input off.
        bool l_bWasAcceptingInput = Puzzle.AcceptingInput;
        Puzzle.AcceptingInput = false;

        float l_fStart = m_nDirection * 120;
        // From direction 2 this lerps from 240 to 360, and the modulo then wraps the direction
        // back to 0.
        float l_fEnd = (m_nDirection + 1) * 120;

        for ( float l_fElapsed = 0; l_fElapsed < Puzzle.TurnTime; l_fElapsed += Time.deltaTime )
        {
			transform.eulerAngles = new Vector3( 0, 0, Mathf.LerpAngle( l_fStart, l_fEnd, l_fElapsed / Puzzle.TurnTime ) );

            yield return 1;
        }

        transform.eulerAngles = new Vector3( 0, 0, l_fEnd );
        m_nDirection = (m_nDirection + 1) % 3;

		Puzzle.SaveState();
        Puzzle.CheckComplete();

        Puzzle.AcceptingInput = l_bWasAcceptingInput;
    }

    public bool Complete
    {
        get
        {
            return m_nDirection == 0;
        }
    }

    public int Direction
    {
        get
        {
            return m_nDirection;
        }
    }

	protected void OnDestroy()
	{
		if ( m_mesh )
		{
			Destroy( m_mesh );
		}
	}
}
