/*
 * Runs a bomb sequence on a single coroutine: extend the device, count down, detonate unless
 * stopped, then retract. Go starts the sequence and Stop only raises a flag that the countdown
 * loop reads, so aborting still runs the retract steps but skips Detonate. The countdown and its
 * sounds freeze while ValriliaManager reports the timer paused. Detonation spawns gems in
 * same-type triples through ValriliaManager, scaled by how many gems have left the board.
 */
using System.Collections;
using UnityEngine;

public class Bomb : MonoBehaviour
{
	[SerializeField]
	protected float m_detTime;
	[SerializeField]
	protected int m_minTriples;
	[SerializeField]
	protected SpriteAnimation m_rollout;
	[SerializeField]
	protected SpriteAnimation m_cover;
	[SerializeField]
	protected Animation m_warnAnimation;
	[SerializeField]
	protected Animation m_extendAnimation;
	[SerializeField]
	protected AnimationClip m_extendClip;
	[SerializeField]
	protected AnimationClip m_retractClip;
	[SerializeField]
	protected ParticleSystem m_fuseSystem;
	[SerializeField]
	protected GameObject m_detEffectPrefab;
	[SerializeField]
	protected GameObject m_detEffectSpawnPoint;
	[SerializeField]
	protected Number3D m_countdownDisplay;
	[SerializeField]
	protected AudioClip m_sfxDeploy;
	[SerializeField]
	protected AudioClip m_sfxCountdown;
	[SerializeField]
	protected AudioClip m_sfxDetonate;
	[SerializeField]
	protected AudioClip m_sfxChime;
	
	/// <summary>
	/// Set true inside _Go before its first yield, which Unity runs during StartCoroutine, so a
	/// second Go in the same frame is already refused.
	/// </summary>
	private bool m_playing = false;
	private bool m_aborting = false;
	private AudioSource m_countdownAudioSource = null;
	private AudioSource m_chimeAudioSource = null;
	
	[ContextMenu("Test")]
	public Coroutine Go() {
		if (m_playing) {
			Debug.LogWarning("Bomb already playing, could not go");
			return null;
		}
		
		return StartCoroutine(_Go());
	}
	
	/// <summary>
	/// Has effect only once _Go has started, because _Go clears the flag on entry; the countdown
	/// loop exits on its next check, Detonate is skipped and Retract still runs.
	/// </summary>
	public void Stop() {
		m_aborting = true;
	}
	
	protected IEnumerator _Go() {
		m_aborting = false;
		m_playing = true;
		bool playedChime = false;
		m_chimeAudioSource = null;
		
		float detTimer = m_detTime;
		
		yield return StartCoroutine(Extend());
		
		// The flag is also seen if Stop came during Extend, since it is checked right after Extend
		// finishes.
		while (detTimer > 0 && !m_aborting) {
			if (!ValriliaManager.Instance.TimerPaused) {
				detTimer -= Time.deltaTime;
				
				// Rounded up, so 2.3 seconds left shows "3"; the last frame can push the timer
				// slightly negative, which shows "0".
				m_countdownDisplay.display = Mathf.CeilToInt(detTimer) + "";
				
				// Starts the chime so that it ends as the timer reaches zero, e.g. a 1.5 s clip
				// starts at 1.5 s remaining.
				if (detTimer <= m_sfxChime.length && !playedChime) {
					playedChime = true;
					m_chimeAudioSource = AudioManager.PlaySFX(m_sfxChime);
				}
			}
			
			if (m_countdownAudioSource != null) {
				if (m_countdownAudioSource.isPlaying && ValriliaManager.Instance.TimerPaused) {
					m_countdownAudioSource.Pause();
				}
				
				// Play resumes a paused source, and it also starts one whose clip has finished
				// again while the countdown is still running.
				if (!m_countdownAudioSource.isPlaying && !ValriliaManager.Instance.TimerPaused) {
					m_countdownAudioSource.Play();
				}
			}
			
			if (m_chimeAudioSource != null) {
				if (m_chimeAudioSource.isPlaying && ValriliaManager.Instance.TimerPaused) {
					m_chimeAudioSource.Pause();
				}
				
				if (!m_chimeAudioSource.isPlaying && !ValriliaManager.Instance.TimerPaused) {
					m_chimeAudioSource.Play();
				}
			}
			
			yield return 0;
		}
		
		if (!m_aborting) {
			Detonate();
		}
		
		yield return StartCoroutine(Retract());
		
		m_playing = false;
	}
	
	protected IEnumerator Extend() {
		m_warnAnimation.Play();
		yield return new WaitForSeconds(m_warnAnimation.clip.length);
		
		m_extendAnimation.clip = m_extendClip;
		m_extendAnimation.Play();
		m_cover.Play();
		yield return new WaitForSeconds(m_extendAnimation.clip.length);
		
		m_rollout.Play();
		AudioManager.PlaySFX(m_sfxDeploy);
		yield return new WaitForSeconds(m_rollout.Duration);
		
		m_fuseSystem.Play();
		
		m_countdownAudioSource = AudioManager.PlaySFX(m_sfxCountdown);
	}
	
	protected IEnumerator Retract() {
		if (m_countdownAudioSource != null) {
			m_countdownAudioSource.Stop();
		}
		
		if (m_chimeAudioSource != null) {
			m_chimeAudioSource.Stop();
		}
		
		m_fuseSystem.Stop();
		
		m_countdownDisplay.display = string.Empty;
		
		yield return new WaitForSeconds(1.0f);
		
		m_extendAnimation.clip = m_retractClip;
		m_extendAnimation.Play();
		m_warnAnimation.renderer.enabled = false;
		
		yield return new WaitForSeconds(m_extendAnimation.clip.length);
		
		m_cover.PlayBackwards();
		yield return new WaitForSeconds(m_cover.Duration);
	}
	
	protected void Detonate() {
		AudioManager.PlaySFX(m_sfxDetonate);
		// Resets the rollout sprite to the first frame of its sequence.
		m_rollout.GetComponent<Sprite>().SetSpriteUV(m_rollout.m_sequence.sprites[0]);
		
		Instantiate(m_detEffectPrefab, m_detEffectSpawnPoint.transform.position, Quaternion.Euler(0, 180, 180));
		
		// Integer division: 30 initial gems with 20 left gives 10 / 3 = 3 triples; with
		// m_minTriples at 5 the floor lifts it to 5, i.e. 15 gems.
		int numToSpawn = (ValriliaManager.Instance.InitialGemCount - ValriliaManager.Instance.TotalGemCount) / 3;
		numToSpawn = Mathf.Max(numToSpawn, m_minTriples);
		
		for (int i = 0; i < numToSpawn; ++i) {
			int type = ValriliaManager.Instance.RandomNormalGemType();
			for (int j = 0; j < 3; ++j) {	// 3 gems of same type each iteration
				ValriliaManager.Instance.SpawnGemAt(type, transform.position, true, false);
			}
		}
	}
}
