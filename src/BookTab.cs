/// <summary>
/// Three tabs with explicit values: JOURNAL 0, MAP 1, QUEST 2.
/// </summary>
public enum BookTab
{
	JOURNAL = 0,
	MAP = 1,
	QUEST = 2,
}
