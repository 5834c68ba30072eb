/*
 * Serializable per-state record: StateID maps to msiID, Visible reports enabled, plus a sprite and
 * option checkers.
 */
using System;

[Serializable]
public class AppearanceInfo : IMetaStateLinked
{
	public int msiID;
	public SpriteUV newSprite;
	public bool enabled = true;
	public OptionChecker[] options = new OptionChecker[0];

    public int StateID
	{
		get{ return msiID; }
		set{ msiID = value; }
	}

	public bool Visible
	{
		get { return enabled; }
	}
}
