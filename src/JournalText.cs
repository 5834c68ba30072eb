/*
 * Shows localized text for an escape-interpreted key, once, on Start.
 */
using UnityEngine;

[AddComponentMenu("")]
public class JournalText : MonoBehaviour
{
	public string m_textKey;
	public SpriteText m_textDisplay;
	
	protected void Start()
	{
		m_textDisplay.Text = LocalText.Get(m_textKey.InterpretEscapeStrings());
	}
}
