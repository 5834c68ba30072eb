/*
 * Registers a Resume Game button with the signed-up menu; clicking it pops the top GUI state,
 * returning to the mode beneath.
 */
using UnityEngine;

public class ResumeButton : MonoBehaviour
{
	[Localizable]
	public const string kResumeKey = "Resume Game";

	[SerializeField]
	protected SystemGUIMenuSignup m_menu;

	protected void Button()
	{
		if (GUILayout.Button(LocalText.Get(kResumeKey)))
		{
			SystemGUI.PopState();
		}
	}

	protected void Awake()
	{
		m_menu.menu.AddButton(Button, m_menu.drawOrder);
	}
}
