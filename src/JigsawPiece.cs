/*
 * Models a draggable jigsaw piece that snaps either to placed neighbours in m_joinsWith (floating
 * assembly) or to its own goal point (absolute assembly). Locking builds clusters: a piece follows
 * LockedTo to its cluster root and is reparented under it. A root locked to itself stays fixed and
 * can no longer be dragged. When a drag ends, the proximity check may lock pieces and ask the
 * puzzle to check completion.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// One piece of a jigsaw puzzle. Snaps to a piece it can join with
/// when the center gets close to where it belongs.
/// </summary>
[AddComponentMenu( "Activity/Jigsaw/Puzzle Piece" )]
public class JigsawPiece : MonoBehaviour
{
	public InventoryItem m_item;
	public StateInt m_itemConsumedCountVar;
	
	[SerializeField]
	protected Vector2 m_goalPoint;
	[SerializeField]
	protected Sprite m_shadow;
	
	protected bool m_placed = false;
	protected bool m_locked = false;
	public JigsawPiece[] m_joinsWith = new JigsawPiece[0];
	[SerializeField]
	protected float m_threshold = 24;
	protected int m_clusterSize = 1;
	
	public bool Placed
	{
		get
		{
			return m_placed;
		}
		set
		{
			m_placed = value;
			
			if( m_placed )
			{
				// Placing moves the piece to the puzzle's loose-piece depth, restores its default
				// layer and shows every renderer except the shadow, then stamps the time before
				// the puzzle re-sorts.
				transform.position = new Vector3( transform.position.x, transform.position.y, ParentPuzzle.m_loosePieceZ );
				
				Layer.SetLayerRecursive( gameObject, Layer.GetDefault( gameObject ) );
				
				foreach( Renderer l_renderer in GetComponentsInChildren<Renderer>() )
				{
					if( m_shadow == null ||
					    l_renderer != m_shadow.renderer )
					{
						l_renderer.enabled = true;
					}
				}
				
				Timestamp = Time.time;
				
				ParentPuzzle.SortPieces();
			}
			else
			{
				// Unplacing moves it to the ignore layer and hides it, leaving the shadow renderer
				// as it is.
				Layer.SetLayerRecursive( gameObject, Layer.GetIgnore( gameObject ) );
				
				foreach( Renderer l_renderer in GetComponentsInChildren<Renderer>() )
				{
					if( m_shadow == null ||
					    l_renderer != m_shadow.renderer )
					{
						l_renderer.enabled = false;
					}
				}
			}
		}
	}
	public bool AbsoluteInPlace
	{
		get
		{
			return ClusterRoot.LockedTo == ClusterRoot;
		}
	}
	
	public JigsawPiece LockedTo
	{
		get;
		protected set;
	}
	public JigsawPuzzle ParentPuzzle
	{
		get;
		set;
	}
	public float Timestamp
	{
		get;
		set;
	}
	public bool FloatingAssembly
	{
		get;
		set;
	}
	public bool AbsoluteAssembly
	{
		get;
		set;
	}
	public int Index
	{
		get;
		set;
	}
	public JigsawPiece ClusterRoot
	{
		get
		{
			JigsawPiece l_jpReturn = this;
			if( l_jpReturn.LockedTo != this &&
				l_jpReturn.LockedTo != null )
			{
				// Recurses along LockedTo until it reaches a piece locked to itself or to nothing.
				l_jpReturn = l_jpReturn.LockedTo.ClusterRoot;
			}
			if( l_jpReturn != this &&
				transform.parent != l_jpReturn.transform )
			{
				// Reading the root also reparents this piece under it, so this getter changes the
				// hierarchy.
				transform.parent = l_jpReturn.transform;
			}
			return l_jpReturn;
		}
	}
	public int ClusterSize
	{
		get
		{
			return m_clusterSize;
		}
		set
		{
			m_clusterSize = value;
		}
	}
	public Vector2 GoalPoint
	{
		get
		{
			if( ParentPuzzle.m_finalPieceParent != null )
			{
				Transform t = ParentPuzzle.m_finalPieceParent.transform;
				// With a final parent, the stored goal is taken in that parent's local space and
				// returned relative to the parent's position, so rotation and scale apply but
				// translation does not.
				return t.transform.TransformPoint( m_goalPoint ) - t.position;
			}
			return m_goalPoint;
		}
		protected set
		{
			m_goalPoint = value;
		}
	}
	public void OnInputDown( Vector3 position )
	{
		if( !AbsoluteInPlace )
		{
			ParentPuzzle.Drag( this, position );
			if( m_shadow )
			{
				m_shadow.renderer.enabled = true;
			}
		}
	}
	public void OnDragEnded(  )
	{
		if( m_shadow )
		{
			m_shadow.renderer.enabled = false;
		}
		
		CheckProximity();
		ParentPuzzle.SortPieces();
	}
	[ContextMenu( "Anchor Goal Here" )]
	public void SetGoalAtCurrent()
	{
		if( transform.parent == null )
		{
			m_goalPoint = new Vector2( transform.position.x, transform.position.y );
		}
		else
		{
			m_goalPoint = transform.parent.InverseTransformPoint( transform.position ) + transform.parent.position;
		}
	}
	public void CheckProximity(  )
	{
		if( FloatingAssembly )
		{
			bool l_bSnapped = false;
			for( int i = 0; i < m_joinsWith.Length; ++i )
			{
				if( m_joinsWith[i].Placed )
				{
					Vector2 diff = GoalPoint-m_joinsWith[i].GoalPoint;
					Vector2 actualDiff = transform.position-m_joinsWith[i].transform.position;
					// Compares the expected offset between the two goals with the actual offset.
					// Expected (100,0) and actual (110,5) differ by about 11.2, which is under the
					// default 24, so the clusters join.
					if( (diff-actualDiff).magnitude < m_threshold )
					{
						JigsawPiece other = m_joinsWith[i].ClusterRoot;
						JigsawPiece us = ClusterRoot;
						if( other != us )
						{
							// Whole clusters join: our root locks under the other root, and our
							// cluster's pieces move with it.
							us.LockTo( other );
							l_bSnapped = true;
						}
					}
				}
			}
			if( l_bSnapped )
			{
				ParentPuzzle.CorrectPlacementSFX();
				ParentPuzzle.CheckCompleted();
			}
		}
		if( AbsoluteAssembly && ClusterRoot == this )
		{
			if( (GoalPoint - new Vector2(transform.position.x, transform.position.y)).magnitude < m_threshold )
			{
				ParentPuzzle.CorrectPlacementSFX();
				LockTo( this );
				ParentPuzzle.CheckCompleted();
			}
		}
	}
	public void MoveToGoalPoint(  )
	{
		transform.position = new Vector3( GoalPoint.x, GoalPoint.y, transform.position.z );
	}
	public void LockTo( JigsawPiece jp )
	{
		if( jp == this )
		{
			MoveToGoalPoint();
		}
		else if( jp != null )
		{
			// Always attaches to the target's root, summing the cluster sizes and keeping the
			// later timestamp.
			jp = jp.ClusterRoot;
			jp.ClusterSize += ClusterSize;
			jp.Timestamp = Mathf.Max( Timestamp, jp.Timestamp );
			transform.parent = jp.transform;
			// Keeps the goal-space offset between the two pieces, so the joined cluster lines up.
			transform.position = jp.transform.position + ( Vector3 )( GoalPoint - jp.GoalPoint );
		}
		LockedTo = jp;
	}
	
	public Coroutine FlyToGoalPoint()
	{
		return StartCoroutine( FlyToGoalPointCoroutine() );
	}
	
	protected IEnumerator FlyToGoalPointCoroutine()
	{
		Vector3 start = transform.position;
		Vector3 end = new Vector3( GoalPoint.x,  GoalPoint.y, transform.position.z );
		// t counts seconds, so the flight lasts about one second; the loop ends before t reaches
		// 1, and LockTo then snaps the piece exactly to its goal.
		for( float t = 0; t < 1.0f; t += Time.deltaTime)
        {
			transform.position = Vector3.Lerp( start, end, t );
            yield return 0;
        }
		LockTo( this );
		ParentPuzzle.SaveState();
    }
	
	protected void OnEnable()
	{
		if( m_shadow )
		{
			m_shadow.renderer.enabled = false;
		}
	}
}
