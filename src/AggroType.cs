/// <summary>
/// List of visual notifications available for aggro enemies
/// </summary>
public enum AggroType
{
	Freeze = 0,
	DoubleFreeze = 1,
	TripleFreeze = 2,
	Ignite = 3,
	DoubleIgnite = 4,
	Bomb = 5
}
