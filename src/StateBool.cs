/*
 * Boolean state variable whose setter notifies StateManager subscribers only when the value
 * changes, so Deserialize and Reset also notify when they alter it. Serialize writes bool.ToString
 * text, which bool.Parse reads back.
 */
using UnityEngine;

public class StateBool : StateVariable
{
	protected bool m_value;

    public StateBool() { }

	public bool Value
    {
        get
        {
            return m_value;
        }
        set
        {
            bool before = m_value;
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
        Value = bool.Parse(s);
    }

    public override void Reset()
    {
        Value = false;
    }
}
