/*
 * Completes when every MeddlePart has a GoalOffset of zero, and stays active only while its meta
 * state, if any, is Unsolved. Awake makes this puzzle the Owner of each part, and Update refreshes
 * Active before the base update.
 */
using UnityEngine;

[AddComponentMenu("Activity/Meddle/Puzzle")]
public class MeddlePuzzle : Puzzle
{
	public MeddlePart[] m_meddles;
	protected MetaState m_metaState;
	
	public override bool CanBeActive
	{
		get {
			return base.CanBeActive &&
				(!m_metaState || m_metaState.State == (int)MetaState.PostState.Unsolved);
		}
	}
	
	public void CheckCompleted ()
	{
		if (!CanBeActive)
			return;
		
		// Any part off its goal ends the check early; an empty array completes at once.
		for (int i = 0; i < m_meddles.Length; ++i)
		{
			MeddlePart part = m_meddles[i];
			if (part.GoalOffset != 0)
				return;
		}
		
		StartCoroutine(OnCompleted());
	}
	
	public override void Skip ()
	{
		// Parts are placed in their goal states before completion runs.
		foreach (MeddlePart part in m_meddles)
			part.State = part.GoalState;
		StartCoroutine(OnCompleted());
	}
	
	protected void Awake ()
	{
		foreach (MeddlePart part in m_meddles)
			part.Owner = this;
		
		m_metaState = MetaState.FindController(transform);
	}
	
	protected override void Update ()
	{
		Active = CanBeActive;
		base.Update();
	}
}
