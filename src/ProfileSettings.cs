/*
 * When false, ProfileManager.CreateProfile turns a blank name into the default profile name
 * instead of refusing it.
 */
using UnityEngine;

public class ProfileSettings : BuildSettings<ProfileSettings>
{
	[SerializeField] protected bool m_allowMultipleProfiles = true;

	public static bool AllowMultipleProfiles { get { return Instance.m_allowMultipleProfiles; } }
}
