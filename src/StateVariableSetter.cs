/*
 * Describes one change to a single state variable and applies it with Go. The constructor fills
 * only the field whose type matches the given variable and leaves the others null.
 */
using UnityEngine;

[System.Serializable]
public class StateVariableSetter
{
    public StateBool m_bool;
    public SetBoolMode m_boolMode;
    public StateInt m_int;
    public SetIntMode m_intMode;
    public int m_newIntValue;
    public StateString m_string;
    public string m_newStringValue;

    public StateVariableSetter(StateVariable stateVar)
    {
        m_bool = stateVar as StateBool;
        m_int = stateVar as StateInt;
        m_string = stateVar as StateString;
        m_newStringValue = string.Empty;
    }

    public void Go()
    {
        if (m_bool != null)
        {
            // Any mode without a case here leaves the bool unchanged.
            switch (m_boolMode)
            {
                case SetBoolMode.SetTrue:
                    m_bool.Value = true;
                    break;
                case SetBoolMode.SetFalse:
                    m_bool.Value = false;
                    break;
            }
        }
        if (m_int != null)
        {
            switch (m_intMode)
            {
                case SetIntMode.Increment:
                    // Goes through the setter, so each increment notifies subscribers.
                    m_int.Value += 1;
                    break;
                case SetIntMode.Set:
                    m_int.Value = m_newIntValue;
                    break;
            }
        }
        if (m_string != null)
        {
            // Strings have no mode: the stored value is always assigned, and subscribers are
            // notified only if it differs.
            m_string.Value = m_newStringValue;
        }
    }

    /// <summary>
    /// Uses the same priority as Go's checks: bool, then int, then string; returns null if none is
    /// set.
    /// </summary>
    public StateVariable Relevant()
    {
        if (m_bool != null)
        {
            return m_bool;
        }
        if (m_int != null)
        {
            return m_int;
        }
        if (m_string != null)
        {
            return m_string;
        }
        return null;
    }

    /// <summary>
    /// Clears the target and restores the default modes and values.
    /// </summary>
    public void Reset()
    {
        m_bool = null;
        m_int = null;
        m_string = null;
        m_boolMode = SetBoolMode.SetTrue;
        m_intMode = SetIntMode.Increment;
        m_newIntValue = 0;
        m_newStringValue = string.Empty;
    }
}
