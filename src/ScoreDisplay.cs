/*
 * Shows the running score with a count-up and unlocks trophies. StartMoneyCount adds to the true
 * total and restarts a 0 to 1 progress value. Each frame, Update advances that progress and shows
 * the total minus the part not yet counted. It chimes when the shown text changes and checks the
 * true total against trophy thresholds. DisplayPrize and DisplayPenalty spawn a popup showing the
 * amount and pass it to StartMoneyCount.
 */
using UnityEngine;
using System.Collections;

public class ScoreDisplay : MonoBehaviour 
{
	public Number3D totalDisplay;
	public Number3D countingDisplay;
	
	public ScoreChunk prizePrefab;
	public ScoreChunk penaltyPrefab;
	
	public float countDelay;
	public float countSpeed;
	public float smallDisplayFadeSpeed;	
	
	public AudioClip chaching;
	public float chachingInterval;

	[SerializeField] protected int[] m_trophyScores;
	[SerializeField] protected StateBool[] m_gotTrophyVars = null;
	[SerializeField] protected ValriliaTrophyPresenter m_trophyPresenter = null;
	[SerializeField] protected ValriliaToast m_trophyUnlockToast = null;
	[SerializeField] protected Sprite m_trophyUnlockSprite = null;
	[SerializeField] protected AudioClip m_sfxTrophyUnlock = null;
	
	private float moneyCountProgress = 0;
	private float countingMoneyDelay = 0;
	private int moneyToCount = 0;
	private int uncountedMoney = 0;
	private int totalDisplayed = 0;
	
	private float smallDisplayAlpha = 0;
	private string oldTotalDisplay = string.Empty;
	
	private float lastChachingTime = 0;

	private void Update () 
	{
		if(countingMoneyDelay > 0)
		{
			countingMoneyDelay -= Time.deltaTime;	
		}
		else
		{
			// Speed is divided by the natural log of the amount, floored at 2.717 so the divisor
			// stays near 1. With countSpeed 1, counting 1000 takes about 6.9 seconds and counting
			// 10 about 2.3.
			moneyCountProgress += countSpeed * Time.deltaTime / Mathf.Log(Mathf.Max(moneyToCount, 2.717f));
			
			if(moneyCountProgress > 1)
			{
				// The count is finished here, and only then does smallDisplayAlpha fall toward 0
				// at smallDisplayFadeSpeed per second.
				moneyCountProgress = 1;
				
				smallDisplayAlpha -= Time.deltaTime * smallDisplayFadeSpeed;
				
				if(smallDisplayAlpha < 0)
				{
					smallDisplayAlpha = 0;
				}
			}

		}

		// Amount still hidden: moneyToCount 200 at progress 0.25 hides 150, so a total of 500
		// shows 350.
		uncountedMoney = Mathf.FloorToInt(moneyToCount * (1 - moneyCountProgress));
		oldTotalDisplay = totalDisplay.display;
		totalDisplay.display = ((totalDisplayed - uncountedMoney)).ToString();
		
		// Chimes only on a changed text and only more than chachingInterval seconds after the last
		// chime.
		if(totalDisplay.display != oldTotalDisplay && chaching != null  && Time.time > lastChachingTime + chachingInterval)
		{
			AudioManager.PlaySFX(chaching);
			lastChachingTime = Time.time;
		}

		// check trophies
		for(int i = 0; i < m_trophyScores.Length; i ++)
		{
			// Uses the true total, so a trophy can unlock before the count-up reaches it. The flag
			// keeps it from repeating, and thresholds must be strictly exceeded.
			if(totalDisplayed > m_trophyScores[i] && m_gotTrophyVars[i].Value == false)
			{
				m_gotTrophyVars[i].Value = true;
				ProfileManager.CurrentProfile.Save();
				m_trophyPresenter.PresentTrophyAtEndOfLevel(i);
				m_trophyUnlockSprite.SetSpriteUV(m_trophyPresenter.SmallTrophySpriteUV(i));
				m_trophyUnlockToast.Animate();
				AudioManager.PlaySFX(m_sfxTrophyUnlock);
			}
		}
	}
	
	public void StartMoneyCount(int amount)
	{
		totalDisplayed += amount;		
		// Carries over what the previous count had not shown, so the display does not jump. 100 at
		// progress 0.4 leaves 60, so adding 50 counts 110 from progress 0.
		moneyToCount = amount + Mathf.FloorToInt(moneyToCount * (1 - moneyCountProgress));
		moneyCountProgress = 0;
		// Progress holds still for countDelay seconds before counting starts.
		countingMoneyDelay = countDelay;		
		smallDisplayAlpha = 1;
	}
	

	
	public Coroutine DisplayPrize(int amount, Vector3 spawnPosition)
	{
		return StartCoroutine(_DisplayPrize(amount, spawnPosition));
	}
	
	public Coroutine DisplayPenalty(int amount, Vector3 spawnPosition)
	{
		return StartCoroutine(_DisplayPenalty(amount, spawnPosition));
	}
	
	private IEnumerator _DisplayPrize(int amount, Vector3 spawnPosition)
	{
		ScoreChunk prizeDisplay = (ScoreChunk)Instantiate(prizePrefab, spawnPosition, Quaternion.identity);
		yield return StartCoroutine(_DisplayAdjustment(prizeDisplay, amount));
	}
	
	private IEnumerator _DisplayPenalty(int amount, Vector3 spawnPosition)
	{
		ScoreChunk penaltyDisplay = (ScoreChunk)Instantiate(penaltyPrefab, spawnPosition, Quaternion.identity);
		yield return StartCoroutine(_DisplayAdjustment(penaltyDisplay, amount));
	}
	
	/// <summary>
	/// Finishes in the same frame. The amount is added as given, so a penalty lowers the total only
	/// when passed as a negative number.
	/// </summary>
	private IEnumerator _DisplayAdjustment(ScoreChunk adjustmentDisplay, int amount)
	{
		adjustmentDisplay.Number3D.display = amount.ToString();
		StartMoneyCount(amount);
		yield break;
	}

}
