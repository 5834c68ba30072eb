using UnityEngine;
using System;

[System.Serializable]
public class PartState
{
	public string m_stateName;
	public StateBool[] m_requirements;
	public bool m_disabled;
	public SpriteUV m_appearance;

	// Show this state only when all requirements are met.
	public bool RequirementsMet()
	{
		// Array.TrueForAll is true for an empty array, so a state with no requirements always
		// matches.
		return Array.TrueForAll(m_requirements, sb => sb.Value);
	}
}

[AddComponentMenu("Activity/Assembly/Part")]
public class AssemblyPart : MonoBehaviour, IStateListener
{
	public AssemblyPuzzle ParentPuzzle {get; set;}

	public PartState[] m_states;
	public bool m_canLift;
	public Vector2 m_dragOffset;
	public Vector2 m_touchscreenDragOffset;
	
	// The state is checked by the puzzle after every action that modifies either the hand or the part.
	// Note that it is of NO CONCERN AT ALL to the hand what the state of the part is! The hand has
	// one appearance and one state no matter what. This seriously simplifies the problem, and is
	// necessary unless we want to restrict the number of hand-states per part-state for simplicity.
	public void OnStateChange()
	{
		// Go through in reverse order to honor inheritance.
		for (int i = m_states.Length - 1; i >= 0; i--)
		{
			// The highest-indexed state whose requirements hold wins. A requirement-free state at
			// index 0 therefore acts as the fallback.
			if (m_states[i].RequirementsMet())
			{
				// Change appearance.
				if (Appearance.CrossfadeTime <= 0.0f)
					GetComponent<Sprite>().SetSpriteUV(m_states[i].m_appearance);
				else
					GetComponent<Sprite>().FadeToSpriteUV(m_states[i].m_appearance, Appearance.CrossfadeTime);

				// Change status.
				if (m_states[i].m_disabled)
					Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
				else
					Layer.SetLayerRecursive(gameObject, Layer.GetDefault(gameObject));

				// Only one state is applied. If none match, the appearance and layer stay as they
				// were.
				break;
			}
		}

		// If there are no states, turn us on by default.
		if (m_states.Length == 0)
			Layer.SetLayerRecursive(gameObject, Layer.GetDefault(gameObject));
	}

	// This snaps us back to rest position and checks its state.
	public void Drop()
	{
		transform.position = m_restPosition;
		OnStateChange();
	}

	protected void Start()
	{
		// The rest position is captured once, so Drop always returns here. Moving the part later
		// is undone by the next drop.
		m_restPosition = transform.position;

		foreach (PartState state in m_states)
		{
			foreach (StateBool var in state.m_requirements)
		    	StateManager.Subscribe(var, this);
		}

		// This applies the initial appearance and layer before any state change arrives.
		OnStateChange();
	}

	protected void OnDestroy()
	{
		foreach (PartState state in m_states)
		{
			// This must mirror the subscriptions made in Start so no listener outlives the part.
			foreach (StateBool var in state.m_requirements)
		    	StateManager.Unsubscribe(var, this);
		}
	}

	protected void OnInputDown()
	{
		// A press only counts for liftable parts. Others react on release in OnInputUp.
		if (m_canLift)
			ParentPuzzle.OnUse(this);
	}

	protected void OnInputUp()
	{
		// The complicated condition here is because we listen to UP only if we have
		// decided to lift into orbit; normally we take care of it on first click.
		// However, there is a mouse Unity bug from before (RIP playmaker) where it
		// will create extra off-key press events when you switch browser windows.
		// Luckily we can respond to those by seeing if we have been lifted up,
		// which only should happen on a click - I think. Whatever it is, it's a
		// serious fix to a serious problem.
		if (!m_canLift || ParentPuzzle.Held)
			ParentPuzzle.OnUse(this);
	}

	protected Vector3 m_restPosition;
}
