/*
 * A boolean option whose setter notifies OptionManager subscribers only when the stored value
 * actually changes.
 */
using UnityEngine;

public class OptionBool : Option
{
	public bool Value
	{
		get { return m_value; }
		set
		{
			bool oldValue = m_value;
			m_value = value;
			if(oldValue != value)
			{
				OptionManager.NotifySubscribers(this);
			}
		}
	}
	
	protected bool m_value;
}
