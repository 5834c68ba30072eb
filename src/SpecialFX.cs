/*
 * Plays match, level and timer effects through static methods that use the last SpecialFX to run
 * Awake. A prefab is spawned at the given position when one is set. Sounds go to AudioManager and
 * banners to bannerDisplay. The IEnumerator methods are timed sequences whose waits take effect
 * only when run as coroutines, so a caller can yield until they finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpecialFX : MonoBehaviour {
	
	public GameObject pureEffect;
	public GameObject superEffect;
	public BannerDisplay bannerDisplay;
	
	public AudioClip impureMatchSfx;
	public AudioClip pureMatchSfx;
	public AudioClip superMatchSfx;
	public AudioClip levelUpSfx;
	public AudioClip readySfx;
	public AudioClip goSfx;
	public AudioClip timeWarningSfx;
	public AudioClip timeOverSfx;
	public AudioClip gameCompleteSfx;
	public AudioClip newWaveSfx;
	
	/// <summary>
	/// Set in Awake, and every static method reads it, so an instance must have awoken first.
	/// </summary>
	private static SpecialFX _instance;
	
	public static void PureEffect(Vector3 pos)
	{
		if(_instance.pureEffect != null)
			Instantiate(_instance.pureEffect, pos, Quaternion.identity);
		AudioManager.PlaySFX(_instance.pureMatchSfx);
	}
	public static void ImpureEffect()
	{
	}
	
	public static void SuperEffect(Vector3 pos)
	{
		if(_instance.superEffect != null)
			Instantiate(_instance.superEffect, pos, Quaternion.identity);
		AudioManager.PlaySFX(_instance.superMatchSfx);
	}
	
	public static IEnumerator NextLevelEffect()
	{
		// The first wait delays the level-up sound and banner; the final 4 seconds hold the caller
		// while the banner shows.
		yield return new WaitForSeconds(3);
		
		AudioManager.PlaySFX(_instance.levelUpSfx);
		_instance.bannerDisplay.LevelUp();
		
		yield return new WaitForSeconds(4);
	}
	
	public static IEnumerator StartLevelEffect()
	{
		AudioManager.PlaySFX(_instance.readySfx);
		_instance.bannerDisplay.Ready();
		
		// Ready stays up 2.5 seconds before Go, and the sequence ends right after Go with no
		// trailing wait.
		yield return new WaitForSeconds(2.5f);
		
		AudioManager.PlaySFX(_instance.goSfx);
		_instance.bannerDisplay.Go();
	}
	
	public static IEnumerator TimeLimitReachedEffect()
	{
		AudioManager.PlaySFX(_instance.timeOverSfx);
		_instance.bannerDisplay.TimesUp();
		
		yield return new WaitForSeconds(4);
	}
	
	public static IEnumerator GameCompleteEffect()
	{
		yield return new WaitForSeconds(3);
		
		AudioManager.PlaySFX(_instance.gameCompleteSfx);
		
		yield return new WaitForSeconds(4);
	}
	
	public static void TimeWarningEffect()
	{
		AudioManager.PlaySFX(_instance.timeWarningSfx);
	}
	
	public static void NewWaveEffect()
	{
		AudioManager.PlaySFX(_instance.newWaveSfx);
	}
	
	void Awake()
	{
		// A second instance only logs a warning, then replaces the first.
		if(_instance != null)
		{
			Debug.LogWarning("Duplicate SpecialFX singleton.");
		}
		_instance = this;
	}
	
	void Start ()
	{
	}
	
	void Update () 
	{
	
	}
}
