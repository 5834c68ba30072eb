/*
 * Enables or disables a hierarchy subtree according to a set of boolean options. Start subscribes
 * to each checker's option, collects IOptionControlled components under this transform, and
 * evaluates once. OnOptionChange makes Enabled true only when every checker passes, and notifies
 * the collected components only when that result flips. Nested OptionControlled components split
 * the tree into separate regions, and FindController gives any transform its nearest one.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[AddComponentMenu("Game Building/Option Controlled")]
public class OptionControlled : MonoBehaviour, IOptionListener
{
    public OptionChecker[] m_checkers = new OptionChecker[0];
	
	public static OptionControlled FindController(Transform t)
	{
		for(; t != null; t = t.parent)
		{
			OptionControlled result = t.GetComponent<OptionControlled>();
			// Checks this transform before its ancestors, so the nearest enclosing controller
			// wins.
			if(result)
			{
				return result;
			}
		}

		return null;
	}
	
    public bool Enabled { get; protected set; }
	
	public void OnOptionChange()
	{
		bool wasEnabled = Enabled;
		
		// TrueForAll returns true for an empty array, so a controller with no checkers is enabled.
		Enabled = Array.TrueForAll(m_checkers, x => x.Check());

		// Enabled starts false, so the first evaluation in Start notifies the controlled
		// components only if the result is true.
		if(Enabled != wasEnabled)
		{
            foreach (IOptionControlled control in m_controlled)
            {
                control.OnOptionChange();
            }
		}
	}
	
	protected List<IOptionControlled> m_controlled;
	
	protected void Start()
	{
		// Subscribe control toggling options
		for(int i = 0; i < m_checkers.Length; ++i)
		{
			OptionManager.Subscribe(m_checkers[i].Relevant(), this);
		}
		
		// Must run before the first OnOptionChange, which iterates m_controlled.
		FindControlled();
		
		// Run control status through all controlled objects
		OnOptionChange();
	}
	
	protected virtual void OnDestroy()
	{
		for(int i = 0; i < m_checkers.Length; ++i)
		{
			OptionManager.Unsubscribe(m_checkers[i].Relevant(), this);
		}
	}

    /// <summary>
    /// Collect all objects that implement IOptionControlled up to but not
    /// past a descendant OptionControlled (other than ourselves).
    /// </summary>
	protected void FindControlled()
	{
		m_controlled = new List<IOptionControlled>();
		FindControlledObjects(transform);
	}
	
	protected void FindControlledObjects(Transform t)
	{
		OptionControlled descendantControl = t.GetComponent<OptionControlled>();
		if(descendantControl && descendantControl != this)
		{
			// We've hit the invisible wall of another OptionControlled.
			return;
		}
		
		// Components on the starting transform itself are collected too, not only those on
		// descendants.
		var components = t.GetComponents<Component>();
		foreach(Component component in components)
		{
			if(component is IOptionControlled)
			{
				m_controlled.Add(component as IOptionControlled);
			}
		}
		
		foreach(Transform child in t)
		{
			FindControlledObjects(child);
		}
	}
}
