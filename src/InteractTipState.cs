/*
 * Serializable per-state record pairing an interaction type with an enabled flag, tied to a meta
 * state by msiID.
 */
using System;

[Serializable]
public class InteractTipState : IMetaStateLinked
{
	public int msiID;
	public InteractionType type;
	public bool enabled = true;

	public int StateID
	{
		get{ return msiID; }
		set{ msiID = value; }
	}
}
