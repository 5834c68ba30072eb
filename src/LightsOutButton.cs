/*
 * A lights-out button whose sprite UV, read in Awake, is its lit look. While the puzzle is active,
 * a press toggles it and each connected button, then saves and checks completion.
 */
using UnityEngine;

[RequireComponent(typeof(Sprite))]
public class LightsOutButton : MonoBehaviour
{
	public void Awake()
	{
		m_COnSprite = GetComponent<Sprite>().m_spriteUV;
		On = false;
	}

	public void OnInputDown()
	{
		if (LightsOutPuzzle.IsActive)
		{
			On = !On;
			foreach (LightsOutButton lightsOutButton in ConnectedButtons)
			{
				lightsOutButton.On = !lightsOutButton.On;
			}
			LightsOutPuzzle.SaveState();
			LightsOutPuzzle.CheckComplete();
		}
	}

	public bool On
	{
		get
		{
			return m_bOn;
		}
		set
		{
			m_bOn = value;
			GetComponent<Sprite>().SetSpriteUV(m_bOn ? m_COnSprite : null);
		}
	}

	public LightsOutButton[] ConnectedButtons;

	private SpriteUV m_COnSprite;

	private bool m_bOn;
}
