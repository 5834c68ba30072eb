/*
 * Shows one shell of the shell game. It registers with its puzzle on Start and passes clicks on to
 * it. It switches its sprite between the UV it had at Awake (open) and the Closed UV, at once when
 * the fade time is zero or less, otherwise by a fade.
 */
using UnityEngine;

/// <summary>
/// Individual shell in an eye shells puzzle
/// </summary>
[RequireComponent(typeof(Sprite))]
public class EyeShellsPiece : MonoBehaviour
{
	public EyeShellsPuzzle Puzzle;
	public SpriteUV Closed;
	public ParticleSystem Particles;
	
	private Sprite m_CSprite;
	private SpriteUV m_COpenUV;

	private void Awake()
	{
		m_CSprite = GetComponent<Sprite>();
		m_COpenUV = m_CSprite.m_spriteUV;
	}

	private void Start()
	{
		Puzzle.RegisterPiece(this);
	}

	public void OnInputDown()
	{
		Puzzle.SelectPiece(this);
	}
	
	public void Close( float a_fFadeTime )
	{
		Fade( a_fFadeTime, Closed );
	}
	
	public void Open( float a_fFadeTime )
	{
		Fade( a_fFadeTime, m_COpenUV );
	}
	
	private void Fade( float a_fFadeTime, SpriteUV a_CSpriteUV )
	{
		if( a_fFadeTime <= 0f )
		{
			m_CSprite.SetSpriteUV( a_CSpriteUV );
		}
		else
		{
			m_CSprite.FadeToSpriteUV( a_CSpriteUV, a_fFadeTime );
		}
	}

}
