/// <summary>
/// String state variable, empty by default, that notifies StateManager subscribers only when an
/// assignment changes the value. Serialize returns the raw string and Deserialize assigns it back
/// unchanged.
/// </summary>
public class StateString : StateVariable
{
    protected string m_value = string.Empty;

    public StateString() { }

    public string Value
    {
        get
        {
            return m_value;
        }
        set
        {
            string before = m_value;
            m_value = value;
            if (before != value)
            {
                StateManager.NotifySubscribers(this);
            }
        }
    }

    public override string Serialize()
    {
        return m_value;
    }

    public override void Deserialize(string s)
    {
        Value = s;
    }

    public override void Reset()
    {
        Value = string.Empty;
    }
}
