/// <summary>
/// Paired callbacks, OnLockoutEnable and OnLockoutDisable, with no arguments or results.
/// </summary>
public interface ILockoutWatcher
{
    void OnLockoutEnable();
    void OnLockoutDisable();
}
