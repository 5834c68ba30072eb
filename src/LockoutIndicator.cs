/*
 * Each frame, while a skippable lockout is active, this object's renderer is shown, the system
 * cursor is hidden and the object follows the input position. The cheat panel, hovering the skip
 * button or any registered suppressor hides it instead. Show and Hide act only when the state
 * changes.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("GUI/Lockout Indicator")]
public class LockoutIndicator : MonoBehaviour 
{
	protected static List<Object> m_suppressors = new List<Object>();
	
	public static void AddSuppressor(UnityEngine.Object suppressor)
	{
		m_suppressors.Add(suppressor);
	}

	public static void RemoveSuppressor(UnityEngine.Object suppressor)
	{
		m_suppressors.Remove(suppressor);
	}
	
	public Camera m_inCamera;
	protected bool m_showing = false;

	protected void Update()
	{
		if (Cheats.m_showCheatPanel)
		{
			Hide();
			return;
		}
		
		if (SkippableLockout.Active)
		{
			if (SkipButton.IsHovered() || m_suppressors.Count > 0)
			{
				Hide();
			}
			else
			{
				Show();
			}
		}
		else
		{
			Hide();
		}
		
		if (m_showing) 
		{			
			Vector3 inputPosition = HybridInput.GetInputPosition(m_inCamera);
			transform.position = new Vector3(inputPosition.x, inputPosition.y, transform.position.z);
		}
	}

	protected void Show()
	{
		if (m_showing)
		{
			return;
		}
		m_showing = true;

		Screen.showCursor = false;
		renderer.enabled = true;		
	}
	
	protected void Hide()
	{
		if (!m_showing)
		{
			return;
		}
		m_showing = false;
		
		Screen.showCursor = true;
		renderer.enabled = false;		
	}
	
	protected void OnLevelWasLoaded()
	{
		// Destroyed suppressors compare equal to null, so a scene load prunes any that were never
		// removed.
		m_suppressors.RemoveAll(x => x == null);
	}
}
