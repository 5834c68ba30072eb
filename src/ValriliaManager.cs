/*
 * Runs a round-based gem game in a Unity scene: a ring of buckets around a central bucket on a
 * spinning table, with gems moved between buckets by clicks and scored by Match in groups of
 * three. Start waits for the system menu, then either runs the tutorial or calls SetupBoard, which
 * deals gems and starts a round. Each frame, Update spins the table, ends the round once no type
 * has three matchable gems, fills or drains the mojo meter, counts down the time limit and
 * launches adversary attacks from an aggro budget. NextLevel clears the board, pays bonuses,
 * unlocks attacks by score and calls SetupBoard again, while TimeExpired and Exit save the score
 * and leave the scene. m_timerPaused and GameState are the shared switches, and each coroutine
 * sets them before its first yield so Update does not start the same coroutine again on the next
 * frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ScoreDisplay is fetched with GetComponent for prizes, penalties and bonus counts, so the
/// attribute keeps it on the object.
/// </summary>
[RequireComponent(typeof(ScoreDisplay))]
public class ValriliaManager : MonoBehaviour
{
	[SerializeField] protected Bucket m_centralBucket;
	/// <summary>
	/// Awake links these buckets into a ring through nextBucket in array order, with the last one
	/// pointing back to the first. SelectBucket and SelectGem walk this ring. Awake indexes the
	/// last element, so at least one bucket is needed.
	/// </summary>
	[SerializeField] protected Bucket[] m_buckets;

	/// <summary>
	/// Indexed by gem type: SetupBoard, SpawnGem and _Match instantiate m_gemPrefabs[type], so the
	/// prefab at index n should have type n, including the prefab at Gem.superType.
	/// </summary>
	[SerializeField] protected Gem[] m_gemPrefabs;
	[SerializeField] protected int m_initialGems;

	[SerializeField] protected Indicator m_indicator;

	[SerializeField] protected MojoMeterDisplay m_mojoMeter;
	[SerializeField] protected MojoModeEffect m_mojoModeEffect;

	[SerializeField] protected AudioClip m_sfxMojoBackground;

	[SerializeField] protected GameObject m_mojoSelectorPrefab;
	[SerializeField] protected AudioClip[] m_mojoSelectionSfx;

	/// <summary>
	/// Mojo lost per second outside mojo mode. It is interpolated from min to max as m_round
	/// approaches m_mojoDecayMaxRound, and it stays at max after that round.
	/// </summary>
	[SerializeField] protected float m_mojoDecayMin;
	[SerializeField] protected float m_mojoDecayMax;
	[SerializeField] protected int m_mojoDecayMaxRound;

	/// <summary>
	/// Seconds that a full meter lasts in mojo mode, because Update drains 1/m_mojoActiveTime per
	/// second.
	/// </summary>
	[SerializeField] protected float m_mojoActiveTime;
	/// <summary>
	/// Mojo added per non-burnt matched gem outside mojo mode. Super gems get m_superMojoBonus
	/// instead, and pure matches scale either value by m_pureMojoMultiplier. The points and score
	/// multipliers feed GetScoreForMatch.
	/// </summary>
	[SerializeField] protected float m_normalMojoBonus;
	[SerializeField] protected float m_pointsPerGem;
	[SerializeField] protected float m_superMojoBonus;
	[SerializeField] protected float m_pointsPerSuperGem;
	[SerializeField] protected float m_pureMojoMultiplier;
	[SerializeField] protected float m_pureScoreMultiplier;
	[SerializeField] protected float m_flamingScoreMultiplier;

	/// <summary>
	/// Grows by m_timeGainedPerLevel after each cleared round (see TimeAddedEffect). Remaining time
	/// is m_timeLimit minus m_timeElapsed.
	/// </summary>
	[SerializeField] protected float m_timeLimit;
	[SerializeField] protected float m_timeGainedPerLevel;
	[SerializeField] protected TimeBonus[] m_speedBonuses;
	[SerializeField] protected ValriliaToast m_speedBonusToast;
	[SerializeField] protected SpriteText m_speedBonusText;

	[SerializeField] protected Number3D m_timeDisplay;
	/// <summary>
	/// Update indexes these clips 0 to 3 as remaining time falls through 20, 15, 10 and 5 seconds,
	/// so four are needed.
	/// </summary>
	[SerializeField] protected AudioClip[] m_timeLowSounds;
	[SerializeField] protected AudioClip m_timeAddedSound;
	[SerializeField] protected ValriliaToast m_timeAddedToast;
	[SerializeField] protected SpriteText m_timeAddedText;

	[SerializeField] protected ValriliaToast m_levelClearToast;
	[SerializeField] protected LevelClearText m_levelClearText;

	[SerializeField] protected AudioClip[] m_moveSounds;

	[SerializeField] protected float m_roundEndCollectTime;

	[SerializeField] protected GameObject m_pureMatchPrefab;
	[SerializeField] protected string m_pureMatchTextureName;

	[SerializeField] protected GameObject m_superMatchPrefab;
	[SerializeField] protected string m_superMatchTextureName;

	[SerializeField] protected ValriliaTrophyPresenter m_trophyPresenter;

	[SerializeField] protected ValriliaTutorial m_tutorial;
	[SerializeField] protected StateBool m_showedTutorialVar;

	/// <summary>
	/// Once the score reaches this value, NextLevel plays m_adversaryWakeUp and enables aggro. The
	/// m_can*Score thresholds unlock each attack kind the same way.
	/// </summary>
	[SerializeField] protected int m_adversaryWakeScore;
	[SerializeField] protected ActionQueue m_adversaryWakeUp;

	[SerializeField] protected float m_aggroPerSecond;
	[SerializeField] protected float m_aggroPerMatch;

	[SerializeField] protected float m_aggroRampUpRounds;
	[SerializeField] protected float m_aggroRampUpMax;

	[SerializeField] protected float m_aggroFreezeCost;
	[SerializeField] protected float m_aggroIgniteCost;
	[SerializeField] protected float m_aggroBombCost;
	[SerializeField] protected float m_aggroInterval;

	[SerializeField] protected float m_freezeTime;
	[SerializeField] protected int m_canFreezeScore;
	[SerializeField] protected int m_canIgniteScore;
	[SerializeField] protected int m_canBombScore;

	[SerializeField] protected RobotClaw m_flamer;
	[SerializeField] protected RobotClaw m_freezer;
	[SerializeField] protected Bomb m_bomb;

	[SerializeField] protected AudioClip m_deathSfx;

	[SerializeField] protected GameObject m_table;
	[SerializeField] protected GameObject[] m_gears;
	/// <summary>
	/// Table spin is the z rotation passed to Transform.Rotate per second. The cap moves from
	/// MaxStart to MaxEnd over the first m_tableRotateSpeedMaxRounds rounds, and within a round the
	/// target rises from Min toward that cap over m_tableRotateRampTime seconds of non-mojo play.
	/// </summary>
	[SerializeField] protected float m_tableRotateSpeedMin;
	[SerializeField] protected float m_tableRotateSpeedMaxStart;
	[SerializeField] protected float m_tableRotateSpeedMaxEnd;
	[SerializeField] protected int m_tableRotateSpeedMaxRounds;
	[SerializeField] protected float m_tableRotateSpeedMojoMultiplier;
	[SerializeField] protected float m_tableRotateRampTime;
	[SerializeField] protected float m_tableAccelerationMax;
	/// <summary>
	/// Update samples this curve at the current speed as a fraction of the cap, which gives the
	/// fraction of m_tableAccelerationMax used this frame.
	/// </summary>
	[SerializeField] protected AnimationCurve m_tableAccelerationCurve;
	[SerializeField] protected float m_gearRatio;

	[SerializeField] protected AudioClip m_sfxTableStart;
	[SerializeField] protected AudioClip m_sfxTableStop;

	[SerializeField] protected ActionQueue m_freezeDeploy;
	[SerializeField] protected ActionQueue m_igniteDeploy;
	[SerializeField] protected ActionQueue m_bombDeploy;

	[SerializeField] protected ActionQueue m_freezeTutorial;
	[SerializeField] protected ActionQueue m_igniteTutorial;
	[SerializeField] protected ActionQueue m_bombTutorial;
	[SerializeField] protected ActionQueue m_mojoTutorial;

	[SerializeField] protected StateBool m_showedFreezeTutorialVar;
	[SerializeField] protected StateBool m_showedIgniteTutorialVar;
	[SerializeField] protected StateBool m_showedBombTutorialVar;
	[SerializeField] protected StateBool m_showedMojoTutorialVar;

	[SerializeField] protected string m_exitNode;

	/// <summary>
	/// The aggro budget grows with time and with each matched gem. Each attack spends m_aggroCost,
	/// which is the price of m_aggroType, the next attack already chosen.
	/// </summary>
	float m_aggro;
	float m_aggroMultiplier = 1;
	float m_lastAggroTime;
	AggroType m_aggroType;
	float m_aggroCost;
	bool m_aggroEnabled;
	/// <summary>
	/// The round in which aggro woke, used as the base for the multiplier ramp in NextLevel.
	/// </summary>
	int m_aggroRampStart;

	/// <summary>
	/// Each flag is set once by NextLevel, and GetRandomAggroType draws only from unlocked kinds.
	/// </summary>
	bool m_canFreeze;
	bool m_canIgnite;
	bool m_canBomb;

	/// <summary>
	/// Assigned in Awake, so the most recent instance to wake is the one returned.
	/// </summary>
	static ValriliaManager m_instance;
	Bucket m_targetBucket;
	/// <summary>
	/// Target bucket saved when mojo mode starts and restored by DeactivateMojoMode.
	/// </summary>
	Bucket m_preMojoTargetBucket;
	/// <summary>
	/// Kept within 0..1 by the clamps in Update. Reaching 1 outside mojo mode starts mojo mode.
	/// </summary>
	float m_mojo;
	bool m_mojoModeActive;
	ValriliaGameState m_gameState;
	/// <summary>
	/// Game state saved when mojo mode starts, so that DeactivateMojoMode can return to the same
	/// step of a move.
	/// </summary>
	ValriliaGameState m_oldGameState;

	float m_timeElapsed;
	bool m_timerPaused;

	/// <summary>
	/// Incremented at the start of every SetupBoard, so the first round is 1. It multiplies match
	/// scores and speed bonuses and drives every difficulty ramp.
	/// </summary>
	int m_round;
	bool m_timeWarningGiven;

	int m_score;

	float m_tableRotateSpeedTarget;
	float m_tableRotateSpeed;
	/// <summary>
	/// m_roundTime counts all unpaused time and is used for speed bonuses. m_nonMojoRoundTime skips
	/// mojo time and drives the table ramp. NextLevel resets both.
	/// </summary>
	float m_roundTime;
	float m_nonMojoRoundTime;
	float m_tableAcceleration;

	AudioSource m_mojoAudioSource;
	/// <summary>
	/// Request for silent background music held during mojo mode, cancelled by DeactivateMojoMode
	/// or OnDestroy.
	/// </summary>
	AudioRequest m_noBGMReq;

	/// <summary>
	/// Mojo-mode picks and their marker objects. They are added and cleared together, so both lists
	/// stay the same length.
	/// </summary>
	List<GameObject> m_mojoSelectors = new List<GameObject>();
	List<Gem> m_mojoSelections = new List<Gem>();

	bool m_exiting;

	Texture2D m_pureMatchTexture;
	Texture2D m_superMatchTexture;

	/// <summary>
	/// Set by SaveScore and Exit. It is static, so the value is not tied to this instance after the
	/// scene changes, and it stays null until a score has been saved.
	/// </summary>
	public static int? FinalScore { get; set; }

	public static ValriliaManager Instance
	{
		get { return m_instance; }
	}

	public ValriliaGameState GameState
	{
		get { return m_gameState; }
		// After storing the state, the setter calls CheckCollider on every bucket. Assigning
		// m_gameState directly skips that call.
		set
		{
			m_gameState = value;
			m_centralBucket.CheckCollider();
			foreach (Bucket b in m_buckets)
			{
				b.CheckCollider();
			}
		}
	}

	public bool TimerPaused
	{
		// Also true while the system GUI is open or a lockout is active. Update already returns
		// early in those cases, so inside Update this equals m_timerPaused.
		get { return m_timerPaused || SystemGUI.IsOpen || SkippableLockout.Active; }
	}

	public Bucket CentralBucket
	{
		get { return m_centralBucket; }
	}

	public int TotalGemCount
	{
		get
		{
			int gemCount = 0;
			gemCount += m_centralBucket.Gems.Count;
			foreach (Bucket b in m_buckets)
			{
				gemCount += b.Gems.Count;
			}
			return gemCount;
		}
	}

	public int InitialGemCount
	{
		get { return m_initialGems; }
		set { m_initialGems = value; }
	}

	public bool RelaxedMode { get; set; }

	/// <summary>
	/// Marks the main tutorial as seen and saves the profile before dealing the first board, so
	/// Start skips the tutorial next time.
	/// </summary>
	public void EndTutorial()
	{
		m_showedTutorialVar.Value = true;
		ProfileManager.CurrentProfile.Save();
		StartCoroutine(SetupBoard());
	}

	public void Exit()
	{
		// m_exiting makes Start skip its setup if Exit runs while Start is still waiting on the
		// menu.
		m_exiting = true;
		m_timerPaused = true;
		m_gameState = ValriliaGameState.NoClick;
		SaveScore();
		FinalScore = m_score;
		SceneLoader.LoadSceneThroughBlack(m_exitNode);
	}

	/// <summary>
	/// Clears all five seen-flags, so the main tutorial and each attack and mojo tutorial play
	/// again when next reached.
	/// </summary>
	public void ResetTutorials()
	{
		m_showedTutorialVar.Value = false;
		m_showedMojoTutorialVar.Value = false;
		m_showedBombTutorialVar.Value = false;
		m_showedFreezeTutorialVar.Value = false;
		m_showedIgniteTutorialVar.Value = false;
	}

	protected void Awake()
	{
		m_instance = this;

		GameState = ValriliaGameState.NoClick;

		Bucket.CalculateBaseGemPositions(60);

		for (int i = 0; i < m_buckets.Length - 1; i++)
		{
			m_buckets[i].nextBucket = m_buckets[i + 1];
		}
		m_buckets[m_buckets.Length - 1].nextBucket = m_buckets[0];
	}

	/// <summary>
	/// Runs as a coroutine. It loads the localized match textures, holds a SkippableLockout so
	/// Update stays idle, records m_exitNode as the current location and hooks SaveScore into the
	/// exit-to-title cleanup.
	/// </summary>
	protected IEnumerator Start()
	{
		m_pureMatchTexture = LocalizedImage.GetLocalizedTexture(m_pureMatchTextureName);
		m_superMatchTexture = LocalizedImage.GetLocalizedTexture(m_superMatchTextureName);

		SkippableLockout.Add();

		StateManager.CurrentLocationVar().Value = m_exitNode;
		SystemGUI.OnExitToTitleCleanup += SaveScore;

		GameState = ValriliaGameState.NoClick;
		m_timerPaused = true;

		// First waits for any menu already open, then pushes the choice state and waits for that
		// menu to close as well.
		while (SystemGUI.IsOpen)
		{
			yield return 0;
		}

		SystemGUI.PushState("valriliaChoice");

		while (SystemGUI.IsOpen)
		{
			yield return 0;
		}

		SkippableLockout.Subtract();

		if (!m_exiting)
		{
			ProfileManager.CurrentProfile.Save();

			// The tutorial path deals the board later, through EndTutorial.
			if (!m_showedTutorialVar.Value)
			{
				m_tutorial.Go();
			}
			else
			{
				StartCoroutine(SetupBoard());
			}
		}
	}

	IEnumerator SetupBoard()
	{
		m_round++;

		// type starts at 0 and advances on every third gem, so gems are dealt in triples of one
		// type. With Gem.numTypes of 5 the modulus is 4, and the deal goes
		// 1,1,1,2,2,2,3,3,3,0,0,0,1 and so on. If m_initialGems is a multiple of three, each
		// type's count is a multiple of three.
		int type = 0;
		for (int i = 0; i < m_initialGems; ++i)
		{
			if (i % 3 == 0)
			{
				type = (type + 1) % (Gem.numTypes - 1); // don't include super gem in random type generation
			}

			// A bucket that already holds two gems of this type is rerolled. After 101 rerolls the
			// last pick is used anyway.
			Bucket b = m_buckets[UnityEngine.Random.Range(0, m_buckets.Length)];
			int antilock = 0;
			while (b.GemsOfType(type).Count == 2)
			{
				b = m_buckets[UnityEngine.Random.Range(0, m_buckets.Length)];
				antilock++;
				if (antilock > 100) break;
			}

			// Placed at slot Gems.Count of a bucket that will hold Gems.Count + 1 gems.
			Gem g = Instantiate(m_gemPrefabs[type], b.GetPositionForGem(b.Gems.Count, b.Gems.Count + 1), Quaternion.identity) as Gem;
			b.AddGem(g);
		}

		for (int i = 0; i < m_buckets.Length; ++i)
		{
			m_buckets[i].SnapGems();
			m_buckets[i].Frozen = false;
		}

		// The timer is held while the level-start effect plays. Afterwards the table target is set
		// to the minimum speed, so the spin ramps up from there.
		GameState = ValriliaGameState.NoClick;
		m_timerPaused = true;

		yield return StartCoroutine(SpecialFX.StartLevelEffect());

		m_timerPaused = false;

		m_tableRotateSpeedTarget = m_tableRotateSpeedMin;
		AudioManager.PlaySFX(m_sfxTableStart);
		GameState = ValriliaGameState.SelectBucket;
	}

	void Update()
	{
		// Nothing ticks while a menu or lockout is up, not even the table.
		if (SystemGUI.IsOpen || SkippableLockout.Active)
		{
			return;
		}

		// Mathf.Lerp clamps its factor, so from round m_tableRotateSpeedMaxRounds onward the cap
		// stays at MaxEnd. Example: start 20, end 60 and 10 rounds give 20 + 0.3 × 40 = 32 in
		// round 3.
		float tableRotateSpeedMax = Mathf.Lerp(m_tableRotateSpeedMaxStart, m_tableRotateSpeedMaxEnd,
			(float)m_round / (float)m_tableRotateSpeedMaxRounds);

		if (!TimerPaused)
		{
			m_roundTime += Time.deltaTime;
			// In mojo mode the target jumps to cap × multiplier. Otherwise it ramps with non-mojo
			// time, for example min 10, cap 30 and a 20 s ramp give 15 after 5 s.
			if (m_mojoModeActive)
			{
				m_tableRotateSpeedTarget = tableRotateSpeedMax * m_tableRotateSpeedMojoMultiplier;
			}
			else
			{
				m_nonMojoRoundTime += Time.deltaTime;
				m_tableRotateSpeedTarget = Mathf.Lerp(m_tableRotateSpeedMin, tableRotateSpeedMax, m_nonMojoRoundTime / m_tableRotateRampTime);
			}
		}

		// MoveTowards approaches the target without overshooting. This part runs even while
		// paused, so the table winds down to 0 after NextLevel or TimeExpired sets the target to
		// 0.
		m_tableAcceleration = m_tableAccelerationMax * m_tableAccelerationCurve.Evaluate(Mathf.Abs(m_tableRotateSpeed / tableRotateSpeedMax));
		m_tableRotateSpeed = Mathf.MoveTowards(m_tableRotateSpeed, m_tableRotateSpeedTarget, m_tableAcceleration * Time.deltaTime);
		m_table.transform.Rotate(0, 0, m_tableRotateSpeed * Time.deltaTime);

		// Resetting each gem parent to world rotation every frame keeps gems from turning with the
		// table.
		foreach (Bucket b in m_buckets)
			b.GemParent.transform.rotation = Quaternion.identity;
		m_centralBucket.GemParent.transform.rotation = Quaternion.identity;

		if (m_tableRotateSpeed * m_gearRatio * Time.deltaTime != 0)
		{
			for (int i = 0; i < m_gears.Length; ++i)
				m_gears[i].transform.Rotate(0, 0, m_tableRotateSpeed * m_gearRatio * Time.deltaTime);
		}

		// checking for collectable matches
		var gemCount = new Dictionary<int, int>();
		// Counts Matchable gems per type across all buckets. The round ends only when no type has
		// three or more. NextLevel pauses the timer before its first yield, so it is started once.
		bool matchesLeft = false;
		Action<Bucket> addMatchableGems = (b) =>
		{
			foreach (Gem g in b.Gems)
			{
				if (g.Matchable)
				{
					if (gemCount.ContainsKey(g.type))
						gemCount[g.type]++;
					else
						gemCount[g.type] = 1;
				}
			}
		};
		addMatchableGems(m_centralBucket);
		foreach (Bucket b in m_buckets)
			addMatchableGems(b);

		foreach (int c in gemCount.Values)
		{
			if (c >= 3)
			{
				matchesLeft = true;
				break;
			}
		}
		if (!matchesLeft && !m_timerPaused)
		{
			StartCoroutine(NextLevel());
		}

		if (!m_timerPaused)
		{
			if (m_mojoModeActive)
			{
				// Example: with m_mojoActiveTime 8, a full meter empties in 8 s, and mojo mode
				// ends when it hits 0.
				m_mojo -= Time.deltaTime / m_mojoActiveTime;
				if (m_mojo <= 0)
				{
					m_mojo = 0;
					DeactivateMojoMode();
				}
			}
			else
			{
				if (m_mojo >= 1)
				{
					m_mojo = 1.0f;
					// ActivateMojoMode sets m_mojoModeActive before its first yield, so on the
					// next frame Update takes the drain branch instead.
					StartCoroutine(ActivateMojoMode());
				}
				else
				{
					if (!m_mojoMeter.Counting)
					{
						// Example: min 0.02, max 0.1 and max round 8 give a decay of 0.06 per
						// second in round 4.
						float mojoDecay = Mathf.Lerp(m_mojoDecayMin, m_mojoDecayMax, (float)m_round / (float)m_mojoDecayMaxRound);
						m_mojo = Mathf.Clamp01(m_mojo - (mojoDecay * Time.deltaTime));
					}
				}
			}
		}
		else
		{
			// While paused, the meter is only trimmed into range. A value that reached 1 triggers
			// mojo mode once the timer resumes.
			m_mojo = Mathf.Clamp01(m_mojo);
		}
		m_mojoMeter.TargetValue = m_mojo;

		if (!RelaxedMode)
		{
			if (!m_timerPaused)
			{
				m_timeElapsed += Time.deltaTime;
			}

			float timeRemaining = m_timeLimit - m_timeElapsed;
			// TimeExpired pauses the timer before its first yield, so it starts only once.
			if (timeRemaining <= 0 && !m_timerPaused)
			{
				timeRemaining = 0;
				StartCoroutine(TimeExpired());
			}

			if (!m_timerPaused && timeRemaining <= 20.0f && !m_timeWarningGiven)
			{
				m_timeWarningGiven = true;
				SpecialFX.TimeWarningEffect();
			}

			string oldTimeString = m_timeDisplay.display;
			m_timeDisplay.display = FormatTime(timeRemaining);
			// The sound plays when the displayed text changes, which is once per shown second
			// within the last 20 s, and the clip gets more urgent in each 5 s band.
			if (!m_timerPaused && oldTimeString != m_timeDisplay.display)
			{
				if (timeRemaining <= 5)
					AudioManager.PlaySFX(m_timeLowSounds[3]);
				else if (timeRemaining <= 10)
					AudioManager.PlaySFX(m_timeLowSounds[2]);
				else if (timeRemaining <= 15)
					AudioManager.PlaySFX(m_timeLowSounds[1]);
				else if (timeRemaining <= 20)
					AudioManager.PlaySFX(m_timeLowSounds[0]);
			}
		}

		if (!m_timerPaused && m_aggroEnabled)
		{
			m_aggro += m_aggroPerSecond * Time.deltaTime * m_aggroMultiplier;
			// After an attack, the cost is spent and the next kind and its price are chosen right
			// away, so the budget always saves toward a known target.
			if (CanAggro)
			{
				switch (m_aggroType)
				{
					case AggroType.Freeze:
						AggroBuckets(m_freezer, x => !x.Frozen, 1, FreezeBucket);
						break;
					case AggroType.DoubleFreeze:
						AggroBuckets(m_freezer, x => !x.Frozen, 2, FreezeBucket);
						break;
					case AggroType.TripleFreeze:
						AggroBuckets(m_freezer, x => !x.Frozen, 3, FreezeBucket);
						break;
					case AggroType.Ignite:
						AggroBuckets(m_flamer, x => !x.Flaming, 1, IgniteBucket);
						break;
					case AggroType.DoubleIgnite:
						AggroBuckets(m_flamer, x => !x.Flaming, 2, IgniteBucket);
						break;
					case AggroType.Bomb:
						m_bomb.Go();
						break;
				}

				m_lastAggroTime = Time.time;
				m_aggro -= m_aggroCost;
				m_aggroType = GetRandomAggroType();
				m_aggroCost = GetCostForAggroType(m_aggroType);
			}
		}
	}

	/// <summary>
	/// Sends the claw to up to count buckets that pass the selector. Its callback applies the
	/// effect to the Bucket on each object reached. If no bucket qualifies, the claw gets an empty
	/// array.
	/// </summary>
	void AggroBuckets(RobotClaw claw, Predicate<Bucket> selector, int count, Action<Bucket> effect)
	{
		claw.Go(Array.ConvertAll(GetRandomBuckets(selector, count), x => x.gameObject), (x) => { effect(x.GetComponent<Bucket>()); });
	}

	Bucket[] GetRandomBuckets(Predicate<Bucket> selector, int count)
	{
		// The candidates are shuffled and the first count are taken. If fewer qualify, all of them
		// are returned.
		Bucket[] candidates = Array.FindAll(m_buckets, selector);
		Randomx.Shuffle(candidates);
		if (candidates.Length <= count)
		{
			return candidates;
		}
		else
		{
			Bucket[] result = new Bucket[count];
			Array.Copy(candidates, result, count);
			return result;
		}
	}

	/// <summary>
	/// Freezing clears flames on the bucket and its gems, and IgniteBucket clears freezing, so a
	/// bucket is never both frozen and flaming.
	/// </summary>
	void FreezeBucket(Bucket b)
	{
		b.Frozen = true;
		b.FreezeTimer = m_freezeTime;
		b.Flaming = false;
		foreach (Gem g in b.Gems)
		{
			g.Flaming = false;
		}
	}

	void IgniteBucket(Bucket b)
	{
		b.Flaming = true;
		b.Frozen = false;
		b.FreezeTimer = 0;
	}

	IEnumerator NextLevel()
	{
		// The table stops, the attackers stop, mojo mode ends, clicks are blocked and the timer
		// pauses before anything is yielded.
		m_tableRotateSpeedTarget = 0;
		AudioManager.PlaySFX(m_sfxTableStop);

		m_flamer.Stop();
		m_freezer.Stop();
		m_bomb.Stop();

		if (m_mojoModeActive)
		{
			m_mojo = 0; // this cancels the delayed deactivation and does it now
			DeactivateMojoMode();
		}
		GameState = ValriliaGameState.NoClick;
		SetTargetBucket(null);
		m_timerPaused = true;

		m_levelClearToast.Show = true;
		m_levelClearText.Go();

		List<Gem> allGems = new List<Gem>();

		allGems.AddRange(m_centralBucket.Gems);
		foreach (Bucket b in m_buckets)
		{
			allGems.AddRange(b.Gems);
		}

		Randomx.Shuffle(allGems);

		// accum grows by Gems × deltaTime, and each gem costs m_roundEndCollectTime, so collection
		// takes about m_roundEndCollectTime seconds whatever the gem count. Example: 12 gems and
		// 1.2 s remove one gem every 0.1 s.
		float accum = 0;
		for (int i = 0; i < allGems.Count; /*incremented in the loop*/)
		{
			accum += Time.deltaTime * allGems.Count;
			if (accum >= m_roundEndCollectTime)
				AudioManager.PlaySFX(m_deathSfx);
			while (accum >= m_roundEndCollectTime && i < allGems.Count)
			{
				accum -= m_roundEndCollectTime;
				GetComponent<ScoreDisplay>().DisplayPenalty(0, allGems[i].transform.position - (Vector3.forward * 60));
				DestroyGem(allGems[i]);
				i++;
			}
			if (i < allGems.Count) yield return 0;
		}

		// With no gems the collection loop takes no time, so its duration is added to the wait to
		// keep the pause the same.
		if (allGems.Count == 0)
			yield return new WaitForSeconds(1.5f + m_roundEndCollectTime);
		else
			yield return new WaitForSeconds(1.5f);

		m_levelClearToast.Show = false;

		yield return new WaitForSeconds(0.25f);

		m_levelClearText.Stop();

		if (!RelaxedMode)
		{
			int speedBonus = 0;
			// Every tier whose MaxTime is at least the round time pays out. Example: tiers (30 s,
			// 100) and (60 s, 50) with a 40 s round pay 50, and ×3 in round 3 gives 150.
			for (int i = 0; i < m_speedBonuses.Length; i++)
			{
				if (m_roundTime <= m_speedBonuses[i].MaxTime)
				{
					speedBonus += m_speedBonuses[i].ScoreBonus;
				}
			}

			speedBonus *= m_round;

			if (speedBonus > 0)
			{
				m_score += speedBonus;
				m_speedBonusText.Text = "+" + speedBonus.ToString();
				m_speedBonusToast.Show = true;

				yield return new WaitForSeconds(0.75f);

				// The bonus text flies to the total display over one second before the count
				// starts.
				Vector3 startPos = m_speedBonusText.transform.position;
				Vector3 endPos = GetComponent<ScoreDisplay>().totalDisplay.transform.position;
				endPos.z = startPos.z;

				for (float t = 0.0f; t < 1.0f; t += Time.deltaTime)
				{
					m_speedBonusText.transform.position = Vector3.Lerp(startPos, endPos, Mathfx.SmoothStep01(t));
					yield return 0;
				}
				GetComponent<ScoreDisplay>().StartMoneyCount(speedBonus);

				m_speedBonusToast.Show = false;
				yield return new WaitForSeconds(1.75f);
				m_speedBonusText.transform.position = startPos;
			}

			yield return StartCoroutine(TimeAddedEffect());
		}

		yield return m_trophyPresenter.PresentTrophies();

		yield return new WaitForSeconds(1.5f);

		if (m_score >= m_adversaryWakeScore && !m_aggroEnabled)
		{
			yield return m_adversaryWakeUp.StartActionQueue();
			m_aggroEnabled = true;
			m_aggroRampStart = m_round;
			m_aggroType = AggroType.Freeze;
			m_aggroCost = GetCostForAggroType(m_aggroType);
			// The first attack is a Freeze, and it starts half funded.
			m_aggro = m_aggroCost * 0.5f;
		}

		if (m_aggroEnabled)
		{
			// Example: ramp max 2 and 5 ramp rounds give a multiplier of 1.6 three rounds after
			// waking. The multiplier is clamped at 2 from then on.
			m_aggroMultiplier = Mathf.Lerp(1, m_aggroRampUpMax, (float)(m_round - m_aggroRampStart) / m_aggroRampUpRounds);
			Debug.Log("Aggro multiplier now " + m_aggroMultiplier);
		}

		// Each attack kind is deployed once, in the order freeze, ignite, bomb. Its tutorial queue
		// plays only while its seen-flag is false.
		if (!m_canFreeze && m_score >= m_canFreezeScore)
		{
			m_canFreeze = true;
			yield return m_freezeDeploy.StartActionQueue();
			if (!m_showedFreezeTutorialVar.Value)
			{
				yield return m_freezeTutorial.StartActionQueue();
			}
		}
		if (!m_canIgnite && m_score >= m_canIgniteScore)
		{
			m_canIgnite = true;
			yield return m_igniteDeploy.StartActionQueue();
			if (!m_showedIgniteTutorialVar.Value)
			{
				yield return m_igniteTutorial.StartActionQueue();
			}
		}
		if (!m_canBomb && m_score >= m_canBombScore)
		{
			m_canBomb = true;
			yield return m_bombDeploy.StartActionQueue();
			if (!m_showedBombTutorialVar.Value)
			{
				yield return m_bombTutorial.StartActionQueue();
			}
		}

		m_nonMojoRoundTime = 0;
		m_roundTime = 0;
		StartCoroutine(SetupBoard());
	}

	/// <summary>
	/// Saves the score, freezes play and stops the table, then plays the time-up effect and the
	/// trophies before loading m_exitNode.
	/// </summary>
	IEnumerator TimeExpired()
	{
		SaveScore();

		m_timerPaused = true;
		m_tableRotateSpeedTarget = 0;

		GameState = ValriliaGameState.NoClick;

		yield return StartCoroutine(SpecialFX.TimeLimitReachedEffect());

		yield return m_trophyPresenter.PresentTrophies();

		SceneLoader.LoadSceneThroughBlack(m_exitNode);
	}

	IEnumerator TimeAddedEffect()
	{
		AudioManager.PlaySFX(m_timeAddedSound);
		m_timeAddedToast.Show = true;
		yield return new WaitForSeconds(0.5f);

		Vector3 startPos = m_timeAddedText.transform.position;
		Vector3 endPos = m_timeDisplay.transform.position;
		endPos.z = startPos.z;
		for (float t = 0.0f; t < 1.0f; t += Time.deltaTime)
		{
			m_timeAddedText.transform.position = Vector3.Lerp(startPos, endPos, Mathfx.SmoothStep01(t));
			yield return 0;
		}

		m_timeAddedToast.Show = false;

		// The limit moves from old to new between 0.1 s after the start and 0.2 s before the end.
		// The display alternates between half and full white every 0.4 s.
		float startTime = Time.time;
		float endTime = startTime + 3f;

		float oldTimeLimit = m_timeLimit;
		float newTimeLimit = m_timeLimit + m_timeGainedPerLevel;

		while (Time.time < endTime)
		{
			m_timeLimit = Mathf.Lerp(oldTimeLimit, newTimeLimit, Mathf.InverseLerp(startTime + 0.1f, endTime - 0.2f, Time.time));
			if (Mathf.FloorToInt((Time.time - startTime) / 0.4f) % 2 != 0)
			{
				m_timeDisplay.tintColor = Color.white;
			}
			else
			{
				m_timeDisplay.tintColor = Color.white * 0.5f;
			}
			m_timeDisplay.UpdateColor();

			// Yielding any value other than a wait object resumes on the next frame, like yield
			// return 0.
			yield return 1;
		}

		m_timeLimit = newTimeLimit;
		m_timeDisplay.tintColor = Color.white * 0.5f;
		m_timeDisplay.UpdateColor();

		m_timeAddedText.transform.position = startPos;

		yield return new WaitForSeconds(0.25f);
	}

	public void SelectBucket(Bucket b)
	{
		if (GameState != ValriliaGameState.SelectBucket)
		{
			Debug.LogWarning("Bucket selected at a bad time");
			return;
		}

		// The central bucket is not clickable as a source. A bucket with one gem passes it to the
		// next bucket, and an empty bucket does nothing.
		if (b != m_centralBucket)
		{
			if (b.Gems.Count == 1)
			{
				b.MoveAllGems(b.nextBucket);
			}
			else if (b.Gems.Count > 1)
			{
				// Example: clicking bucket A with three gems sends them all to the centre and
				// targets B. SelectGem then places one gem in B, C and D in turn and returns to
				// SelectBucket once the centre is empty.
				b.MoveAllGems(m_centralBucket);

				GameState = ValriliaGameState.SelectGem;
				SetTargetBucket(b.nextBucket);
			}
		}
	}

	public void SelectGem(Gem g)
	{
		if (GameState != ValriliaGameState.SelectGem && GameState != ValriliaGameState.MojoMode)
		{
			Debug.LogWarning("Gem selected at a bad time");
			return;
		}

		if (GameState == ValriliaGameState.SelectGem)
		{
			if (!m_centralBucket.Gems.Contains(g)) return;

			PlayRandomGemMoveSound();
			m_centralBucket.MoveGem(g, m_targetBucket);

			if (m_centralBucket.Gems.Count > 0)
			{
				SetTargetBucket(m_targetBucket.nextBucket);
			}
			else
			{
				SetTargetBucket(null);
				GameState = ValriliaGameState.SelectBucket;
			}
		}
		else if (GameState == ValriliaGameState.MojoMode)
		{
			if (!g.Matchable) return;

			// Picking a gem of a different type drops the earlier picks and starts over with this
			// gem. Clicking the same gem again is ignored.
			if (m_mojoSelections.Count > 0 && m_mojoSelections[0].type != g.type)
			{
				m_mojoSelections.Clear();
				foreach (GameObject o in m_mojoSelectors)
				{
					Destroy(o);
				}
				m_mojoSelectors.Clear();
			}

			if (!m_mojoSelections.Contains(g))
			{
				// Indexed by the number of picks already made, 0 to 2.
				AudioManager.PlaySFX(m_mojoSelectionSfx[m_mojoSelections.Count]);

				GameObject selector = Instantiate(m_mojoSelectorPrefab, g.transform.position, Quaternion.identity) as GameObject;
				selector.transform.parent = g.transform;

				m_mojoSelections.Add(g);
				m_mojoSelectors.Add(selector);
			}

			if (m_mojoSelections.Count >= 3)
			{
				// Copied because the selection list is cleared right after. A null bucket marks a
				// mojo match.
				Match(null, new List<Gem>(m_mojoSelections), true);
				m_mojoSelections.Clear();
				foreach (GameObject o in m_mojoSelectors)
				{
					Destroy(o);
				}
				m_mojoSelectors.Clear();
			}
		}
	}

	public void SetTargetBucket(Bucket b)
	{
		m_targetBucket = b;
		m_indicator.CurrentBucket = m_targetBucket;
	}

	public Coroutine Match(Bucket bucket, List<Gem> gems, bool isPureMatch)
	{
		// Returns the Coroutine, so callers can yield until the match has finished.
		return StartCoroutine(_Match(bucket, gems, isPureMatch));
	}

	private IEnumerator _Match(Bucket bucket, List<Gem> gems, bool isPureMatch)
	{
		// The prize spawns at the last gem, shifted 60 units along -z.
		Vector3 prizeSpawnPosition = gems[gems.Count - 1].transform.position - (Vector3.forward * 60);

		// The super prefab is shown when the first gem is a super gem. Otherwise the pure prefab
		// is shown only for pure matches.
		if (gems[0].type == Gem.superType)
		{
			GameObject o = Instantiate(m_superMatchPrefab, prizeSpawnPosition, Quaternion.Euler(0, 0, UnityEngine.Random.value * 360)) as GameObject;
			o.renderer.material.mainTexture = m_superMatchTexture;
		}
		else if (isPureMatch)
		{
			GameObject o = Instantiate(m_pureMatchPrefab, prizeSpawnPosition, Quaternion.Euler(0, 0, UnityEngine.Random.value * 360)) as GameObject;
			o.renderer.material.mainTexture = m_pureMatchTexture;
		}

		// Gems leave their bucket lists before scoring, but g.bucket is still read afterwards.
		foreach (Gem g in gems)
		{
			g.bucket.Gems.Remove(g);
		}

		int scoreGained = GetScoreForMatch(gems, isPureMatch);

		bool superGemCreated = false;
		// At most one super gem is made per match, in the bucket of the first non-super gem. A
		// match made only of super gems produces none.
		for (int i = 0; i < gems.Count; i++)
		{
			if (gems[i].type != Gem.superType && !superGemCreated)
			{
				Gem g = Instantiate(m_gemPrefabs[Gem.superType], gems[i].bucket.GetPositionForGem(gems[i].bucket.Gems.Count, gems[i].bucket.Gems.Count + 1), Quaternion.identity) as Gem;
				gems[i].bucket.AddGem(g);
				superGemCreated = true;
			}
		}

		// Mojo is gained only outside mojo mode, and burnt gems add none. Buckets are juggled one
		// second after the finales start.
		if (GameState != ValriliaGameState.MojoMode)
		{
			foreach (Gem g in gems)
			{
				if (g.Burnt)
				{
				}
				else if (g.type == Gem.superType)
				{
					if (isPureMatch)
					{
						m_mojo += m_superMojoBonus * m_pureMojoMultiplier;
						m_mojoMeter.EmitSuperPure();
					}
					else
					{
						m_mojo += m_superMojoBonus;
						m_mojoMeter.EmitSuper();
					}
				}
				else
				{
					if (isPureMatch)
					{
						m_mojo += m_normalMojoBonus * m_pureMojoMultiplier;
						m_mojoMeter.EmitPure();
					}
					else
					{
						m_mojo += m_normalMojoBonus;
						m_mojoMeter.EmitNormal();
					}
				}
			}

			HashSet<Bucket> juggleBuckets = new HashSet<Bucket>();
			foreach (Gem g in gems)
			{
				if (g.bucket != null)
				{
					juggleBuckets.Add(g.bucket);
				}
				g.Finale(gems);
			}

			yield return new WaitForSeconds(1.0f);

			foreach (Bucket b in juggleBuckets)
			{
				b.JuggleGems();
			}
		}
		else
		{
			foreach (Gem g in gems)
			{
				g.Finale(gems);
			}
		}

		if (m_aggroEnabled)
		{
			m_aggro += m_aggroPerMatch * gems.Count * m_aggroMultiplier;
		}

		// The score is added last, so outside mojo mode it arrives after the one-second delay.
		m_score += scoreGained;
		GetComponent<ScoreDisplay>().DisplayPrize(scoreGained, prizeSpawnPosition);
	}

	public void DestroyGem(Gem g)
	{
		g.bucket.Gems.Remove(g);
		Destroy(g.gameObject);
	}

	public void DestroyBucketGems(Bucket b)
	{
		// Copied because DestroyGem removes each gem from b.Gems during the loop.
		List<Gem> gems = new List<Gem>(b.Gems);
		foreach (Gem g in gems)
		{
			DestroyGem(g);
		}
	}

	void PlayRandomGemMoveSound()
	{
		AudioManager.PlaySFX(m_moveSounds);
	}

	public IEnumerator ActivateMojoMode()
	{
		if (m_mojoModeActive)
		{
			Debug.LogWarning("Tried to enter mojo mode while already in mojo mode");
			yield break;
		}

		// Only the two claws are stopped here, because CanAggro still lets a bomb run during mojo
		// mode.
		m_flamer.Stop();
		m_freezer.Stop();
		HealAllBuckets();

		m_mojoModeActive = true;
		m_preMojoTargetBucket = m_targetBucket;

		SetTargetBucket(null);

		m_oldGameState = GameState;
		GameState = ValriliaGameState.NoClick;
		m_timerPaused = true;

		// The effect and the first-time tutorial play while clicks are blocked and the timer is
		// paused.
		yield return m_mojoModeEffect.Play();

		if (!m_showedMojoTutorialVar.Value)
		{
			yield return m_mojoTutorial.Play();
		}

		m_mojoAudioSource = AudioManager.PlaySFX(m_sfxMojoBackground);
		// The request is kept so it can be cancelled when mojo mode ends.
		m_noBGMReq = AudioManager.PlayBGM(null, 10);

		GameState = ValriliaGameState.MojoMode;
		m_timerPaused = false;
	}

	public void DeactivateMojoMode()
	{
		MojoGraphics.UseAltGraphics = false;

		// Restores the pre-mojo state. If that was SelectGem, the target is restored, or the game
		// returns to SelectBucket when the centre has emptied meanwhile.
		GameState = m_oldGameState;
		m_mojoModeActive = false;
		m_mojoSelections.Clear();
		foreach (GameObject o in m_mojoSelectors)
		{
			Destroy(o);
		}
		m_mojoSelectors.Clear();

		if (m_mojoAudioSource != null)
		{
			m_mojoAudioSource.Stop();
		}

		if (m_noBGMReq != null)
		{
			AudioManager.CancelBGM(m_noBGMReq);
			m_noBGMReq = null;
		}

		// NextLevel sets the target to 0 before calling this, so the start sound is not played at
		// round end.
		if (m_tableRotateSpeedTarget != 0)
		{
			AudioManager.PlaySFX(m_sfxTableStart);
		}

		if (GameState == ValriliaGameState.SelectGem)
		{
			if (m_centralBucket.Gems.Count == 0)
			{
				SetTargetBucket(null);
				GameState = ValriliaGameState.SelectBucket;
			}
			else
			{
				SetTargetBucket(m_preMojoTargetBucket);
			}
		}

		foreach (Bucket b in m_buckets)
		{
			b.JuggleGems();
		}
		m_centralBucket.JuggleGems();
	}

	public void SpawnGem(int type, bool doNotCreateMatch = false, bool preservePure = true)
	{
		Bucket b = GetSpawnBucket(type, doNotCreateMatch, preservePure);

		// Nothing is spawned when GetSpawnBucket returns null.
		if (b != null)
		{
			Gem g = Instantiate(m_gemPrefabs[type], b.GetPositionForGem(b.Gems.Count, b.Gems.Count + 1), Quaternion.identity) as Gem;
			b.AddGem(g);
		}
	}

	public void SpawnGemAt(int type, Vector3 position, bool doNotCreateMatch = false, bool preservePure = true)
	{
		Bucket b = GetSpawnBucket(type, doNotCreateMatch, preservePure);

		if (b != null)
		{
			Gem g = Instantiate(m_gemPrefabs[type], position, Quaternion.identity) as Gem;
			b.AddGem(g);
		}
	}

	/// <summary>
	/// Tries, in order: an empty bucket, then one with fewer than two gems of this type, then the
	/// same but ignoring preservePure, then, unless doNotCreateMatch is set, any bucket. Only the
	/// last tier may return the current target bucket.
	/// </summary>
	public Bucket GetSpawnBucket(int type, bool doNotCreateMatch = false, bool preservePure = true)
	{
		// Look for an empty cup
		Bucket[] empty = Array.FindAll(m_buckets, x => (x.Gems.Count == 0) && (x != m_targetBucket));
		if (empty.Length > 0)
		{
			return Randomx.Element(empty);
		}
		else
		{
			// Look for a cup with room
			Bucket[] room = Array.FindAll(m_buckets, x => (x.GemsOfType(type).Count < 2) && (!preservePure || (x.Gems.Count != 2 || x.Gems[0].type != x.Gems[1].type)) && (x != m_targetBucket));
			if (room.Length > 0)
			{
				return Randomx.Element(room);
			}
			else
			{
				// Look for a cup with room
				Bucket[] anyroom = Array.FindAll(m_buckets, x => (x.GemsOfType(type).Count < 2) && (x != m_targetBucket));
				if (anyroom.Length > 0)
				{
					return Randomx.Element(anyroom);
				}
				else
				{
					if (doNotCreateMatch)
					{
						return null;
					}
					else
					{
						return Randomx.Element(m_buckets);
					}
				}
			}
		}
	}

	/// <summary>
	/// Example: three flaming normal gems at 10 points, flaming ×1.5 and pure ×2 in round 2 give 3
	/// × 30 = 90, and 90 × 2 = 180. Burnt gems count 0 whatever the multipliers.
	/// </summary>
	private int GetScoreForMatch(List<Gem> gems, bool isPureMatch)
	{
		float sum = 0;

		foreach (Gem g in gems)
		{
			float gemScore;

			if (g.Burnt)
			{
				gemScore = 0;
			}
			else if (g.type == Gem.superType)
			{
				gemScore = m_pointsPerSuperGem;
			}
			else
			{
				gemScore = m_pointsPerGem;
			}

			if (g.Flaming)
			{
				gemScore *= m_flamingScoreMultiplier;
			}

			if (isPureMatch)
			{
				gemScore *= m_pureScoreMultiplier;
			}

			sum += gemScore;
		}

		return Mathf.RoundToInt(sum * m_round);
	}

	/// <summary>
	/// Every unlocked kind gets three entries. Ignite's third entry is either Ignite or
	/// DoubleIgnite, so with all three unlocked a bomb has a 3 in 9 chance.
	/// </summary>
	AggroType GetRandomAggroType()
	{
		var types = new List<AggroType>();

		if (m_canFreeze)
		{
			types.Add(AggroType.Freeze);
			types.Add(AggroType.DoubleFreeze);
			types.Add(AggroType.TripleFreeze);
		}
		if (m_canIgnite)
		{
			types.Add(AggroType.Ignite);
			types.Add(AggroType.DoubleIgnite);
			if (UnityEngine.Random.value > 0.5f)
			{
				types.Add(AggroType.Ignite);
			}
			else
			{
				types.Add(AggroType.DoubleIgnite);
			}
		}
		if (m_canBomb)
		{
			types.Add(AggroType.Bomb);
			types.Add(AggroType.Bomb);
			types.Add(AggroType.Bomb);
		}

		if (types.Count == 0)
		{
			Debug.LogError("No aggro types available!");
			return AggroType.Freeze;
		}

		return Randomx.Element(types);
	}

	/// <summary>
	/// Double and triple attacks cost two and three times the single price. An unknown kind costs
	/// 0.
	/// </summary>
	float GetCostForAggroType(AggroType t)
	{
		if (t == AggroType.Freeze)
		{
			return m_aggroFreezeCost;
		}
		else if (t == AggroType.DoubleFreeze)
		{
			return m_aggroFreezeCost * 2;
		}
		else if (t == AggroType.TripleFreeze)
		{
			return m_aggroFreezeCost * 3;
		}
		else if (t == AggroType.Ignite)
		{
			return m_aggroIgniteCost;
		}
		else if (t == AggroType.DoubleIgnite)
		{
			return m_aggroIgniteCost * 2;
		}
		else if (t == AggroType.Bomb)
		{
			return m_aggroBombCost;
		}
		return 0;
	}

	public int RandomNormalGemType()
	{
		// The picked prefab's type is returned, among prefabs flagged NormalSpawn.
		return Randomx.Element(Array.FindAll(m_gemPrefabs, x => x.NormalSpawn)).type;
	}

	public void HealAllBuckets()
	{
		m_centralBucket.Heal();
		foreach (Bucket b in m_buckets)
			b.Heal();
	}

	public static string FormatTime(float seconds)
	{
		// Rounds up to whole seconds: 61.2 gives 62, shown as 1:02. A value of 0 shows 0:00.
		int iseconds = Mathf.CeilToInt(seconds);
		int minutes = iseconds / 60;
		iseconds = iseconds % 60;
		return string.Format("{0:0}:{1:00}", minutes, iseconds);
	}

	bool CanAggro
	{
		get
		{
			// Freeze and ignite attacks wait while mojo mode runs. A bomb does not.
			return (m_aggro >= m_aggroCost && // we can afford it
						 (m_lastAggroTime + m_aggroInterval < Time.time) && // time enough passed
						 (m_aggroType == AggroType.Bomb || !m_mojoModeActive)); // not during Mojo
		}
	}

	private void OnDestroy()
	{
		// Destroys the textures loaded in Start, cancels any mojo music request and unhooks
		// SaveScore.
		if (m_pureMatchTexture)
		{
			Destroy(m_pureMatchTexture);
		}
		if (m_superMatchTexture)
		{
			Destroy(m_superMatchTexture);
		}
		if (m_noBGMReq != null)
		{
			AudioManager.CancelBGM(m_noBGMReq);
		}
		SystemGUI.OnExitToTitleCleanup -= SaveScore;
		MojoGraphics.UseAltGraphics = false;
	}

	private void SaveScore()
	{
		// Unhooks itself first, so the exit-to-title cleanup calls it at most once. Each call adds
		// m_score to the high-score list.
		SystemGUI.OnExitToTitleCleanup -= SaveScore;
		FinalScore = m_score;
		ValriliaHighScoreDisplay.AddScore(m_score);
	}
}
