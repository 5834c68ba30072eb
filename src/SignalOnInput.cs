/*
 * Calls WaitForSignalAction.Continue when this object receives an OnInputDown message.
 */
using UnityEngine;

public class SignalOnInput : MonoBehaviour
{
	void OnInputDown()
	{
		WaitForSignalAction.Continue ();
	}
}
