/*
 * Pairs one state variable with a pass condition: a bool passes when true, an int passes when it
 * meets or exceeds a threshold, and a checker with neither variable fails.
 */
using UnityEngine;

[System.Serializable]
public class StateVariableChecker
{
    public StateBool m_bool;
    public StateInt m_int;
    public int m_meetOrExceed;

    /// <summary> Default for serialization sanity. </summary>
    public StateVariableChecker()
    {

    }

	public StateVariableChecker(StateBool stateBool)
    {
        m_bool = stateBool;
    }

    public StateVariableChecker(StateInt stateInt, int meetOrExceed)
    {
        m_int = stateInt;
        m_meetOrExceed = meetOrExceed;
    }

    public bool Check()
    {
        // The bool is tested first, so if both fields are set the int is ignored.
        if (m_bool != null)
        {
            return m_bool.Value;
        }
        if (m_int != null)
        {
            // Example: a value of 3 with a threshold of 3 passes; a value of 2 fails.
            return m_int.Value >= m_meetOrExceed;
        }
        return false;
    }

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
        return null;
    }

    /// <summary>
    /// Draws a one-line GUILayout label row, so it must run inside GUI code; it shows MISSING when
    /// no variable is set.
    /// </summary>
    public bool DrawInspector()
    {
        bool Removed = false;

        GUILayout.BeginHorizontal();
        if (Relevant() == null)
        {
            GUILayout.Label("MISSING");
        }
        else
        {
            GUILayout.Label(Relevant().name);
            if (m_int != null)
            {
                GUILayout.Label(" >= ");
            }
        }
        GUILayout.EndHorizontal();
        return Removed;
    }
}
