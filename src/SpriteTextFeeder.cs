using UnityEngine;

[AddComponentMenu("Text/SpriteText Feeder")]
public class SpriteTextFeeder : MonoBehaviour
{
	[SerializeField]
	protected TaggedText m_text;

	protected void Awake()
	{
		SpriteText component = GetComponent<SpriteText>();
		if ((bool)component && (bool)m_text)
		{
			component.Text = LocalText.Get(Stringx.InterpretEscapeStrings(m_text.text));
		}
		else
		{
			Debug.LogWarning("Can't set text, missing SpriteText component or text object", base.gameObject);
		}
	}

	[ContextMenu("Feed PixelCorrectSpriteText")]
	protected void Feed()
	{
		Awake();
	}
}
