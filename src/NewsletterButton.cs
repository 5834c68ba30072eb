/*
 * GUI module whose active modes and screen area are set by serialized fields rather than fixed in
 * code.
 */
using UnityEngine;

public class NewsletterButton : SystemGUIModule
{
	public override string[] ActiveModes
	{
		get { return m_activeModes; }
	}

	[SerializeField]
	protected string[] m_activeModes;
	[SerializeField]
	protected ScriptableRect m_area;

	protected bool m_waitingForNewsletter;

	public override void DrawGUI()
	{
	}
}
