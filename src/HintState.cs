/// <summary>
/// The states of a hint-like meta state: charging, then charged (active).
/// </summary>
public enum HintState
{
	Charging,
	Charged
}
