using UnityEngine;
using System;

// Like Inventory Puzzle, this will activate when one of a pair of assembly
// parts is clicked, then deactivate when the other is clicked. The first
// (the "active" part) follows the mouse. Unlike an inventory puzzle, this
// remains active after the reaction has played.
// The state system of the parts still works the same, but for the part
// currently being held you CANNOT see that state - it stays the same
// (so if you can go back and forth in your hand, the part's appearance
// in your hand does not change when it is available). Once you drop
// the held part, thus merging it with the part at rest, the state of
// the part at rest is checked and whatever appearance is given occurs.
// The assumption here is that you won't have more than the maximum
// number of states - say, 2 or 3 appearances per part-state at the most.

[System.Serializable]
public class AssemblyReaction
{
	public string name;
	public AssemblyPart m_activatedPart;
	public AssemblyPart m_heldPart;
	public StateBool[] m_requirements;
	public StateBool m_effect;
	public AudioClip m_sfx;
	public ActionQueue m_actionLaunch;
	public SubtitledAudio m_hint;
	public bool m_orViceVersa;

	// True only if you can actually do what is described.
	public bool Doable
	{
		get
		{
			// Once its effect is true, a reaction is never doable again, so each fires at most
			// once. Empty requirements count as met.
			return !m_effect.Value && Array.TrueForAll(m_requirements, x => x.Value);
		}
	}

	public bool IsSensibleHint
	{
		get {return Doable && m_hint != null;}
	}

	// Check which parts involved.
	public bool RelevantTo(AssemblyPart part)
	{
		return m_activatedPart == part || m_heldPart == part;
	}

	// True only if the active and held parts match what are expected for the reaction.
	// Always check the first one because that is easiest.
	public bool CheckParts(AssemblyPart active, AssemblyPart held)
	{
		// With m_orViceVersa the two roles may be swapped.
		return (m_activatedPart == active && m_heldPart == held) || 
			   (m_orViceVersa && m_activatedPart == held && m_heldPart == active);
	}

	public void AutoName()
	{
		if (m_effect != null)
			name = m_effect.name.Substring(m_effect.name.LastIndexOf(" ") + 1);
		else
			name = string.Empty;
	}

	public void Do()
	{
		// The effect is set first, so Doable and state listeners already see the reaction as done.
		m_effect.Value = true;

		if (m_actionLaunch)
			m_actionLaunch.StartActionQueue();

		if (m_sfx)
			AudioManager.PlaySFX(m_sfx);

	}
}

[AddComponentMenu("Activity/Assembly/Puzzle")]
public class AssemblyPuzzle : Puzzle
{
	public AssemblyReaction[] m_reactions;
	public AssemblyPart[] m_parts;
	public float m_dragZ = -900.0f;

	public AssemblyPart Held
	{
		get {return m_held;}
		set {m_held = value;}
	}

	public void OnUse(AssemblyPart part)
	{
		bool success = false;
		foreach (AssemblyReaction reaction in m_reactions)
		{
			// The first doable reaction in array order wins. With nothing held, only reactions
			// whose held part is unset can match.
			if (reaction.Doable && reaction.CheckParts(part, m_held))
			{
				success = true;
				reaction.Do();
				if (m_held)
				{
					// The drop comes after Do so the held part's OnStateChange sees the new effect
					// value.
					m_held.Drop();
					m_held = null;
				}
				break;
			}
		}

		if (!success)
		{
			if (m_held)					// Both.
			{
				// After a failed pairing, hint about the held part first, then the clicked one.
				GiveHint(m_held, part);
				m_held.Drop();
				m_held = null;
			}
			else
			{
				// Nothing is held and no reaction fired, so this part becomes held. It goes to the
				// ignore layer so clicks reach the part underneath.
				m_held = part;
				HybridInput.TouchscreenOffset = part.m_touchscreenDragOffset;
				Layer.SetLayerRecursive(m_held.gameObject, Layer.GetIgnore(m_held.gameObject));
			}
		}
		else
		{
			// Completion needs every effect true, so every reaction must have an m_effect
			// assigned.
			if (Array.TrueForAll(m_reactions, reaction => reaction.m_effect.Value))
				StartCoroutine(OnCompleted());
		}
	}

	public override bool HelpAvailable
	{
		get {return true;}
	}

	public override void OnHelpRequest()
	{
		if (!Subtitles.IsPlaying)
			GiveHint();
	}

	public override void Skip()
	{
		// Set all reactions to done.
		foreach (AssemblyReaction reaction in m_reactions)
			reaction.m_effect.Value = true;

		// Don't do any reaction visuals.
		StartCoroutine(OnCompleted());
	}

	protected override void Start()
	{
		foreach (AssemblyPart part in m_parts)
			part.ParentPuzzle = this;
		// The puzzle only becomes active when some effect is still false, so a solved puzzle stays
		// inactive on load.
		if (Array.Exists(m_reactions, reaction => !reaction.m_effect.Value))
			Active = true;
		base.Start();
	}

	protected override void Update()
	{
		base.Update();

		// Catch the case where we are holding a button and stop dragging.
		if (!HybridInput.Dragging && m_held)
		{
			// The drag ended without a target, so give a hint and snap the part back.
			GiveHint(m_held);
			m_held.Drop();
			m_held = null;
		}
		else if (m_held)		// Drag the held part.
			m_held.transform.position = new Vector3(HybridInput.LastInputPosition.x + m_held.m_dragOffset.x, HybridInput.LastInputPosition.y + m_held.m_dragOffset.y, m_dragZ);
	}

	/// <summary>
	/// Each priority part is tried in turn, then the first sensible hint in array order. If none
	/// exists, nothing plays.
	/// </summary>
	protected void GiveHint(params AssemblyPart[] priority)
	{
		// See if we have something relevant to give a hint about.
		foreach (AssemblyPart part in priority)
		{
			for (int i = 0; i < m_reactions.Length; i++)
			{
				if (m_reactions[i].RelevantTo(part) && m_reactions[i].IsSensibleHint)
				{
					Subtitles.PlaySubtitle(m_reactions[i].m_hint);
					return;
				}
			}
		}


		// Didn't find a relevant hint, give a general one.
		for (int i = 0; i < m_reactions.Length; i++)
		{
			if (m_reactions[i].IsSensibleHint)
			{
				Subtitles.PlaySubtitle(m_reactions[i].m_hint);
				return;
			}
		}
	}

	[ContextMenu("AutoName All")]
	protected void AutoName()
	{
		for (int i = 0; i < m_reactions.Length; i++)
		{
			AssemblyReaction reaction = m_reactions[i];
			reaction.AutoName();
		}
	}

	protected AssemblyPart m_held;
}
