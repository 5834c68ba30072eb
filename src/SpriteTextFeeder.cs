/*
 * When the component wakes, it reads the serialized tagged text, interprets its escape strings,
 * passes the result through LocalText.Get, and assigns it to the SpriteText on the same object.
 * The Feed context menu runs the same step.
 */
using UnityEngine;

[AddComponentMenu("Text/SpriteText Feeder")]
public class SpriteTextFeeder : MonoBehaviour
{
	[SerializeField]
	protected TaggedText m_text;

	protected void Awake()
	{
		SpriteText spriteText = GetComponent<SpriteText>();
		if (spriteText != null && m_text != null)
		{
			spriteText.Text = LocalText.Get(Stringx.InterpretEscapeStrings(m_text.text));
		}
		else
		{
			Debug.LogWarning("Can't set text, missing SpriteText component or text object", gameObject);
		}
	}

	[ContextMenu("Feed PixelCorrectSpriteText")]
	protected void Feed()
	{
		Awake();
	}
}
