/*
 * On input release, logs the cancellation and returns to the saved scene.
 */
using UnityEngine;

public class RatingTeaserCancel : MonoBehaviour 
{
	private void OnInputUp()
	{
		BFGLib.LogRateMainMenuCanceled();
		RatingTeaser.StopShowing();
	}
}
