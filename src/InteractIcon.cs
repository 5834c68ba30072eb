/*
 * Fades a renderer's material up to a fixed alpha and back down, then destroys the parent object.
 * Show and Hide only set the target and direction, and Update moves m_currentAlpha toward it each
 * frame and writes it into the material color, in the form that Start picked from the shader name.
 */
using UnityEngine;

[AddComponentMenu("")] // No menu because we do everything through InteractTipManager
public class InteractIcon : MonoBehaviour
{
	protected float m_targetAlpha = 0.0f;
	protected float m_currentAlpha = 0.0f;

	protected bool m_fadeIn = false;
	protected bool m_fadeOut = false;

	protected bool m_premultiplied;

	public void Show()
	{
		m_targetAlpha = 0.7f;
		m_fadeIn = true;
		m_fadeOut = false;
	}
	
	public void Hide()
	{
		m_targetAlpha = 0;
		m_fadeIn = false;
		m_fadeOut = true;
	}
		
	protected void Update()
	{
		if (m_fadeOut == true)
		{
			if (m_currentAlpha > m_targetAlpha)
			{
				// The fade is linear, so going from 0.7 with m_fadeOutTime 0.5 reaches 0 after
				// about 0.35 s.
				m_currentAlpha -= Time.deltaTime / m_fadeOutTime;
			}
			else
			{
				Destroy(transform.parent.gameObject);
			}
		}
		
		if (m_fadeIn == true)
		{
			if (m_currentAlpha < m_targetAlpha)
			{
				m_currentAlpha += Time.deltaTime / m_fadeInTime;
			}
			else
			{
				m_fadeIn = false;
				// Snap to the target so that an overshoot in the last step is not kept.
				m_currentAlpha = m_targetAlpha;
			}
		}
		
		Animation anim = renderer.animation;
		
		if (anim == null)
		{
			anim = renderer.transform.parent.animation;
		}
		
		if (m_fadeIn || m_fadeOut)
		{
			if (m_premultiplied) 
			{
				// Alpha goes into the RGB channels here, so alpha 0.7 gives the color (0.35, 0.35,
				// 0.35, 0).
				renderer.material.color = new Color(m_currentAlpha,m_currentAlpha,m_currentAlpha,0) * 0.5f;
				if (anim != null)
				{
					anim.Stop();
				}
			}
			else
			{
				renderer.material.color = new Color(1,1,1,m_currentAlpha) * 0.5f;
			}
		}
		else
		{
			// When no fade is running, Play is called again on every frame.
			if (anim != null)
			{
				anim.Play();
			}
		}
	}
	
	protected void Start()
	{
		// The shader name is matched without regard to case.
		m_premultiplied = renderer.material.shader.name.ToLower().Contains("premultiplied");
		if (m_premultiplied) 
		{
			renderer.material.color = new Color(0,0,0,0) * 0.5f;
		}
		else
		{
			renderer.material.color = new Color(1,1,1,0) * 0.5f;
		}
	}
	
	public float m_fadeInTime = 0.1f;
	public float m_fadeOutTime = 0.5f;
	
}
