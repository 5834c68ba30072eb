/// <summary>
/// A named group of option values on one layer; a higher layer overrides a lower one.
/// </summary>
[System.Serializable]
public class OptionSet
{
	public string m_name;
	public OptionLayer m_layer;
	public OptionSetter[] m_setters = new OptionSetter[0];
}
