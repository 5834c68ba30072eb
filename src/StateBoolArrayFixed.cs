using UnityEngine;

using System.Text;

// Our designers want to be able to define variables that are always this length, (that way, you don't mess up your structure)
public class StateBoolArrayFixed : StateVariable
{
	public int m_length;
	
	protected bool[] m_value = new bool[0];
	public bool[] Value
	{
		get
		{
            Initialize();
			return m_value;	
		}
		
		set
		{
			// A wrong-length array is replaced by m_length false values. For example, two parsed
			// values with m_length 3 give false, false, false.
			m_value = value;
			Initialize();
			StateManager.NotifySubscribers(this);			
		}
	}
	
    public bool Expanded { get; set; }

    /// <summary>
    /// Reads m_value directly, without Initialize, so it writes whatever length is stored.
    /// </summary>
    public override string Serialize()
	{
		StringBuilder result = new StringBuilder();
		
		// Space separated, for example "True False True", which bool.Parse reads back.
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
        // An empty string gives m_length false values.
        if (s == string.Empty)
        {
            Reset();
            StateManager.NotifySubscribers(this);
            return;
        }

        string[] strings = s.Split(' ');
        bool[]  newValue = new bool[strings.Length];

		for (int i = 0; i < strings.Length; i++)
        {
            // Throws on any token that is not true or false, including the empty token from a
            // double space.
            newValue[i] = bool.Parse(strings[i]);
        }

		Value = (newValue);
    }
	
    public override void Reset()
    {
		m_value = new bool[m_length];
    }
	
	// If our array is null, or doesn't match the correct length, then we should repair it
	private void Initialize()
	{
		if (m_value == null || (m_value.Length != m_length))
		{
			Reset();
		}		
	}
	
	private void Awake()
	{
		Reset();
	}
}
