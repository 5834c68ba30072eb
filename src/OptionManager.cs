using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the setter that decides an option's value and tells the option's listeners when it changes.
/// </summary>
public static class OptionManager
{
	static Dictionary<Option, List<IOptionListener>> s_subscribers = new Dictionary<Option, List<IOptionListener>>();

	/// <summary>The setter for the option in the applying sets: the highest layer wins, then the later set.</summary>
	public static OptionSetter GetPrioritySetter(Option option)
	{
		OptionSetter result = null;
		OptionLayer resultLayer = OptionLayer.Build;
		foreach (OptionSet set in BuildLayerOptions.OptionSets)
		{
			if (!Applies(set))
				continue;
			foreach (OptionSetter setter in set.m_setters)
			{
				if (setter.m_option == option && (result == null || set.m_layer >= resultLayer))
				{
					result = setter;
					resultLayer = set.m_layer;
				}
			}
		}
		return result;
	}

	static bool Applies(OptionSet set)
	{
		if (!OptionDebugSettings.UseDebugSettings)
			return true;
		return Array.Exists(OptionDebugSettings.ActiveSets, x => x.m_active && x.m_name == set.m_name);
	}

	public static void NotifySubscribers(Option option)
	{
		List<IOptionListener> listeners;
		if (s_subscribers.TryGetValue(option, out listeners))
		{
			foreach (IOptionListener listener in listeners.ToArray())
				listener.OnOptionChange();
		}
	}

	public static void Subscribe(Option option, IOptionListener listener)
	{
		if (option == null)
			return;
		List<IOptionListener> listeners;
		if (!s_subscribers.TryGetValue(option, out listeners))
			s_subscribers[option] = listeners = new List<IOptionListener>();
		listeners.Add(listener);
	}

	public static void Unsubscribe(Option option, IOptionListener listener)
	{
		List<IOptionListener> listeners;
		if (option != null && s_subscribers.TryGetValue(option, out listeners))
			listeners.Remove(listener);
	}
}
