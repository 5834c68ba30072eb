using UnityEngine;

using System.Text;

/// <summary>
/// Holds a bool array as state, stored as space-separated "True"/"False" tokens.
/// </summary>
public class StateBoolArray : StateVariable 
{
	protected bool[] m_value = new bool[0];
	
	public bool[] Value
	{
		get
		{
			return m_value;	
		}
		
		set
		{
			m_value = value;
			
			// Each assignment notifies subscribers, and that includes Deserialize and Reset.
			StateManager.NotifySubscribers(this);			
		}
	}
	
	public override string Serialize()
	{
		StringBuilder result = new StringBuilder();
		
		// Every element but the last gets a trailing space, so {true, false} gives "True False".
		for(int i = 0; i < m_value.Length - 1; ++i)
		{
			result.Append(m_value[i]);
			result.Append(' ');
		}
		
		if(m_value.Length > 0)
		{
			result.Append(m_value[m_value.Length - 1]);
		}
			
		return result.ToString();
	}
	
    public override void Deserialize(string s)
    {        
        // An empty string maps to an empty array, because Split would otherwise yield one empty
        // token.
        if (s == string.Empty)
        {
            Value = new bool[0];
            return;
        }

        string[] strings = s.Split(' ');
        bool[]  newValue = new bool[strings.Length];

		for (int i = 0; i < strings.Length; i++)
        {
            // bool.Parse throws on any token other than true or false in any case, including the
            // empty token from a double space.
            newValue[i] = bool.Parse(strings[i]);
        }

		Value = (newValue);
    }
	
    public override void Reset()
    {
        Value = new bool[0];
    }
}
