using UnityEngine;

/// <summary>
/// Controls the buttons on either end of the scrollbar.
/// </summary>
[AddComponentMenu("GUI/Scrollbar Arrow")]
public class ScrollbarArrow : MonoBehaviour
{
	public Scrollbar m_scrollbar;
	public float m_rate = 0.6f;
	
	protected void OnInputDown()
	{
		// Dragging repeats this every frame, so the value changes by m_rate per second. A negative
		// rate moves it the other way.
		m_scrollbar.Value += m_rate * Time.deltaTime;
	}
	
	protected void OnInputDrag()
	{
		OnInputDown();
	}
}
