/// <summary>
/// Integer state variable that notifies StateManager subscribers only on an actual change,
/// including changes made by Deserialize or by Reset to zero. Serialize writes the number as text
/// for int.Parse to read back.
/// </summary>
public class StateInt : StateVariable
{
    protected int m_value;

    public StateInt() { }

    public int Value
    {
        get
        {
            return m_value;
        }
        set
        {
            int before = m_value;
            m_value = value;
            if (before != value)
            {
                StateManager.NotifySubscribers(this);
            }
        }
    }

    public override string Serialize()
    {
        return m_value.ToString();
    }

    public override void Deserialize(string s)
    {
        Value = int.Parse(s);
    }

    public override void Reset()
    {
        Value = 0;
    }
}
