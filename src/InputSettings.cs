/*
 * Exposes a serialized custom-cursor flag as a static property read through the shared Instance.
 */
using UnityEngine;

public class InputSettings : BuildSettings<InputSettings>
{
    [SerializeField] protected bool m_allowCustomCursors;

    public static bool AllowCustomCursors
    {
        get
        {
            return Instance.m_allowCustomCursors;
        }
    }
}
