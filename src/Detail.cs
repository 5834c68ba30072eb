using UnityEngine;
using System.Collections;

/// <summary>
/// A detail of a DetailPlacementScene. It waits in a DetailTray until the player clicks the scene at its goal
/// point or drops it there (its Draggable), then flies there and locks into place.
/// </summary>
[AddComponentMenu("Activity/Detail Placement Scene/Detail")]
public class Detail : MonoBehaviour
{
	/// <summary>
	/// Where the detail belongs, in the world of the scene's camera.
	/// </summary>
	public Vector2 m_goalPoint;
	/// <summary>
	/// How near its goal a dropped detail must be.
	/// </summary>
	public float m_dropFudge = 24.0f;
	public float m_flyTime = 0.5f;

	protected bool m_locked;
	protected bool m_flying;
	protected Transform m_home;
	protected float m_homeZ;

	/// <summary>
	/// Where it waits in the tray; a dropped detail that missed its goal flies back there.
	/// </summary>
	public Vector3 RestPosition { get; set; }

	/// <summary>
	/// It can be placed: shown and not flying.
	/// </summary>
	public bool Active
	{
		get { return gameObject.activeInHierarchy && !m_flying; }
	}

	/// <summary>
	/// Placed. Setting it puts the detail at its goal point, out of reach of input.
	/// </summary>
	public bool Locked
	{
		get { return m_locked; }
		set
		{
			m_locked = value;
			if (value)
			{
				transform.position = new Vector3(m_goalPoint.x, m_goalPoint.y, transform.position.z);
				Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
			}
		}
	}

	public void SetAsPlaced()
	{
		GoHome();
		DetailPlacementScene.CheckCompleted();
	}

	/// <summary>
	/// From the tray back under its parent in the scene, locked at its goal.
	/// </summary>
	protected void GoHome()
	{
		transform.parent = m_home;
		transform.position = new Vector3(transform.position.x, transform.position.y, m_homeZ);
		Locked = true;
	}

	/// <summary>
	/// Places the detail if position (a click in the scene's world, or where it was dropped in the tray's) is within fudge of its goal.
	/// Locked is set at once; the flight follows.
	/// </summary>
	public IEnumerator CheckProximity(Vector3 position, float fudge, bool dropped)
	{
		Vector3 trayGoal = DetailPlacementScene.AdjustForZoom(m_goalPoint);
		Vector2 goal = dropped ? (Vector2)trayGoal : m_goalPoint;
		if (((Vector2)position - goal).magnitude > fudge)
		{
			if (dropped)
				yield return StartCoroutine(Fly(RestPosition));
			yield break;
		}
		m_locked = true;
		DetailPlacementScene.PlayPlacementSound();
		yield return StartCoroutine(Fly(new Vector3(trayGoal.x, trayGoal.y, transform.position.z)));
		GoHome();
		DetailPlacementScene.CheckCompleted();
	}

	protected IEnumerator Fly(Vector3 to)
	{
		m_flying = true;
		Vector3 from = transform.position;
		for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / m_flyTime)
		{
			transform.position = Vector3.Lerp(from, to, t);
			yield return null;
		}
		transform.position = to;
		m_flying = false;
	}

	protected void OnDragEnded()
	{
		if (!m_locked && !m_flying)
			StartCoroutine(CheckProximity(transform.position, m_dropFudge, true));
	}

	protected void Awake()
	{
		m_home = transform.parent;
		m_homeZ = transform.position.z;
	}
}
