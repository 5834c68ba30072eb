/*
 * Registers a Privacy Policy button with the signed-up menu in Awake; clicking it asks the
 * external library to show the policy.
 */
using UnityEngine;

public class PrivacyPolicyButton : MonoBehaviour
{
	[Localizable]
	public const string kButtonKey = "Privacy Policy";

	[SerializeField]
	protected SystemGUIMenuSignup m_menu;

	protected void Button()
	{
		if (GUILayout.Button(LocalText.Get(kButtonKey)))
		{
			BFGLib.ShowPrivacyPolicy();
		}
	}

	protected void Awake()
	{
		m_menu.menu.AddButton(Button, m_menu.drawOrder);
	}
}
