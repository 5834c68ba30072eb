/// <summary>
/// Values for ActionStatus.LockRequirement: None 0, Requires 1, Consumes 2, set explicitly.
/// </summary>
public enum ProfileLockRequirement
{
    None = 0,
    Requires = 1,
    Consumes = 2
}
