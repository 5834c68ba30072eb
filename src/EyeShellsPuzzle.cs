/*
 * Runs a shell game. The first input while active reveals the correct shell, closes every shell
 * and swaps random pairs as often as the current level sets, then opens input. A correct pick
 * raises LevelVar and either completes the puzzle or plays the next level from that shell. A wrong
 * pick plays particles and OnIncorrect, and input stays open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Puzzle where you have to keep track of the correct
/// shell as the shells switch places.
/// Plays sounds for starting, swapping, and getting the correct shell.
/// </summary>
public class EyeShellsPuzzle : Puzzle
{
	public AudioClip StartSound;
	public AudioClip CorrectSound;
	public AudioClip SwapSound;
	public float FadeTime;
	public float LevelDelay;
	public float ParticleDelay;
	public EyeShellsPiece CorrectPiece;
	public EyeShellsLevel[] Levels;
	public StateInt LevelVar;
	public ActionQueue OnIncorrect;
	
	private MetaState m_CMetaState;
	private bool m_bInput;
	private bool m_bStarted;
	private List<EyeShellsPiece> m_CPieces;

	private void Awake()
	{
		m_bInput = false;
		m_bStarted = false;
		
		m_CPieces = new List<EyeShellsPiece>();
	}

	protected override void Start()
	{
		base.Start();
		
		m_CMetaState = MetaState.FindController( transform );
	}
	
	public void RegisterPiece( EyeShellsPiece a_CPiece )
	{
		m_CPieces.Add( a_CPiece );
	}
	
	public override bool CanBeActive
	{
		// When a MetaState controller was found, it must also be Charged; with none found, only
		// the base rule applies.
		get{ return (base.CanBeActive && (m_CMetaState == null || m_CMetaState.State == (int)HintState.Charged)); }
	}

	protected override void Update()
	{
		base.Update();
		
		Active = CanBeActive;
	}

	public void SelectPiece( EyeShellsPiece a_CPiece )
	{
		if( m_bInput )
		{
			// Every shell is reopened before the pick is judged, whichever the outcome.
			foreach( EyeShellsPiece l_CPiece in m_CPieces )
			{
				l_CPiece.Open( FadeTime );
			}
			
			if( a_CPiece == CorrectPiece )
			{
				LevelVar.Value++;
				
				// LevelVar is raised first. With 3 levels, a correct pick at level 2 makes it 3,
				// which equals Levels.Length, so the puzzle completes instead of indexing past the
				// array.
				if( LevelVar.Value >= Levels.Length )
				{
					StartCoroutine( OnCompleted() );
					return;
				}
				
				if( CorrectSound != null )
				{
					AudioManager.PlaySFX( CorrectSound );
				}
				
				StartCoroutine( PlaySwaps( a_CPiece ) );
			}
			else
			{
				// m_bInput stays true here, so the player may pick again.
				a_CPiece.Particles.Play();
				
				if( OnIncorrect != null )
				{
					OnIncorrect.Play();
				}
			}
		}
		else
		{
			OnInputDown();
		}
	}

	public void OnInputDown()
	{
		if( Active && !m_bStarted )
		{
			m_bStarted = true;
			
			if( StartSound != null )
			{
				AudioManager.PlaySFX( StartSound );
			}
			
			StartCoroutine( PlaySwaps( CorrectPiece ) );
		}
	}
	
	private IEnumerator PlaySwaps( EyeShellsPiece a_CPiece )
	{
		// Input is closed during the sequence, so clicks made mid-swap go to OnInputDown and are
		// not judged.
		m_bInput = false;
		a_CPiece.Particles.Play();
		
		yield return new WaitForSeconds( ParticleDelay );
		
		foreach( EyeShellsPiece l_CPiece in m_CPieces )
		{
			l_CPiece.Close( FadeTime );
		}
		
		yield return new WaitForSeconds( FadeTime );
		
		for( int i = 0; i < Levels[LevelVar.Value].Swaps; i++ )
		{
			int l_nFirstIndex = Random.Range( 0, m_CPieces.Count );
			int l_nSecondIndex;
			
			// At least two registered pieces are needed for a distinct second index to exist.
			do
			{
				l_nSecondIndex = Random.Range( 0, m_CPieces.Count );
			} while( l_nFirstIndex == l_nSecondIndex );
			
			if( SwapSound != null )
			{
				AudioManager.PlaySFX( SwapSound );
			}
			
			Vector3 l_vFirstPosition = m_CPieces[ l_nFirstIndex ].transform.position;
			Vector3 l_vSecondPosition = m_CPieces[ l_nSecondIndex ].transform.position;
			
			Vector3 l_vMidpoint = 0.5f*( l_vFirstPosition + l_vSecondPosition );
			
			for( float t = 0; t < Levels[LevelVar.Value].SwapTime; t += Time.deltaTime )
			{
				// Turns 180/SwapTime degrees per second about the midpoint, so over SwapTime the
				// pair makes about a half turn and trades places; SwapTime 0.5 gives 360 degrees
				// per second.
				float l_fFraction = ( 180f/Levels[LevelVar.Value].SwapTime )*Time.deltaTime;
				
				m_CPieces[ l_nFirstIndex ].transform.RotateAround( l_vMidpoint, Vector3.forward, l_fFraction );
				m_CPieces[ l_nSecondIndex ].transform.RotateAround( l_vMidpoint, Vector3.forward, l_fFraction );
				
				// RotateAround also spins each object, so rotation is reset every frame to keep
				// the shells upright.
				m_CPieces[ l_nFirstIndex ].transform.rotation = Quaternion.identity;
				m_CPieces[ l_nSecondIndex ].transform.rotation = Quaternion.identity;
				
				yield return 1;
			}
			
			// Snaps to the exact swapped x and y, removing frame-time drift; each piece keeps its
			// own z.
			m_CPieces[ l_nFirstIndex ].transform.position = new Vector3( l_vSecondPosition.x, l_vSecondPosition.y, l_vFirstPosition.z );
			m_CPieces[ l_nSecondIndex ].transform.position = new Vector3( l_vFirstPosition.x, l_vFirstPosition.y, l_vSecondPosition.z );
			
			m_CPieces[ l_nFirstIndex ].transform.rotation = Quaternion.identity;
			m_CPieces[ l_nSecondIndex ].transform.rotation = Quaternion.identity;
			
			yield return new WaitForSeconds( Levels[LevelVar.Value].SwapDelay );
		}
		
		m_bInput = true;
	}
}
