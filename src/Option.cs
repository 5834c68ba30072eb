/*
 * Base for option assets. ReEvaluate reruns the setter that OptionManager returns as this option's
 * priority setter, if there is one.
 */
using UnityEngine;

public abstract class Option : ScriptableObject
{
	public void ReEvaluate()
	{
		OptionSetter prioritySetter = OptionManager.GetPrioritySetter(this);
		if(prioritySetter != null)
		{
			prioritySetter.Go();
		}
	}
}
