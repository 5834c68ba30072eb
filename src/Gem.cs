/*
 * A selectable match gem that can catch fire, burn out and spiral away when cleared. Update drives
 * its particles, its collider layer and a burn countdown, reading pause and game state from
 * ValriliaManager. The Flaming and Burnt setters swap between the normal and burnt renderers.
 * Finale runs a one-second coroutine that ends in Destroy.
 */
using System.Collections;
using UnityEngine;

public class Gem : MonoBehaviour
{
	
	public static int numTypes = 5;
	/// <summary>
	/// Fixed from numTypes when the class loads, so changing numTypes later does not move it.
	/// </summary>
	public static int superType = numTypes - 1;
	
	public AudioClip clearSound = null;
	
	
	[SerializeField]
	protected GameObject m_normalRenderer;
	[SerializeField]
	protected GameObject m_burntRenderer;
	[SerializeField]
	protected bool m_matchable = false;
	public bool Matchable {
		get { return m_matchable; }
	}
	[SerializeField]
	protected bool m_normalSpawn = false;
	public bool NormalSpawn {
		get { return m_normalSpawn; }
	}
	
	[SerializeField]
	protected ParticleSystem m_fireParticles;
	[SerializeField]
	protected float m_burnTime;
	
	[SerializeField]
	protected ParticleSystem[] m_pureParticles;
	
	private bool m_flaming = false;
	public bool Flaming {
		get { return m_flaming; }
		// Setting true on a burnt gem is ignored. Only a change from false to true restarts the
		// countdown from m_burnTime, so setting true again keeps the time that is left.
		set {
			if(Burnt && value) {
				return ;
			}
			
			if(!m_flaming && value) {
				m_burnTimeLeft = m_burnTime;
			}
			
			m_flaming = value;
			if (m_flaming && !m_fireParticles.isPlaying) {
				m_fireParticles.Play();
			}
			if (!m_flaming && m_fireParticles.isPlaying) {
				m_fireParticles.Stop();
			}
			
			// Putting the fire out before the gem burns restores the normal look and undoes any
			// flicker frame.
			if (!m_flaming && !Burnt) {
				m_normalRenderer.SetActive(true);
				if (m_normalRenderer.GetComponent<SpriteAnimation>()) {
					m_normalRenderer.GetComponent<SpriteAnimation>().Play();
				}
				m_burntRenderer.SetActive(false);
			}
		}
	}
	private bool m_burnt = false;
	public bool Burnt {
		get { return m_burnt; }
		set {
			m_burnt = value;
			
			// Setting false only clears the flag; the renderers and m_matchable are left as they
			// are.
			if (value) {
				m_normalRenderer.SetActive(false);
				m_burntRenderer.SetActive(true);
				m_matchable = false;
			}
		}
	}
	
	private float m_burnTimeLeft;
	private bool m_burnFlicker;
	
	public int type;
	public Bucket bucket;
	
	public bool inFinale = false;
	
	public GameObject deathBurst;
	
	protected void Awake() {
		m_burntRenderer.SetActive(false);
	}
	
	protected virtual void Update() {
		if(type != superType)
			GetComponentInChildren<ParticleEmitter>().emit = inFinale || GetComponent<Mover>().isMoving;
		
		// Handle pure emiters
		bool canBePure = bucket != null && bucket != ValriliaManager.Instance.CentralBucket && !Burnt && (bucket.Gems.Count == 1 || (bucket.Gems.Count == 2 && bucket.GemsOfType(type).Count == 2));
		for (int i = 0; i < m_pureParticles.Length; ++i) {
			m_pureParticles[i].enableEmission = canBePure;
			
			if (canBePure && !m_pureParticles[i].isPlaying) {
				m_pureParticles[i].Play();
			}
			if (!canBePure && !m_pureParticles[i].isStopped) {
				m_pureParticles[i].Stop();
			}
		}
		
		CheckCollider();
		
		// Handle burning
		if (Flaming && !ValriliaManager.Instance.TimerPaused && !inFinale) {
			m_burnTimeLeft -= Time.deltaTime;
			if (m_burnTimeLeft <= 0) {
				Flaming = false;
				Burnt = true;
				m_burnFlicker = false;
			}
			else if (m_burnTimeLeft <= 3) {
				m_burnFlicker = true;
			}
			else {
				m_burnFlicker = false;
			}
		}
		
		if (Flaming && m_burnFlicker) {
 			// Alternates every third of a second: at t=0.5, floor(1.5) is 1, which is odd, so the
 			// normal renderer is shown.
 			bool useBurnt = Mathf.FloorToInt(Time.time * 3) % 2 == 0;
			if (useBurnt && !inFinale && !ValriliaManager.Instance.TimerPaused) {
				m_normalRenderer.SetActive(false);
				m_burntRenderer.SetActive(true);
			}
			else {
				m_normalRenderer.SetActive(true);
				if (m_normalRenderer.GetComponent<SpriteAnimation>()) {
					m_normalRenderer.GetComponent<SpriteAnimation>().Play();
				}
				m_burntRenderer.SetActive(false);
			}
		}
	}
	
	public Coroutine Finale(System.Collections.Generic.List<Gem> gems) {
		return StartCoroutine(_Finale(gems));
	}
	
	private IEnumerator _Finale(System.Collections.Generic.List<Gem> gems) {
		// Only the first gem in the list plays the sound, so a group clear sounds once.
		if (this == gems[0]) {
			AudioManager.PlaySFX(clearSound);
		}
		
		inFinale = true;
		CheckCollider();
		
		Vector3 center = Vector3.zero;
		for (int i = 0; i < gems.Count; ++i) {
			center += gems[i].transform.position;
		}
		center /= gems.Count;
		
		Vector3 startOffset = transform.position - center;
		
		GetComponentInChildren<ParticleRenderer>().transform.localPosition = new Vector3(0, 0, -20);
		float u = 0;
		float startTime = Time.time;
		while (u < 1) {
			yield return 1;
			u = Mathf.InverseLerp(startTime, startTime + 1, Time.time);
			u = Mathf.SmoothStep(0, 1, u);
			
			// Over one eased second, the offset turns through two full circles while shrinking to
			// zero, so the gems spiral into their average position at half scale.
			Vector3 rotatedOffset = Quaternion.Euler(0, 0, u * 720) * startOffset;
			transform.position = center + rotatedOffset * (1-u);
			transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.5f, u);
		}
		
		Destroy(gameObject);
	}
	
	public void OnInputDown() {
		ValriliaManager.Instance.SelectGem(this);
	}
	
	public void CheckCollider() {
		// Gems take input only when still, not in the finale, and in the SelectGem or MojoMode
		// state; otherwise they go to the ignore layer.
		if (!GetComponent<Mover>().isMoving && !inFinale &&
				(ValriliaManager.Instance.GameState == ValriliaGameState.SelectGem || ValriliaManager.Instance.GameState == ValriliaGameState.MojoMode)
			) {
			Layer.SetLayerRecursive(gameObject, Layer.GetDefault(gameObject));
		}
		else {
			Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
		}
	}
}
