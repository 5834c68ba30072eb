/*
 * A button that flips between on and off when pressed while ActiveVar allows. It fades its sprite,
 * plays a sound and starts or stops particles, then asks its console to check the codes.
 */
using UnityEngine;

[RequireComponent (typeof (Sprite))]
public class ToggleButton : MonoBehaviour
{
	public StateBool ActiveVar;
	public float FadeTime;
	public AudioClip OnSound;
	public AudioClip OffSound;
	public ParticleSystem OnParticles;

	private Sprite m_CSprite;
	private SpriteUV m_COnSpriteUV;
	private bool m_bOn;

	private ToggleConsole m_CConsole;

	void Awake()
	{
		m_CSprite = GetComponent< Sprite >();
		// The sprite's assigned UV is kept as the on look and then cleared, so the button starts
		// off.
		m_COnSpriteUV = m_CSprite.m_spriteUV;
		m_CSprite.SetSpriteUV( null );
		m_bOn = false;
	}

	public void OnInputDown()
	{
		if ( Active )
		{
			m_bOn = !m_bOn;
            
			if ( m_bOn )
			{
				AudioManager.PlaySFX( OnSound );

                m_CSprite.FadeToSpriteUV(m_COnSpriteUV, FadeTime);

				OnParticles.Play();
			}
			else
            {
                AudioManager.PlaySFX( OffSound );

                m_CSprite.FadeToSpriteUV(null, FadeTime);

                OnParticles.Stop();
			}

			// m_CConsole is assigned by ToggleConsole.Start through Console.
			m_CConsole.CheckCodes();
		}
	}

	public bool Active
	{
		get
		{
			return ActiveVar == null || ActiveVar.Value;
		}
	}

	public ToggleConsole Console
	{
		set
		{
			m_CConsole = value;
		}
	}

	public bool On
	{
		get
		{
			return m_bOn;
		}
	}
}
