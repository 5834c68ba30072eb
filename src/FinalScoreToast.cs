/*
 * If a final score is pending, waits for the system GUI to close and pushes a GUI state. It then
 * shows the score in a toast until the GUI closes again.
 */
using UnityEngine;
using System.Collections;

public class FinalScoreToast : MonoBehaviour {
	[SerializeField]
	protected ValriliaToast m_toast;
	[SerializeField]
	protected SpriteText m_scoreText;
	
	private IEnumerator Start() {
		if (ValriliaManager.FinalScore != null) {
			while (SystemGUI.IsOpen) {
				yield return 1;
			}
			SystemGUI.PushState("ingamePostValrilia");
			
			int score = ValriliaManager.FinalScore.Value;
			// Clearing the score means the toast is shown only once for that score.
			ValriliaManager.FinalScore = null;
			
			m_toast.Show = true;
			m_scoreText.Text = score.ToString();
			
			while (SystemGUI.IsOpen) {
				yield return 1;
			}
			m_toast.Show = false;
		}
	}
}
