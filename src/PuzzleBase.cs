using UnityEngine;
using System.Collections;

/// <summary>
/// The base of every puzzle: at most one puzzle is active (it gets the hint and help buttons); the hint
/// button fills while the active puzzle is played and skips it once m_skipTime has passed.
/// </summary>
[AddComponentMenu("")]
public abstract class PuzzleBase : MonoBehaviour, IHintUser
{
	protected static PuzzleBase m_activePuzzle;

	/// <summary>
	/// Seconds of play before the hint button can skip the puzzle (scaled by HintStatus.SkipTimeMultiplier).
	/// </summary>
	public float m_skipTime = 120.0f;
	public ActionQueue m_actionQueueOnCompleted;

	protected float m_timePassed;
	protected bool m_completed;

	public static PuzzleBase ActivePuzzle
	{
		get { return m_activePuzzle; }
	}

	public abstract bool Active { get; set; }
	public abstract bool HelpAvailable { get; }
	public abstract void OnHelpRequest();

	/// <summary>
	/// How far the skip timer has run, 0 to 1; setting it moves the timer.
	/// </summary>
	public float HintFillFactor
	{
		get { return m_skipTime > 0.0f ? Mathf.Clamp01(m_timePassed / m_skipTime) : 1.0f; }
		set { m_timePassed = Mathf.Clamp01(value) * m_skipTime; }
	}

	public virtual bool CanBeActive
	{
		get { return !m_completed && Layer.IsActiveLayer(gameObject); }
	}

	public virtual void Skip()
	{
		StartCoroutine(OnCompleted());
	}

	public virtual HintMode GetHintMode()
	{
		return m_timePassed >= m_skipTime ? HintMode.SKIP : HintMode.CANTSKIP;
	}

	public virtual HintUsageMode OnHintRequest()
	{
		if (m_timePassed < m_skipTime)
			return HintUsageMode.FREE;
		Skip();
		return HintUsageMode.CONSUME;
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
		if (Active)
			m_timePassed += Time.deltaTime / HintStatus.SkipTimeMultiplier;
	}

	/// <summary>
	/// After the puzzle's own Update (which may act on becoming active first, as TriangleSpinPuzzle does).
	/// </summary>
	protected virtual void LateUpdate()
	{
		Active = CanBeActive;
	}

	protected virtual IEnumerator OnCompleted()
	{
		if (m_completed)
			yield break;
		m_completed = true;
		Active = false;
		if (m_actionQueueOnCompleted)
			m_actionQueueOnCompleted.StartActionQueue();
	}
}
