using UnityEngine;
using System.Collections;

/// <summary>
/// This activity takes the world map out of its lock box scale and begins
/// the selection of the singular piece to explore.  It has a few 
/// "fan fare" moments built in just for fun.
/// </summary>
[AddComponentMenu("Activity/Detail Placement Scene/DPS")]
public class DetailPlacementScene : MetaStateActivated, IHintUser 
{
	/// <summary>
	/// _instance
	/// </summary>
	protected static DetailPlacementScene m_instance = null;

	/// <summary>
	/// InDetailPlacementScene
	/// </summary>
	public static bool InDetailPlacementScene
	{
		get
		{
			return m_instance != null;
		}
	}

	/// <summary>
	/// Chosen state var
	/// </summary>
	public StateBool m_stateVar = null;
    
	/// <summary>
	/// node to return to when completed
	/// </summary>
	public string m_ejectionNode;
	
    /// <summary>
	/// Action sequence to play when picked
	/// </summary>
	public ActionQueue m_fanfareActionQueue;

    /// <summary>
    /// Action sequence to play after the fanfare as completion (optional)
    /// </summary>
    public ActionQueue m_completionActionQueue;
    
	/// <summary>
	/// list of details to put in drop zones
	/// </summary>
	public Detail[] m_details;
    
	/// <summary>
	/// placement SFX
	/// </summary>
	public AudioClip[] m_placementSFX;

	/// <summary>
	/// hint effect
	/// </summary>
	public GameObject m_hintEffect = null;

    /// <summary>
	/// _clickFudge
	/// </summary>
	public float m_clickFudge = 8.0f;

	/// <summary>
	/// _currentSFX
	/// </summary>
	protected int m_currentSFX = 0;

	/// <summary>
	/// _clickBlocker
	/// </summary>
	public HiddenObjectClickAbsorber m_clickBlocker = null;

	/// <summary>
	/// StateBool used to store the "pieces placed" progress.
	/// </summary>
	public StateBoolArray m_detailsPlacedVar = null;

	/// <summary>
	/// The detail tray for large screens.
	/// </summary>
	public DetailTray m_largeScreenTray = null;

	/// <summary>
	/// The detail tray for small screens.
	/// </summary>
	public DetailTray m_smallScreenTray = null;

	/// <summary>
	/// Extend detail tap hit area on large screen.
	/// </summary>
	public float m_largeScreenTapFudge = 12.0f;

	/// <summary>
	/// Extend detail tap hit area on small screen.
	/// </summary>
	public float m_smallScreenTapFudge = 16.0f;

	/// <summary>
	/// The current tray.
	/// </summary>
	protected DetailTray m_currentTray = null;

	/// <summary>
	/// Pinch Zoom component for our camera.
	/// </summary>
	public PinchZoom m_pinchZoom = null;

	/// <summary>
	/// ZoomScale.
	/// Used by the Detail component to scale its movement accordingly.
	/// </summary>
	public static float ZoomScale
	{
		get
		{
			return m_instance ? m_instance.m_pinchZoom.GetTargetCameraZoom() : 1.0f;
		}
	}
	
	/// <summary>
	/// cheat to finish it off
	/// </summary>
	public static void PlaceAllDetails()
	{
		if (m_instance) m_instance._PlaceAllDetails();
	}

	/// <summary>
	/// Plays a placement sound
	/// </summary>
	public static void PlayPlacementSound()
	{
		if (m_instance) AudioManager.PlaySFX(m_instance.m_placementSFX[(m_instance.m_currentSFX++) % m_instance.m_placementSFX.Length]);
	}

	/// <summary>
	/// completion check
	/// </summary>
	public static void CheckCompleted()
	{
		if (m_instance)
		{
			// Update the state var to store the correct values in it.
			if (m_instance.m_detailsPlacedVar != null)
			{
				for (int index = 0; index < m_instance.m_details.Length; index++)
				{
					m_instance.m_detailsPlacedVar.Value[index] = m_instance.m_details[index].Locked;
				}

				// Save the profile after updating the variable.
				ProfileManager.CurrentProfile.Save();
			}

			// Now check for puzzle completion.
			if (System.Array.TrueForAll(m_instance.m_details, d => d.Locked))
			{
				m_instance.StartCoroutine(m_instance.OnCompleted());
			}
			else
			{
				m_instance.m_currentTray.RefreshPool();
			}
		}
	}

	/// <summary>
	/// Transforms a 2d point in a unit square anchored at the center
	/// of the screen to one anchored at the upperleft of the camera's fov.
	/// </summary>
	/// <param name="original"></param> Original point in [-.5, .5] anchored at the center of the screen
	/// <returns></returns> Adjusted point in [0.0f, 1.0f] anchored at upperleft of camera
	public static Vector2 AdjustForZoom(Vector2 original)
	{
		if (m_instance) return (Vector2)HybridInput.TransformWorldPoint(original, m_instance.m_pinchZoom.m_targetCamera, m_instance.m_currentTray.InCamera);
		else return original;
	}

	/// <summary>
	/// cheat to finish current activity
	/// </summary>
	public void _PlaceAllDetails()
	{
		for (int i = 0; i < m_details.Length; ++i)
		{
			if (!m_details[i].Locked)
			{
				m_details[i].gameObject.SetActive(true);
				m_details[i].SetAsPlaced();
			}
		}
	}
	
	/// <summary>
	/// Implementing IHintUser interface.
	/// </summary>
	/// <returns></returns>
	public HintMode GetHintMode()
	{
		return HintMode.HINT;
	}

	/// <summary>
	/// Implementing IHintUser interface.
	/// Called when the hint button is pressed.
	/// </summary>
	public HintUsageMode OnHintRequest()
	{
		Detail firstLocked = System.Array.Find(m_currentTray.ActiveDetails, d => !d.Locked);

		if (firstLocked != null)
		{
			m_pinchZoom.ZoomOut();

			var newObj = Instantiate(m_hintEffect, Vector3.zero, Quaternion.identity) as GameObject;
			newObj.transform.localPosition = new Vector3(firstLocked.m_goalPoint.x,
														 firstLocked.m_goalPoint.y, -900);

			return HintUsageMode.CONSUME;
		}
		else return HintUsageMode.FREE;
	}

	/// <summary>
	/// Awake; register this instance.
	/// </summary>
	protected void Awake()
	{
		m_instance = this;
	}

	/// <summary>
	/// Activate detail placement scene
	/// </summary>
	protected override void Activate()
	{
		HintStatus.RegisteredHintUser = this;
		InventoryDisplay.TurnOff();
		
		// Make sure the state variable is available.
		if (m_detailsPlacedVar == null)
		{
			Debug.LogError("Cannot load/save DPS progress in " + Node.CurrentNode.NodeName + ": Missing details-placed state variable");
		}
		else
		{
			// Initialize the state variable if needed.
			if (m_detailsPlacedVar.Value.Length == 0)
			{
				m_detailsPlacedVar.Value = new bool[m_details.Length];
			}
			else
			{
				// Check what details were placed previously and restore their state.
				for (int index = 0; index < m_details.Length; index++)
				{
					if (m_detailsPlacedVar.Value[index])
					{
						m_details[index].Locked = true;
					}
				}
			}
		}

		// Default to the large screen tray.
		m_largeScreenTray.Show(m_details);
		m_smallScreenTray.Hide();
		m_currentTray = m_largeScreenTray;

		// Enable the inputs on this guy.
		foreach (var detail in m_details)
		{
			detail.GetComponent<Collider>().enabled = true;
		}
	}

	/// <summary>
	/// Deactivate detail placement scene
	/// </summary>
	protected override void Deactivate()
	{
		HintStatus.RegisteredHintUser = null;
		InventoryDisplay.TurnOn();
		
		m_largeScreenTray.Hide();
		m_smallScreenTray.Hide();

		// Disable the inputs on this guy.
		foreach (var detail in m_details)
		{
			detail.GetComponent<Collider>().enabled = false;
		}
	}

	/// <summary>
	/// On completing the scene, run a bevy of actions to give a visual reward
	/// (the "Fanfare") and load an EJECT scene
	/// </summary>
	protected IEnumerator OnCompleted()
	{
		m_pinchZoom.ZoomOut();

		// Make sure we do not allow skipping the unlock animation (that will
		// be taking place in the underlying picture activity) while the fanfare plays.
		SkippableLockout.Add();

		if (Controller == null)
		{
			Deactivate();
		}

		yield return m_fanfareActionQueue.StartActionQueue();

		// Fanfare is over; re-enable skipping.
		SkippableLockout.Subtract();
		
		// save the selection to profile as a "completion", will also save the pieces we've placed...
		if (m_stateVar != null) m_stateVar.Value = true;

		// Now do whatever it is to return to the real scene.
		if (m_completionActionQueue != null)
			m_completionActionQueue.StartActionQueue(); // Custom fanfare and then finish.
		else if (m_ejectionNode != string.Empty)
			SceneLoader.LoadSceneThroughBlack(m_ejectionNode);
	}

	/// <summary>
	/// onInputDown callback
	/// </summary>
	/// <param name="position">position.</param>
	protected void OnInputDown(Vector3 position)
	{
		if (!Active) return;

		// Try to pick up a piece of the puzzle
		bool foundDetail = false;
		foreach (Detail detail in m_currentTray.ActiveDetails)
		{
			if (!detail.Locked && detail.Active)
			{
				StartCoroutine(detail.CheckProximity(position, m_clickFudge, false));
				if (detail.Locked)
				{
					foundDetail = true;
				}
			}
		}

		if (!foundDetail)
		{	// not moving the piece let the blocker check for door bunny
			m_clickBlocker.OnInputDown(position);
		}
	}
}
