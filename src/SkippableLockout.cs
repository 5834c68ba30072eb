/*
 * Reference-counts skippable lockouts on a single scene instance. Add and Subtract move the count
 * and switch the object between the Default and IgnoreRaycast layers. Watchers are told only when
 * the count goes from 0 to 1 or from 1 to 0. Add needs an instance to have run Awake, while
 * Subtract returns quietly without one.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("")] // No menu because we do this through static methods
public class SkippableLockout : MonoBehaviour 
{
	public static float LastLockoutEndTime { get; private set; }

	// Is the skippable lockout active?
	public static bool Active
	{
		get
		{
			if (m_instance)
			{
				return m_instance.m_count > 0;
			}
			
			Debug.LogWarning("Skippable lockout instance does not exist");
			return false;
		}
	}
	
	public static int Count
	{
		get
		{
			if (m_instance)
			{
				return m_instance.m_count;
			}
			
			Debug.LogWarning("Skippable lockout instance does not exist");
			return 0;			
		}
	}
	
	private static SkippableLockout m_instance; // Singleton instance
	
	private int m_count;
	
	/// <summary>
	/// A HashSet, so a watcher registered twice is notified once.
	/// </summary>
	private static HashSet<ILockoutWatcher> m_watchers = new HashSet<ILockoutWatcher>();
	
	// Turns on the skippable lockout
	public static void Add()
	{
		m_instance.m_count++;		
		Layer.SetLayerRecursive(m_instance.gameObject,(int)Layers.Default); // Makes it active, even if SetActiveRecursively is run
		
		// Nested Adds only raise the count, so watchers hear about the first one alone.
		if (m_instance.m_count == 1)
		{
			foreach (ILockoutWatcher watcher in m_watchers)
			{
				watcher.OnLockoutEnable();
			}
		}
	}
	
	// Turns off the skippable lockout
	public static void Subtract()
	{
		if (!m_instance)
		{
			return;
		}

		m_instance.m_count--;
		// Only the last balancing Subtract ends the lockout. For example, two Adds followed by one
		// Subtract leave the count at 1, and nothing happens.
		if (m_instance.m_count == 0)
		{
			Layer.SetLayerRecursive(m_instance.gameObject,(int)Layers.IgnoreRaycast);
			LastLockoutEndTime = Time.time;

			foreach (ILockoutWatcher watcher in m_watchers)
			{
				watcher.OnLockoutDisable();
			}
		}
		
		// For debugging!
		if (m_instance.m_count < 0)
		{
			Debug.LogWarning("Skippable Lockout count dropped below 0");
		}
	}
	
	public static void RegisterWatcher(ILockoutWatcher watcher)
	{
		m_watchers.Add(watcher);
	}
	
	public static void DeregisterWatcher(ILockoutWatcher watcher)
	{
		m_watchers.Remove(watcher);
	}
	
	private void Awake()
	{		
		if (m_instance != null)
		{
			Debug.LogWarning("Multiple Skippable Lockouts trying to set up");
		}
		else
		{
			// The first instance to wake serves all static calls.
			m_instance = this;	
		}
	}
}
