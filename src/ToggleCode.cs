/*
 * Describes one console code: the exact set of buttons that must be on, when the code may be
 * entered, and the action queue to run on entry.
 */
using UnityEngine;

[System.Serializable]
public class ToggleCode
{
	public StateInt ActiveVar;
	public int ActiveValue;
	public StateBool CompleteVar;
	public ToggleButton[] Buttons;
    public ActionQueue OnEntered;

	public bool Active
	{
		get
		{
			// Active once ActiveVar reaches ActiveValue, e.g. value 2 with ActiveValue 2, and
			// until CompleteVar is set; a null variable doesn't block it.
			return ( ActiveVar == null || ActiveVar.Value >= ActiveValue ) &&
			( CompleteVar == null || !CompleteVar.Value );
		}
	}


    public bool Contains( ToggleButton a_CButton )
	{
		foreach ( ToggleButton button in Buttons )
		{
			if ( button == a_CButton )
			{
				return true;
			}
		}

		return false;
	}
}
