using UnityEngine;

[RequireComponent(typeof(Sprite))]
public class LightsOutButton : MonoBehaviour
{
	public void Awake()
	{
		this.m_COnSprite = base.GetComponent<Sprite>().m_spriteUV;
		this.On = false;
	}

	public void OnInputDown()
	{
		if (LightsOutPuzzle.IsActive)
		{
			this.On = !this.On;
			foreach (LightsOutButton lightsOutButton in this.ConnectedButtons)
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
			return this.m_bOn;
		}
		set
		{
			this.m_bOn = value;
			base.GetComponent<Sprite>().SetSpriteUV(this.m_bOn ? this.m_COnSprite : null);
		}
	}

	public LightsOutButton[] ConnectedButtons;

	private SpriteUV m_COnSprite;

	private bool m_bOn;
}
