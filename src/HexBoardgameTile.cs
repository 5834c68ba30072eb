/*
 * Keeps the pieces currently controlling this tile, with at most one entry per piece. Each entry
 * carries an optional copy of an effect, parented to the tile at its local origin. The tile counts
 * as controlled while any entry remains.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Helper class that represents one of the hexagonal tiles
/// in a hex board game. Tracks how many controllers affect
/// it and updates accordingly.
/// </summary>
public class HexBoardgameTile : MonoBehaviour
{
	struct HexBoardgameController
	{
		public HexBoardgamePiece Piece;
		public GameObject Effect;
		
		public HexBoardgameController( HexBoardgamePiece a_CPiece, GameObject a_CEffect )
		{
			Piece = a_CPiece;
			Effect = a_CEffect;
		}
	}
	
	private List<HexBoardgameController> m_CControllers;
	
	private void Awake()
	{
		m_CControllers = new List<HexBoardgameController>();
	}

	public void AddController( HexBoardgamePiece a_CControllingPiece, GameObject a_CEffect )
	{
		// Adding a piece that is already present does nothing, so no second effect is spawned.
		if ( ControlledBy( a_CControllingPiece ) == -1 )
		{
			if( a_CEffect == null )
			{
				m_CControllers.Add( new HexBoardgameController( a_CControllingPiece, null ) );
			}
			else
			{
				GameObject l_CEffect = Instantiate( a_CEffect ) as GameObject;
				l_CEffect.transform.parent = transform;
				l_CEffect.transform.localPosition = Vector3.zero;
				
				m_CControllers.Add( new HexBoardgameController( a_CControllingPiece, l_CEffect ) );
			}
		}
	}
	
	public void RemoveController( HexBoardgamePiece a_CControllingPiece )
	{
		int l_nIndex = ControlledBy( a_CControllingPiece );
		
		if ( l_nIndex != -1 )
		{
			if( m_CControllers[ l_nIndex ].Effect != null )
			{
				// The effect copy belongs to its entry and is destroyed with it.
				Destroy( m_CControllers[ l_nIndex ].Effect );
			}
			
			m_CControllers.RemoveAt( l_nIndex );
		}
	}
	
	public bool Controlled
	{
		get{ return m_CControllers.Count > 0; }
	}
	
	/// <summary>
	/// Searches linearly by piece and returns -1 when the piece is absent; both AddController and
	/// RemoveController depend on that value.
	/// </summary>
	private int ControlledBy( HexBoardgamePiece a_CPiece )
	{
		for ( int l_nIndex = 0; l_nIndex < m_CControllers.Count; l_nIndex++)
		{
			if ( m_CControllers[ l_nIndex ].Piece == a_CPiece )
			{
				return l_nIndex;
			}
		}
		
		return -1;
	}
}
