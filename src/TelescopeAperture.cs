/*
 * Keeps an aperture's animated position in step with its drag slider each frame, and mutes its
 * slide sound unless the slider moves faster than 0.25.
 */
using UnityEngine;

[RequireComponent( typeof( ParamAnimation ) )]
[RequireComponent( typeof( RespectGameSFXVolume ) )]

public class TelescopeAperture : MonoBehaviour
{
	[SerializeField]
	private DragslideAnimation	m_slider	= null;

	private ParamAnimation 		m_paramAnimation;

	private RespectGameSFXVolume m_sfx			= null;

	// Property for accessing the position of the aperture.
	public float				Position
	{
		get { return m_paramAnimation.Position; }
		set
		{
			// Setting both keeps the next Update from copying an old slider value back onto the
			// animation.
			m_slider.Position = value;
			m_paramAnimation.Position = value;
		}
	}

	private void				Awake()
	{
		m_paramAnimation = GetComponent<ParamAnimation>();
		m_sfx = GetComponent<RespectGameSFXVolume>();
	}

	private void				Update()
	{
		m_paramAnimation.Position = m_slider.Position;
		m_sfx.m_volumeMultiplier = Mathf.Abs( m_slider.Velocity ) > 0.25f ? 1 : 0;
	}
}
