using System;
using UnityEngine;

/// <summary>
/// Which buttons you have to press, in what order you have to press them.
/// </summary>
[Serializable]
public class SimonSequence
{
	public SimonButton[] Buttons;
}
