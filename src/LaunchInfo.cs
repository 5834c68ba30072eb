/*
 * Serializable per-state record holding the ActionQueue for one meta state, matched by msiID.
 */
using System;

[Serializable]
public class LaunchInfo : IMetaStateLinked
{
	public int msiID;
	public ActionQueue actionQueue;

	public int StateID
	{
		get{ return msiID; }
		set{ msiID = value; }
	}
}
