/// <summary>
/// Seven interaction kinds valued 0 to 6: four moves, inspect, pick-up, stairs move.
/// </summary>
public enum InteractionType
{
    MoveUp = 0,
    MoveDown = 1,
    MoveLeft = 2,
    MoveRight = 3,
    Inspect = 4,
    PickUp = 5,
    MoveUpRightStairs = 6
}
