/*
 * Turns a hex board piece in 60-degree steps when it is clicked, and registers the piece as a
 * controller on the tiles it points at. Start sets the rotation from Direction and claims tiles.
 * Each click releases those claims, animates one step, claims again from the new direction, then
 * saves the puzzle state.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// One piece in a HexBoardgame. These are the parts you
/// click on to change the state of the board.
/// </summary>
public class HexBoardgamePiece : MonoBehaviour
{
	public ControlCoordinates[] ControllingTiles;
	public float TurnTime;
	public AudioClip TurnSound;
	public int StartDirection;
	public int Row;
	public int Column;
	public GameObject Effect;

	public int Direction { get; set; }
	public HexBoardgamePuzzle Puzzle { get; set; }

	private void Awake()
	{
		// Direction falls back to StartDirection only when there is no puzzle or no saved state
		// string. Otherwise its current value is kept.
		if( Puzzle == null || 
			( Puzzle.StateVar == null || Puzzle.StateVar.Value.Length == 0 ) )
		{
			Direction = StartDirection;
		}
	}

	private void Start()
	{
		transform.eulerAngles = new Vector3( 
			transform.eulerAngles.x, 
			transform.eulerAngles.y, 
			60*Direction );
		
		ControlTiles( true );
	}
	
	public void OnInputDown()
	{
		StopAllCoroutines();
		StartCoroutine( Rotate() );
	}
	
	private IEnumerator Rotate()
	{
		ControlTiles( false );
		
		if( TurnSound != null )
		{
			AudioManager.PlaySFX( TurnSound );
		}
		
		float l_fStartAngle = 60*Direction;
		// Wraps to 0–5, so turning from 5 gives 0, and LerpAngle goes the short way from 300 to
		// 360 degrees.
		Direction = ( Direction + 1 )%6;
		float l_fEndAngle = 60*Direction;

		for( float t = 0; t < TurnTime; t += Time.deltaTime )
		{
			transform.eulerAngles = new Vector3( 
				transform.eulerAngles.x, 
				transform.eulerAngles.y, 
				Mathf.LerpAngle( l_fStartAngle, l_fEndAngle, t/TurnTime ) );
			
			yield return 1;
		}
		
		transform.eulerAngles = new Vector3( 
			transform.eulerAngles.x, 
			transform.eulerAngles.y, 
			l_fEndAngle );
		
		ControlTiles( true );
		
		Puzzle.SaveState();
	}
	
	private void ControlTiles( bool a_bAdd )
	{
		foreach( ControlCoordinates l_CCoordinate in ControllingTiles )
		{
			HexBoardgameTile l_CTile = Puzzle.GetTile( Row, Column, Direction, l_CCoordinate.Out, l_CCoordinate.CCW );
			
			if( l_CTile != null )
			{
				if( a_bAdd )
				{
					// The tile at offset (0,0) gets no effect, while every other controlled tile
					// gets Effect.
					l_CTile.AddController( this, ( l_CCoordinate.Out == 0 && l_CCoordinate.CCW == 0 ? null : Effect ) );
				}
				else
				{
					l_CTile.RemoveController( this );
				}
			}
		}
	}
}
