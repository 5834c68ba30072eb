/*
 * Links its buttons to itself and, after each toggle, compares the buttons that are on with each
 * active code in order.
 */
using UnityEngine;

public class ToggleConsole : MonoBehaviour
{
	public ToggleButton[] Buttons;

	public ToggleCode[] Codes;


	void Start()
	{
		foreach ( ToggleButton button in Buttons )
		{
			button.Console = this;
		}
	}

	public void CheckCodes()
	{
		foreach ( ToggleCode code in Codes )
		{
			if ( code.Active )
			{
				bool complete = true;


				foreach ( ToggleButton button in Buttons )
				{
					// A code matches only when each console button is on exactly when the code
					// lists it, so an extra button left on fails the match.
					if ( button.On != code.Contains( button ) )
					{
						complete = false;
						break;
					}
				}

				if ( complete )
				{
					// Only the first matching code runs.
					code.OnEntered.StartActionQueue();

					break;
				}
			}
		}
	}
}
