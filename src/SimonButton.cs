using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Sprite))]
public class SimonButton : MonoBehaviour
{
	public SimonPuzzle Puzzle;
	public AudioClip OnSound;
	
	private Sprite m_CSprite;
	private SpriteUV m_COnUV;
	/// <summary>
	/// Save off original SpriteUV and then blank it out - no highlight initially
	/// </summary>
	private void Awake()
	{
		m_CSprite = GetComponent<Sprite>();
		m_COnUV = m_CSprite.m_spriteUV;
		m_CSprite.SetSpriteUV(null);
	}
	
	/// <summary>
	/// Register with the puzzle
	/// </summary>
	private void Start ()
	{
		Puzzle.RegisterButton(this);
	}
	
	/// <summary>
	/// When pressed, play the sound, show the sprite, tell the puzzle it was pressed.
	/// </summary>
	public void OnInputDown()
	{
		if (Puzzle.WaitingForInput)
		{
			StartCoroutine(Puzzle.PressButton(this));
			StartCoroutine(Blink());
		}
	}
	
	/// <summary>
	/// Play sound and run highlight
	/// </summary>
	public IEnumerator Blink()
	{
		if (OnSound != null)
		{
			AudioManager.PlaySFX(OnSound);
		}
		if (Puzzle.ButtonFadeTime > 0)
		{
			m_CSprite.FadeToSpriteUV(m_COnUV, Puzzle.ButtonFadeTime);
		}
		else
		{
			m_CSprite.SetSpriteUV(m_COnUV);
		}
		yield return new WaitForSeconds(Puzzle.ButtonFadeTime + Puzzle.ButtonOnTime);
		if (Puzzle.ButtonFadeTime > 0)
		{
			m_CSprite.FadeToSpriteUV(null,Puzzle.ButtonFadeTime);
		}
		else
		{
			m_CSprite.SetSpriteUV(null);
		}
	}
}
