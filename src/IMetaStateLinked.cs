/// <summary>
/// Exposes a single read-write integer, StateID, for implementers to store.
/// </summary>
public interface IMetaStateLinked
{
    int StateID { get; set; }
}
