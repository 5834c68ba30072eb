/*
 * Slider dragged along the line between two marker transforms. Pressing and each dragging frame
 * project the input point onto that line and set Value, which clamps to 0..1 and moves the slider
 * by lerp.
 */
using UnityEngine;

/// <summary>
/// Draggable scroll bar.
/// </summary>
[AddComponentMenu("GUI/Scrollbar")]
public class Scrollbar : MonoBehaviour
{
	public Transform m_minSliderPosition;
	public Transform m_maxSliderPosition;
	
	public Transform m_slider;
	
	public float Value
	{
		get
		{
			return m_value;
		}
		set
		{
			m_value = Mathf.Clamp01(value);
			m_slider.position = Vector3.Lerp(
				m_minSliderPosition.position,
				m_maxSliderPosition.position,
				m_value);
		}
	}
	
	protected bool m_dragging = false;
	protected float m_value = 0;
	
	protected void OnInputDown(Vector3 position)
	{
		m_dragging = true;
		Vector2 toMax = m_maxSliderPosition.position - m_minSliderPosition.position;
		Vector2 toHit = (Vector2) position - (Vector2) m_minSliderPosition.position;
		// Example: min (0,0), max (10,0), hit (4,3) gives a projection of 4, divided by 10 to make
		// 0.4.
		Value = Vector2.Dot(toMax.normalized, toHit) / toMax.magnitude;
	}
	
	protected void Update()
	{
		if(m_dragging && !HybridInput.Dragging)
		{
			m_dragging = false;
		}
		
		if(m_dragging)
		{
			Vector2 mouseHit = HybridInput.LastInputPosition;
			Vector2 minToMax = (Vector2)(m_maxSliderPosition.position - m_minSliderPosition.position);
			Vector2 minToHit = mouseHit - (Vector2) m_minSliderPosition.position;
			// Same projection as OnInputDown, written as a dot of unit vectors times |toHit| /
			// |toMax|.
			Value = Vector2.Dot(
				minToMax.normalized,
				minToHit.normalized) 
				* minToHit.magnitude / minToMax.magnitude;
		}
	}
}
