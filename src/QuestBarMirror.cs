/*
 * Copies the quest bar's localized text into its own sprite text and hides its object while the
 * quest bar has no text. It subscribes in Awake, refreshes once at once, and unsubscribes on
 * destroy.
 */
using UnityEngine;

public class QuestBarMirror : MonoBehaviour
{
	[SerializeField] private PixelCorrectSpriteText m_questText;
	
	protected void Awake()
	{
		QuestBar.QuestBarUpdated += OnQuestBarUpdate;
		OnQuestBarUpdate();
	}
	protected void OnDestroy()
	{
		QuestBar.QuestBarUpdated -= OnQuestBarUpdate;
	}
	
	protected void OnQuestBarUpdate()
	{
		if(QuestBar.CurrentText != null)
		{
			gameObject.SetActive(true);
			m_questText.Text = LocalText.Get(QuestBar.CurrentText.text);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
