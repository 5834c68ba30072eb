/*
 * Turns a puzzle piece one step on each click and steps every piece in m_meddlesWith along with
 * it, then asks Owner to check for completion; each frame it turns the piece toward the angle of
 * its State. Once a meta-state controller is found and reports anything but Unsolved, clicks are
 * ignored and the piece is moved to the ignore layer.
 */
using UnityEngine;

[AddComponentMenu("Activity/Meddle/Puzzle Piece")]
public class MeddlePart : MonoBehaviour
{
	public int m_numStates = 8;
	public float m_rotationSpeed = 360;
	public int m_startState;
	public int m_goalState;
	public MeddlePart[] m_meddlesWith;
	public AudioClip m_sfx;
	
	protected MetaState m_metaState;
	
	public MeddlePuzzle Owner
	{
		get; set;
	}
	
	public int State
	{
		get; set;
	}
	
	public int GoalState
	{
		get { return m_goalState; }
	}
	
	public int GoalOffset
	{
		get { return State - GoalState; }
	}
	
	protected virtual void Start ()
	{
		State = m_startState;
		// Snaps straight to the start angle, e.g. state 3 of 8 gives 135 degrees.
		transform.localRotation = Quaternion.Euler(0, 0, State*360f/m_numStates);
		m_metaState = MetaState.FindController(transform);
	}
	
	protected virtual void Update ()
	{
		// m_rotationSpeed is in degrees per second here.
		transform.localRotation = Quaternion.RotateTowards(transform.localRotation, Quaternion.Euler(0, 0, State*360f/m_numStates), Time.deltaTime*m_rotationSpeed);
		if (m_metaState && m_metaState.State != (int)MetaState.PostState.Unsolved)
		{
			Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
		}
		else
		{
			Layer.SetLayerRecursive(gameObject, Layer.GetDefault(gameObject));
		}
	}
	
	protected void OnInputDown ()
	{
		if (m_metaState && m_metaState.State != (int)MetaState.PostState.Unsolved)
			return;
		
		State = Mathfx.Repeat(State+1, m_numStates);
		if (m_sfx != null)
			AudioManager.PlaySFX(m_sfx);
		for (int i = 0; i < m_meddlesWith.Length; ++i)
		{
			MeddlePart part = m_meddlesWith[i];
			// Linked parts step by their own m_numStates; their own m_meddlesWith lists are not
			// followed.
			part.State = Mathfx.Repeat(part.State+1, part.m_numStates);
		}
		Owner.CheckCompleted();
	}
}
