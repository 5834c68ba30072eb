/// <summary>
/// One parameterless OnStateChange callback with no return value to implement.
/// </summary>
public interface IStateListener
{
    void OnStateChange();
}
