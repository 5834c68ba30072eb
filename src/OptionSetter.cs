/// <summary>
/// Gives an option a value.
/// </summary>
[System.Serializable]
public class OptionSetter
{
	public OptionBool m_option;
	public bool m_value;

	public void Go()
	{
		m_option.Value = m_value;
	}
}
