/*
 * GUI module whose active modes and screen area come from serialized fields.
 */
using UnityEngine;

public class RatingTeaserButton : SystemGUIModule
{
	[SerializeField]
	protected string[] m_activeModes;
	[SerializeField]
	protected ScriptableRect m_area;

	public override string[] ActiveModes
	{
		get { return m_activeModes; }
	}

	public override void DrawGUI()
	{
	}
}
