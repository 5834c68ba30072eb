/*
 * Shows one of m_symbolCount evenly spaced symbols on a scrolling strip by setting the
 * UVScroller's background offset along x or y. Move and Randomize both run Animate, which ramps
 * the scroll rate up and back down so the strip covers an exact distance, then snaps to the
 * nearest symbol and updates m_symbol. SkippableLockout is held for the whole animation.
 */
using UnityEngine;
using System.Collections;


[RequireComponent(typeof(UVScroller))]
[AddComponentMenu("Activity/Linear Combo Lock/Display Strip")]
public class LinearComboDial : MonoBehaviour
{
	public int m_symbolCount;
	public int m_symbol;
	public int m_goalSymbol;
	public float m_offset;
	public bool m_horizontalStrip;
	protected UVScroller m_scroller;
	/// <summary>
	/// UV distance between adjacent symbols, 1/m_symbolCount, set in Start; for example 10 symbols
	/// give 0.1.
	/// </summary>
	protected float m_symbolDistance;
	public float m_randomizeTime = 1.6f;
	public float m_incrementTime = 0.2f;
	
	public void Move (int amount)
	{
		StartCoroutine(Animate(amount*m_symbolDistance, m_incrementTime));
	}
	
	public void Randomize ()
	{
		// Random.Range on ints excludes the upper bound, so with 10 symbols the strip travels 20
		// to 29 symbols, that is 2.0 to 2.9 full strip lengths.
		StartCoroutine(Animate(Random.Range(m_symbolCount*2, m_symbolCount*3)*m_symbolDistance, m_randomizeTime));
	}
	
	protected void Start ()
	{
		m_scroller = GetComponent<UVScroller>();
		m_symbolDistance = 1.0f / m_symbolCount;
		if (m_horizontalStrip)
			m_scroller.BgOffset = new Vector2((m_symbol+m_offset)*m_symbolDistance, 0);
		else
			m_scroller.BgOffset = new Vector2(0, (m_symbol+m_offset)*m_symbolDistance);
	}
	
	protected void SnapToNearestSymbol ()
	{
		// Rounds to a symbol index and wraps it into range, for example 10 symbols and offset 2.37
		// give 23.7, rounded to 24, and 24 % 10 = 4; an offset of -0.13 gives -1, which the next
		// step turns into 9.
		int nSymbol = Mathf.RoundToInt(((m_horizontalStrip ? m_scroller.BgOffset.x : m_scroller.BgOffset.y) * m_symbolCount) - m_offset) % m_symbolCount;
		if (nSymbol < 0)
			nSymbol += m_symbolCount;
		m_symbol = nSymbol;
		if (m_horizontalStrip)
			m_scroller.BgOffset = new Vector2((m_symbol+m_offset)*m_symbolDistance, 0);
		else
			m_scroller.BgOffset = new Vector2(0, (m_symbol+m_offset)*m_symbolDistance);
	}
	
	protected float VLerp(float distance, float totalTime, float currentTime)
	{
		// Triangular speed profile peaking at v0 = 2d/T halfway through, so the area under it
		// equals the distance; d = 0.5 over T = 0.2 peaks at 5 UV per second.
		float v0 = 2*distance/totalTime;
		if (currentTime < totalTime/2)
		{
			return v0 * Mathf.InverseLerp(0, totalTime/2, currentTime);
		}
		else
		{
			return v0 * (1-Mathf.InverseLerp(totalTime/2, totalTime, currentTime));
		}
	}
	
	protected IEnumerator Animate(float distance, float time)
	{
         	SkippableLockout.Add();
		float startTime = Time.time;
		float endTime = startTime + time;
		// The start offset is kept so the end position is set exactly to start plus distance,
		// discarding the error from stepping the rate frame by frame.
		float bgStart = m_horizontalStrip ? m_scroller.BgOffset.x : m_scroller.BgOffset.y;
		
		do
		{
			yield return(1);
			if (m_horizontalStrip)
				m_scroller.m_bgScrollRate.x = VLerp(distance, time, Time.time - startTime);
			else
				m_scroller.m_bgScrollRate.y = VLerp(distance, time, Time.time - startTime);
		} while (Time.time < endTime);
		
		// The rate is zeroed first so the scroller stops drifting past the final offset.
		m_scroller.m_bgScrollRate = new Vector2(0, 0);
		if (m_horizontalStrip)
			m_scroller.BgOffset = new Vector2(bgStart + distance, 0);
		else
			m_scroller.BgOffset = new Vector2(0, bgStart + distance);
		
		SnapToNearestSymbol();
         	SkippableLockout.Subtract();
	}
}
