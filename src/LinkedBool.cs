/*
 * Serializable per-state boolean value tied to a meta state id through StateID.
 */
using System;

[Serializable]
public class LinkedBool : IMetaStateLinked
{
	public int msiID;
	public bool val;

	public int StateID
	{
		get{ return msiID; }
		set{ msiID = value; }
	}
}
