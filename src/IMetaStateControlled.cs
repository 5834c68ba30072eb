/// <summary>
/// Holds a settable MetaState Controller plus change and sync callbacks.
/// </summary>
public interface IMetaStateControlled
{
    MetaState Controller { get; set; }
    void OnMetaStateChange();
    void SyncToMetaState();
}
