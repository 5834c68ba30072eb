/*
 * Exposes the build-settings flag that turns cheats off, read through the shared Instance.
 */
using UnityEngine;

public class CheatSettings : BuildSettings<CheatSettings>
{
    [SerializeField]
    protected bool m_disableCheats;

    public static bool DisableCheats
    {
        get
        {
            return Instance.m_disableCheats;
        }
    }
}
