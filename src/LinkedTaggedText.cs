/// <summary>
/// Pairs a TaggedText with a state ID exposed through IMetaStateLinked.
/// </summary>
[System.Serializable]
public class LinkedTaggedText : IMetaStateLinked
{
	public int msiID;

	public TaggedText text;

	public int StateID
	{
		get
		{
			return msiID;
		}
		set
		{
			msiID = value;
		}
	}
}
