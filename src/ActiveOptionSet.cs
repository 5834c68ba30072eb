/// <summary>
/// While the option debug window is in use, says whether the option set of that name applies.
/// </summary>
[System.Serializable]
public class ActiveOptionSet
{
	public string m_name;
	public bool m_active;
}
