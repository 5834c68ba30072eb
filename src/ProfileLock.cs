using UnityEngine;

/// <summary>
/// Held by a scripted sequence that changes saved data (ActionQueue.RequiresProfileLock).
/// While any lock is held, saves wait: a save asked for meanwhile happens when the last lock is released.
/// </summary>
public class ProfileLock
{
	static int s_held;
	static bool s_saveRequested;

	bool m_valid = true;

	public static ProfileLock Get()
	{
		s_held++;
		return new ProfileLock();
	}

	public static bool Locked
	{
		get { return s_held > 0; }
	}

	public bool Valid
	{
		get { return m_valid; }
	}

	public void Clear()
	{
		if (!m_valid)
			return;
		m_valid = false;
		s_held--;
		if (s_held == 0 && s_saveRequested && ProfileManager.CurrentProfile != null)
			ProfileManager.CurrentProfile.Save();
	}

	/// <summary>
	/// True while locks other than own are held; the save is then remembered for the release of the last one.
	/// </summary>
	public static bool DeferSave(ProfileLock own)
	{
		s_saveRequested = s_held > (own != null && own.m_valid ? 1 : 0);
		return s_saveRequested;
	}
}
