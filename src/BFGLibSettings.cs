/*
 * One build flag, true unless the Resources asset sets it false.
 */
using UnityEngine;

public class BFGLibSettings : BuildSettings<BFGLibSettings>
{
	[SerializeField] protected bool m_enableBFGLib = true;

	public static bool EnableBFGLib { get { return Instance.m_enableBFGLib; } }
}
