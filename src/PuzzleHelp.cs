/*
 * Help button that is in place only while the registered puzzle reports help available; otherwise
 * it moves 1500 units right of its Awake position. Setting RegisteredPuzzle refreshes the instance
 * at once, and a press forwards to the puzzle's OnHelpRequest.
 */
using UnityEngine;

[AddComponentMenu("GUI/Puzzle Help Button")]
public class PuzzleHelp : Button3D
{
	private static PuzzleHelp s_instance;
	private static Puzzle s_currentPuzzle;
	private Vector3 m_originalPosition;
	
	public static Puzzle RegisteredPuzzle
	{
		get
		{
			return s_currentPuzzle;
		}
		set
		{
			s_currentPuzzle = value;
			if(s_instance)
			{
				s_instance.UpdateDisplay();
			}
		}
	}
	
	private void OnButtonPressed()
	{
		if(RegisteredPuzzle != null)
		{
			RegisteredPuzzle.OnHelpRequest();
		}
	}
	
	private void UpdateDisplay()
	{
		// Inactive buttons skip the move; a level load or Awake refreshes the position.
		if(gameObject.activeInHierarchy)
		{
			if(RegisteredPuzzle == null || !RegisteredPuzzle.HelpAvailable)
				transform.position = m_originalPosition + 1500 * Vector3.right;
			else
				transform.position = m_originalPosition;
		}
	}
	
	private void OnLevelWasLoaded()
	{
		UpdateDisplay();
	}
	
	protected override void Awake()
	{
		base.Awake();
		if(s_instance == null)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogWarning("Multiple instances of PuzzleHelp");
		}
		m_originalPosition = transform.position;
		UpdateDisplay();
	}
}
