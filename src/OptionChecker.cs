/*
 * A serializable condition wrapping one OptionBool. Check returns the option's value, or false
 * when none is set. Relevant returns the option to subscribe to, and DrawInspector labels it with
 * the option's name or MISSING.
 */
using System;

using UnityEngine;

[System.Serializable]
public class OptionChecker
{
    public OptionBool m_bool;
	
	public OptionChecker()
	{}

	public OptionChecker(OptionBool opBool)
	{
		m_bool = opBool;
	}
	
	public bool Check()
	{
		if(m_bool != null)
		{
			bool result = m_bool.Value;
			return result;
		}
		return false;
	}
	
	public Option Relevant()
	{
		if(m_bool != null)
		{
			return m_bool;
		}
			
		return null;
	}
	
	public void DrawInspector()
	{
		GUILayout.BeginHorizontal();
		if(Relevant() == null)
		{
			GUILayout.Label("MISSING");
		}
		else
		{
			GUILayout.Label(Relevant().name);
		}
		
		GUILayout.EndHorizontal();
	}
}
