/*
 * Holds the gems in one bucket, lays them out on a shared hexagonal spiral of slots, and animates
 * them into place through each gem's Mover. Each frame Update recomputes the flaming state from
 * its gems, runs down the freeze timer, and hands any group of three or more matchable same-type
 * gems to ValriliaManager.Match. Taps either chip at the ice or select the bucket.
 * CalculateBaseGemPositions must run before any layout call, with enough slots for the largest
 * bucket.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Bucket : MonoBehaviour {
	
	/// <summary>
	/// Shared by every bucket; the layout methods index it directly, so a count above the last upTo
	/// passed throws.
	/// </summary>
	private static Vector3[] baseGemPositions;
	
	private List<Gem> m_gems;
	
	[HideInInspector]
	public Bucket nextBucket;
	
	public AudioClip moveSound;
	
	private bool m_frozen = false;
	[SerializeField]
	protected Sprite m_frozenSprite;
	[SerializeField]
	protected SpriteUV[] m_frozenSpriteUVs;
	private float m_freezeTimer = 0;
	/// <summary>
	/// Also refreshes the collider layer, since CheckCollider depends on Frozen.
	/// </summary>
	public bool Frozen {
		get { return m_frozen; }
		set { 
			m_frozen = value;
			if (m_frozenSprite) m_frozenSprite.renderer.enabled = value;
			CheckCollider();
		}
	}
	
	private bool m_flaming = false;
	[SerializeField]
	protected ParticleSystem[] m_fireParticles;
	[SerializeField]
	protected Transform m_gemParent;
	/// <summary>
	/// Setting false only stops the particles and leaves gems burning; Heal clears the gems as
	/// well.
	/// </summary>
	public bool Flaming {
		get { return m_flaming; }
		set {
			m_flaming = value;
			
			if (value) {
				// Only play the sound if we're lighting anything
				if (Gems.Exists((Gem x) => { return !x.Burnt && !x.Flaming; })) {
					AudioManager.PlaySFX(m_sfxIgnite);
				}
				foreach (Gem g in Gems) {
					g.Flaming = true;
				}
			}
			
			foreach (ParticleSystem system in m_fireParticles) {
				if (m_flaming) {
					system.Play();
				}
				else {
					system.Stop();
				}
			}
		}
	}
	
	public float FreezeTimer {
		get {
			return m_freezeTimer;
		}
		set {
			m_freezeTimer = value;
			
			// Picks a frozen frame from the remaining time over 10 s: with 4 frames, 7 s gives
			// floor(2.8) = 2 and 12 s is clamped to 3.
			SpriteUV sprite = m_frozenSpriteUVs[Mathf.FloorToInt(Mathf.Clamp(m_freezeTimer / (10.0f) * m_frozenSpriteUVs.Length, 0, m_frozenSpriteUVs.Length - 1))];
			if (m_frozenSprite.m_spriteUV != sprite) {
				m_frozenSprite.SetSpriteUV(sprite);
			}
		}
	}
	
	[ContextMenu("Ignite")]
	private void Ignite() {
		Flaming = true;
		foreach (Gem g in Gems) {
			g.Flaming = true;
		}
	}
	
	// List of Gem objects that should be destroyed after matching
	// Should only be Gems with 1 or 2 (of same type) pieces in them
	private List<Gem> m_currentComboGems = new List<Gem>();
	
	/// <summary>
	/// Created on first access so callers never see null.
	/// </summary>
	public List<Gem> Gems {
		get { 
			if (m_gems == null) {
				m_gems = new List<Gem>();
			}
			return m_gems;
		}
	}
	
	public Transform GemParent {
		get {
			return m_gemParent;
		}
	}
	
	/// <summary>
	/// Fills slots on a triangular lattice 50 units apart, spiralling out ring by ring. Tracing
	/// upTo = 7: slot 1 is (50,0), the first ring's side-1 loop runs zero times, then slots 2 to 6
	/// are (25,-43.3), (-25,-43.3), (-50,0), (-25,43.3), (25,43.3), after which added becomes 2 and
	/// the next ring starts. With upTo 0 the array is left as before.
	/// </summary>
	public static void CalculateBaseGemPositions(int upTo) {
		if (upTo == 0) {
			Debug.LogWarning("Cannot calculate position with 0 gems");
			return;
		}
		
		float scale = 50.0f;
		baseGemPositions = new Vector3[upTo];
		baseGemPositions[0] = Vector3.zero;
		
		Vector3 mainMove = new Vector3(1.0f, 0.0f, 0.0f) * scale;
		Vector3 offMove = new Vector3(0.5f, 0.86602540f, 0.0f) * scale;
		
		int added = 1;
		int dir = 0;
		for (int i = 1; i < baseGemPositions.Length;) {
			switch (dir) {
			case 0:
				baseGemPositions[i] = baseGemPositions[i-1] + mainMove;
				++dir;
				++i;
				break;
			case 1:
				for (int j = 0; j < added-1 && i < baseGemPositions.Length; ++i, ++j) {
					baseGemPositions[i] = baseGemPositions[i-1] + mainMove - offMove;
				}
				++dir;
				break;
			case 2:
				for (int j = 0; j < added && i < baseGemPositions.Length; ++i, ++j) {
					baseGemPositions[i] = baseGemPositions[i-1] - offMove;
				}
				++dir;
				break;
			case 3:
				for (int j = 0; j < added && i < baseGemPositions.Length; ++i, ++j) {
					baseGemPositions[i] = baseGemPositions[i-1] - mainMove;
				}
				++dir;
				break;
			case 4:
				for (int j = 0; j < added && i < baseGemPositions.Length; ++i, ++j) {
					baseGemPositions[i] = baseGemPositions[i-1] - mainMove + offMove;
				}
				++dir;
				break;
			case 5:
				for (int j = 0; j < added && i < baseGemPositions.Length; ++i, ++j) {
					baseGemPositions[i] = baseGemPositions[i-1] + offMove;
				}
				++dir;
				break;
			case 6:
				for (int j = 0; j < added && i < baseGemPositions.Length; ++i, ++j) {
					baseGemPositions[i] = baseGemPositions[i-1] + mainMove;
				}
				dir = 0;
				++added;
				break;
			}
		}
	}
	
	[SerializeField]
	protected AudioClip m_sfxIgnite;
	[SerializeField]
	protected AudioClip m_sfxIceTap;
	[SerializeField]
	protected AudioClip m_sfxIceSmash;
	
	// Update is called once per frame
	private void Update () {
		// Recomputed from the gems every frame, so the setter runs each frame too; its ignite
		// sound plays only while some gem is neither burnt nor lit.
		Flaming = Gems.Exists((Gem x) => { return x.Flaming; });
		if (Flaming) {
			foreach (Gem g in Gems) {
				g.Flaming = true;
			}
		}
		
		// Thawing happens here, not on the tap, once taps or time bring the timer to zero.
		if (Frozen && !ValriliaManager.Instance.TimerPaused) {
			FreezeTimer -= Time.deltaTime;
			if (FreezeTimer <= 0.0f) {
				Frozen = false;
			}
		}
		
		// The central bucket never resolves matches.
		if (this != ValriliaManager.Instance.CentralBucket && ValriliaManager.Instance.GameState != ValriliaGameState.NoClick) {
			for (int i = 0; i < Gem.numTypes; ++i) {
				// Gems still moving are skipped, so a match is only taken once pieces have landed;
				// FindAll runs at once, so capturing i is fine.
				List<Gem> matches = Gems.FindAll((Gem x) => { return x.type == i && !x.GetComponent<Mover>().isMoving && x.Matchable; });
				
				if (matches.Count < 3) {
					continue;
				}
				
				foreach (Gem x in matches) {
					if (!m_currentComboGems.Contains(x) && x.Matchable) {
						m_currentComboGems.Add(x);
					}
				}
			}
			
			if (m_currentComboGems.Count > 0) {
				// The last argument tells Match whether the combo takes every gem in the bucket; a
				// fresh list follows so the one handed to Match is not emptied afterwards.
				ValriliaManager.Instance.Match(this, m_currentComboGems, m_currentComboGems.Count == Gems.Count);
				m_currentComboGems = new List<Gem>();
			}
		}
	}//UPDATE
	
	/// <summary>
	/// Adds a gem to the bucket and organizes the current gems in the bucket appropriately
	/// </summary>
	/// <param name='gem'>
	/// The Gem to add from another bucket
	/// </param>
	public void AddGem(Gem gem) {
		Gems.Add(gem);
		gem.bucket = this;
		gem.transform.parent = GemParent;
		
		//organize gems currently in bucket
		var cmp = new CompareByDistanceFromPoint(gem.transform.position);
		// The new gem sorts first with distance zero, so it gets first pick of the free slots and
		// the others claim theirs by closeness to it.
		Gems.Sort(cmp.Compare);
		
		List<Vector3> positions = GetGemPositionList(Gems.Count);
		
		for (int i = 0; i < Gems.Count; ++i) {
			var cmpPos = new CompareByDistanceFromPoint(Gems[i].transform.position);
			// Each gem in turn takes the nearest remaining slot, a greedy assignment that keeps
			// moves short.
			positions.Sort(cmpPos.Compare);
			
			StartCoroutine(Gems[i].GetComponent<Mover>().MoveTo(GemParent.InverseTransformPoint(positions[0]), 30.0f/100.0f, true));
			positions.RemoveAt(0);
		}
	}
	
	public void AddGems(List<Gem> gems) {
		if (gems.Count == 0) {
			return;
		}
		// Sorts the caller's list in place by distance from the bucket, so its last gem is the
		// farthest incoming one.
		var cmp1 = new CompareByDistanceFromPoint(transform.position);
		gems.Sort(cmp1.Compare);
		Vector3 furthest = gems[gems.Count - 1].transform.position;
		
		var cmp2 = new CompareByDistanceFromPoint(furthest);
		Gems.Sort(cmp2.Compare);
		
		// Existing gems, already sorted by distance from that far point, claim slots before any
		// newcomer.
		Gems.AddRange(gems);
		
		//set new buckets & parents
		foreach (Gem g in gems) {
			g.bucket = this;
			g.transform.parent = GemParent;
		}
		
		List<Vector3> positions = GetGemPositionList(Gems.Count);
		
		// Move old Gems
		for (int i = 0; i < (Gems.Count - gems.Count); ++i) {
			CompareByDistanceFromPoint cmp = new CompareByDistanceFromPoint(Gems[i].transform.position);
			positions.Sort(cmp.Compare);
			
			StartCoroutine(Gems[i].GetComponent<Mover>().MoveTo(GemParent.InverseTransformPoint(positions[0]), 30.0f/100.0f, true));
			positions.RemoveAt(0);
		}
		
		// Move new Gems
		for (int i = Gems.Count - 1; i >= (Gems.Count - gems.Count); --i) {
			CompareByDistanceFromPoint cmp = new CompareByDistanceFromPoint(Gems[i].transform.position);
			positions.Sort(cmp.Compare);
			
			StartCoroutine(
				Gems[i].GetComponent<Mover>().DelayedMoveTo(GemParent.InverseTransformPoint(positions[0]), 30.0f / 100.0f, 
				(6.0f / 100.0f) * (i - Gems.Count + gems.Count), 
				moveSound, true)
			);
			positions.RemoveAt(0);
		}
	}
	
	// move stuff around (but not in drop order)
	public void JuggleGems() {
		List<Vector3> positions = GetGemPositionList(Gems.Count);
		for (int i = 0; i < Gems.Count; ++i) {
			CompareByDistanceFromPoint cmp = new CompareByDistanceFromPoint(Gems[i].transform.position);
			positions.Sort(cmp.Compare);
			
			StartCoroutine(Gems[i].GetComponent<Mover>().MoveTo(GemParent.InverseTransformPoint(positions[0]), 30.0f/100.0f, true));
			positions.RemoveAt(0);
		}
	}
	
	/// <summary>
	/// AddRange copies the references before Clear, so the gems survive emptying this list.
	/// </summary>
	public void MoveAllGems(Bucket destination) {
		destination.AddGems(Gems);
		Gems.Clear();
	}
	
	public void MoveGem(Gem g, Bucket destination) {
		Gems.Remove(g);
		destination.AddGem(g);
	}
	
	//hard cut to end of moving
	public void SnapGems() {
		foreach (Gem g in Gems) {
			g.GetComponent<Mover>().FinishMovement();
		}
	}
	
	/// <summary>
	/// Same centring as GetGemPositionList, for one slot.
	/// </summary>
	public Vector3 GetPositionForGem(int index, int gemCount) {
		Vector3 centerOfMass = Vector3.zero;
		for (int i = 0; i < gemCount; ++i) {
			centerOfMass += baseGemPositions[i];
		}
		centerOfMass /= gemCount;
		
		Vector3 localOffset = -Vector3.forward * 2;
		return transform.position + localOffset + baseGemPositions[index] - centerOfMass;
	}
	
	public List<Vector3> GetGemPositionList(int count) {
		List<Vector3> ret = new List<Vector3>();
		
		Vector3 centerOfMass = Vector3.zero;
		for(int i = 0; i < count; i++) {
			centerOfMass += baseGemPositions[i];
		}
		// With count 0 the mean is not a number, but the loop below adds nothing and the list
		// returns empty.
		centerOfMass /= count;
	
		Vector3 localOffset = -Vector3.forward * 2;
		for(int i = 0; i < count; i++){
			ret.Add(transform.position + localOffset + baseGemPositions[i] - centerOfMass);
		}
		
		return ret;
	}
	
	public List<Gem> GemsOfType(int type) {
		return Gems.FindAll((Gem g) => { return g.type == type; });
	}
	
	// On input down, action depends on state of bucket:
	// Frozen -- reduce FreezeTimer, play ice smashing SFX
	// No freezing matches -- Normal action (Select Bucket)
	// Matchable groups -- play go away sound or something
	public void OnInputDown() {
		if (Frozen) {
			// Each tap removes one second; the tap sound plays while ice remains, the smash sound
			// when this tap brings it to zero.
			FreezeTimer -= 1.0f;
			
			if (FreezeTimer > 0.0f) {
				AudioManager.PlaySFX(m_sfxIceTap);
			}
			else {
				AudioManager.PlaySFX(m_sfxIceSmash);
			}
		}
		else {
			// Unlike Update, this ignores whether gems are moving, so a bucket holding a pending
			// triple swallows the tap.
			for (int i = 0; i < Gem.numTypes; ++i) {
				List<Gem> matches = Gems.FindAll((Gem x) => { return x.type == i && x.Matchable; });
					
				if (matches.Count >= 3) {
					return;
				}
			}
			
			if (ValriliaManager.Instance.GameState == ValriliaGameState.SelectBucket) {
				ValriliaManager.Instance.SelectBucket(this);
			}
		}
	}
	
	public void CheckCollider() {
		// Frozen buckets stay on the default layer so taps can reach OnInputDown even outside
		// bucket selection.
		if ( ValriliaManager.Instance.GameState == ValriliaGameState.SelectBucket || Frozen ) {
			Layer.SetLayerRecursive(gameObject, Layer.GetDefault(gameObject));
		}
		else {
			Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
		}
	}
	/// <summary>
	/// Valrilia Heal Function
	/// </summary>
	public void Heal(){
		Flaming = false;
		Frozen = false;
		// Without clearing the gems, the next Update would set Flaming back to true from them.
		foreach(Gem gem in Gems){
			gem.Flaming = false;
		}
	}
}//CLASS
