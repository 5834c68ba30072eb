/*
 * Builds a hexagon of tiles on a square grid and restores each piece's Direction from a saved
 * digit string. Pieces reach tiles through GetTile, which walks a hex offset from a start cell.
 * Every SaveState writes the string and rechecks whether all tiles are controlled, and Start runs
 * it once after setup.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Setup for a "hex board game" puzzle. The purpose is
/// to make all lights on.
/// Pieces can be put together in various ways to complete
/// the puzzle.
/// The state of the puzzle gets saved to make sure that the
/// player doesn't have to repeat the beginning for new levels.
/// </summary>
public class HexBoardgamePuzzle : Puzzle
{
	public Transform TopLeft;
	public float VerticalOffset;
	public float HorizontalOffset;
	public int SideLength;
	public HexBoardgamePiece[] Pieces;
	public StateString StateVar;
	
	private HexBoardgameTile[,] m_CTiles;

	private void Awake()
	{	
		// A side of n tiles needs a (2n-1) square grid, and cells with |x-y| >= n stay null. For
		// SideLength 3 the 5x5 grid keeps 19 tiles: (4,0) is dropped and (2,0) is kept.
		m_CTiles = new HexBoardgameTile[SideLength*2 - 1, SideLength*2 - 1];
		
		for( int x = 0; x <= m_CTiles.GetUpperBound( 0 ); x++ )
		{
			for( int y = 0; y <= m_CTiles.GetUpperBound( 1 ); y++ )
			{
				if( x - y >= SideLength ||
				    y - x >= SideLength )
				{
					m_CTiles[ x, y ] = null;
				}
				else
				{		
					GameObject l_CTileObject = new GameObject( "Tile" + x + y );
					l_CTileObject.AddComponent( typeof( HexBoardgameTile ) );
					m_CTiles[ x, y ] = l_CTileObject.GetComponent<HexBoardgameTile>();
					
					m_CTiles[ x, y ].transform.parent = transform;
					// Each row y moves left by half a column and down by VerticalOffset, which
					// gives the staggered hex layout.
					m_CTiles[ x, y ].transform.position = new Vector3( TopLeft.transform.position.x 
					                                                   + x*HorizontalOffset
					                                                   - ( y*HorizontalOffset )*0.5f, 
					                                                   TopLeft.transform.position.y - y*VerticalOffset, 
					                                                   TopLeft.transform.position.z );
				}
			}
		}
		
		for( int i = 0; i < Pieces.Length; i++ )
		{
			Pieces[ i ].Puzzle = this;
			
			if( StateVar != null && StateVar.Value.Length > 0 )
			{
				// Reads one character per piece, in array order, matching SaveState; this holds
				// only while every Direction is a single digit.
				Pieces[ i ].Direction = int.Parse( StateVar.Value.Substring( i, 1 ) );
			}
		}	
	}
	
	protected override void Start()
	{
		base.Start();
		
		SaveState();
	}
	
	private IEnumerable AllTiles()
	{
		for( int x = 0; x <= m_CTiles.GetUpperBound( 0 ); x++ )
		{
			for( int y = 0; y <= m_CTiles.GetUpperBound( 1 ); y++ )
			{
				yield return m_CTiles[ x, y ];
			}
		}
	}
	
	public void CheckComplete()
	{
		foreach( HexBoardgameTile l_CTile in AllTiles() )
		{
			if( l_CTile != null && !l_CTile.Controlled )
			{
				return;
			}
		}
		
		StartCoroutine( OnCompleted() );
	}
	
	public HexBoardgameTile GetTile( int a_nRow, int a_nColumn, int a_nDirection, int a_nOut, int a_nCCW )
	{
		MoveBy( a_nDirection, a_nOut, ref a_nRow, ref a_nColumn );
		// Example: from row 2, column 2 with direction 0, Out 1 and CCW 1, the first step gives
		// column 3, then direction 2 gives row 1, column 2.
		MoveBy( ( a_nDirection + 2 )%6, a_nCCW, ref a_nRow, ref a_nColumn );
		
		// Positions off the grid and the null corner cells both give null.
		return( a_nColumn >= 0 &&
		        a_nColumn <= m_CTiles.GetUpperBound(1) &&
		        a_nRow >= 0 &&
		        a_nRow <= m_CTiles.GetUpperBound(0) ) ? m_CTiles[ a_nColumn, a_nRow ] : null;
	}
	
	private void MoveBy( int a_nDirection, int a_nDistance, ref int a_nRow, ref int a_nColumn )
	{
		int l_nColumnShift = 0;
		int l_nRowShift = 0;
		
		switch( a_nDirection )
		{
		case 0:
			l_nColumnShift += 1;
			break;
		case 1:
			l_nRowShift -= 1;
			break;
		case 2:
			l_nColumnShift -= 1;
			l_nRowShift -= 1;
			break;
		case 3:
			l_nColumnShift -= 1;
			break;
		case 4:
			l_nRowShift += 1;
			break;
		case 5:
			l_nColumnShift += 1;
			l_nRowShift += 1;
			break;
		// An unknown direction, such as a negative result of the modulo above, logs an error and
		// leaves the position unchanged.
		default:
			Debug.LogError( "Invalid direction: " + a_nDirection );
			break;
		}
		
		a_nRow += l_nRowShift*a_nDistance;
		a_nColumn += l_nColumnShift*a_nDistance;
	}
	
	public void SaveState()
	{
		if( StateVar != null )
		{
			string l_sState = string.Empty;
			
			for( int i = 0; i < Pieces.Length; i++ )
			{
				l_sState += Pieces[ i ].Direction.ToString();
			}
	
			StateVar.Value = l_sState;
		}
		
		CheckComplete();
	}
}
