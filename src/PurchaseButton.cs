/*
 * Holds an unlock option, style name and effect texture for a menu entry, and registers Button
 * with the signed-up menu in Awake.
 */
using UnityEngine;

public class PurchaseButton : MonoBehaviour
{
	[Localizable]
	public const string kFullVersionKey = "UNLOCK NOW!";

	[SerializeField]
	protected SystemGUIMenuSignup m_menu;
	[SerializeField]
	protected OptionBool m_fullVersionOption;
	[SerializeField]
	protected string m_styleString;
	[SerializeField]
	protected Texture m_effectTexture;

	protected void Button()
	{
	}

	protected void Awake()
	{
		m_menu.menu.AddButton(Button, m_menu.drawOrder);
	}
}
