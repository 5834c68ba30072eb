/// <summary>
/// Enumerates the types of level transitions
/// </summary>
public enum TransitionType
{
    WALK = 0,
    LADDER = 1,
    WALK_CRYSTAL = 2,
    ELEVATOR = 3
};
