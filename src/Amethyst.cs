/*
 * Shows a fill meter that rises with the number of true booleans linked to the current meta-state,
 * and plays an open and close animation around each level change. OnMetaStateChange picks the
 * variable list for the controller's state, subscribes to those variables and counts the maximum
 * level. OnStateChange and UpdateLevel count the true values into a target level. Update then
 * plays the opening, eases the fill from the shown level to the target and closes after CheckTime
 * with no change. A static instance lets AmethystUser register itself, and UserActiveChanged shows
 * or hides user objects from that user's flags and whether the meter is full.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Amethyst.  Fills up as its linked state variables become true, and shows
/// special objects when full.
/// </summary>
public class Amethyst : MonoBehaviour, IMetaStateControlled, IStateListener
{
	protected MetaState m_CController;
	
	public StateBool ExistanceBool;

	public Transform LevelObject;
	public float LevelTransitionTime;
	public AudioClip LevelTransitionSound;
	
	public Animation AnimObject;
	public AnimationClip OpenAnim;
	public AudioClip OpenSound;
	public AudioClip CloseSound;
	
	public float CheckTime;
	public float ChangeTime;
	
	public GameObject[] UserPendingActiveObjects;
	public GameObject[] UserActiveObjects;
	public GameObject[] AmethystFullObjects;
	
	public Transform TopOfFill;

	[SerializeField]
	protected Camera m_inCamera;

	/// <summary>
	/// The level currently shown, the target level counted by UpdateLevel, and the total number of
	/// booleans; Update moves the first toward the second while open.
	/// </summary>
	private int m_nCurrentLevel;
	private int m_nNextLevel;
	private int m_nMaxLevel;
	
	enum AmethystState
	{
		Closed,
		Opening,
		Open,
		Closing,
	}
	
	private AmethystUser m_CCurrentUser;
	
	private List<StateVariable> m_CCurrentVars;
	
	private AmethystState m_eCurrentState;
	/// <summary>
	/// Seconds left before closing, time into OpenAnim (kept between 0 and its length), and seconds
	/// into the level easing (up to ChangeTime).
	/// </summary>
	private float m_fCloseTimer;
	private float m_fAnimationParameter;
	private float m_fChangeParameter;
	
	private Vector3 m_startingPosition;

	/// <summary>
	/// Set in Awake; every static member reads this one instance.
	/// </summary>
	protected static Amethyst m_CInstance;

	public static Camera InCamera
	{
		get
		{
			if (m_CInstance != null)
			{
				return m_CInstance.m_inCamera;
			}
		else
		{
			Debug.LogError("No instance of Amethyst");
			return null;
		}
		}
	}

	void Awake()
	{
		m_CInstance = this;
		m_eCurrentState = AmethystState.Closed;
		// The instance was set just above and no user can have registered yet, so this hides every
		// user object.
		UserActiveChanged();
		m_startingPosition = transform.position;

		// InCamera reads the instance assigned above, so this passes this object's own camera.
		MorphingObjectScene.CollectionEffectCamera = InCamera;
	}

	void Start()
	{
		UpdateExistence();
		// m_CCurrentVars starts null, so the first call always subscribes; the state is still
		// Closed, so the level snaps without animation.
		OnMetaStateChange();
	}

	public static Vector3 Position
	{
		get { return m_CInstance.TopOfFill.position; }
	}

	public static void RegisterUser(AmethystUser a_CUser)
	{
		if (m_CInstance != null)
		{
			m_CInstance.m_CCurrentUser = a_CUser;
			UserActiveChanged();
		}
	}
	public static void UnregisterUser(AmethystUser a_CUser)
	{
		// Only the registered user can clear itself; unregistering any other user leaves the
		// current one in place.
		if (m_CInstance != null && m_CInstance.m_CCurrentUser == a_CUser)
		{
			m_CInstance.m_CCurrentUser = null;
			UserActiveChanged();
		}
	}

	public static void UserActiveChanged()
	{
		if (m_CInstance != null)
		{
			foreach (GameObject o in m_CInstance.UserActiveObjects)
			{
				// For example, an Active user with the meter at 3 of 3 shows these objects; at 2
				// of 3, or with no user, they are hidden.
				o.SetActive(m_CInstance.m_CCurrentUser == null ? false : m_CInstance.m_CCurrentUser.Active && m_CInstance.IsFull);
			}
			foreach (GameObject o in m_CInstance.UserPendingActiveObjects)
			{
				o.SetActive(m_CInstance.m_CCurrentUser == null ? false : m_CInstance.m_CCurrentUser.PendingActive && m_CInstance.IsFull);
			}
		}
	}
	
	//Interface member variables
	[HideInInspector]
	public LinkedStateVarList[] m_CInfo = new LinkedStateVarList[0];
	public MetaState Controller
	{
		get
		{
		// In the editor outside play mode the controller is looked up on every call, so it follows
		// hierarchy edits; at runtime it is cached once found.
		if(
			(UnityEngine.Application.isEditor && !UnityEngine.Application.isPlaying)
			||
			!m_CController
			)
		{
					m_CController = MetaState.FindController(transform);
	    	}
	
	    		return m_CController;
		}
		set
		{
		m_CController = value;
		}
	}

	public bool IsFull
	{
		// With no linked booleans both values are 0, so the meter counts as full.
		get { return m_nCurrentLevel == m_nMaxLevel; }
	}


	//IMetaStateControlled interface
	public void SyncToMetaState()
	{
		if (Controller != null)
		{
		Controller.StandardSync<LinkedStateVarList>(
			this,
			ref m_CInfo
			);
	}
	}

	//IMetaStateControlled interface
	public void OnMetaStateChange()
	{
		// This is a reference comparison, so subscriptions change only when the new state uses a
		// different list object.
		if (m_CInfo[Controller.State].m_CValue != m_CCurrentVars)
		{
			if (m_CCurrentVars != null)
			{
				foreach (var l in m_CCurrentVars)
				{
					StateManager.Unsubscribe(l, this);
				}
			}
			m_CCurrentVars = m_CInfo[Controller.State].m_CValue;
			foreach (var l in m_CCurrentVars)
			{
				StateManager.Subscribe(l, this);
			}

			// Each StateBool adds 1 and each StateBoolArrayFixed adds its length, so two bools and
			// an array of 3 give 5; other variable types add nothing.
			m_nMaxLevel = 0;
			foreach (var l in m_CCurrentVars)
		{
				if (l is StateBool)
				{
					m_nMaxLevel += 1;
				}
				else if (l is StateBoolArrayFixed)
				{
					m_nMaxLevel += (l as StateBoolArrayFixed).m_length;
				}
			}

			// The change animates only if the meter is already open; otherwise the level snaps.
			UpdateLevel(m_eCurrentState == AmethystState.Open);

		}
	}
	
	protected void Reset()
	{
		m_CInfo = new LinkedStateVarList[0];
		SyncToMetaState();
	}

	public void OnStateChange()
	{
		// Any change to a subscribed variable opens the meter and eases the fill to the new level.
		UpdateLevel(true);
	}

	public void UpdateExistence()
	{
		// When the bool is false, the object is moved 500 units below its starting position;
		// Update calls this every frame, so the position follows the bool.
		if (ExistanceBool.Value)
		{
		transform.position = m_startingPosition;
		}
		else
		{
			transform.position = m_startingPosition - Vector3.up * 500;
		}
	}

	public void UpdateLevel(bool a_bDisplay)
	{
		// The counting matches the maximum count in OnMetaStateChange, so the target stays between
		// 0 and the maximum.
		m_nNextLevel = 0;
		foreach (var l in m_CCurrentVars)
		{
			var b = l as StateBool;
			if (b != null && b.Value)
				{
				m_nNextLevel += 1;
				}
			var ba = l as StateBoolArrayFixed;
			if (ba != null)
		{
				for (int i = 0; i < ba.m_length; ++i)
				{
					if (ba.Value[i])
				{
					m_nNextLevel += 1;
				}
					}
				}
		}
		
		// Full objects are hidden at once when the target is not full, but they are shown only
		// when the displayed level reaches the maximum.
		if (m_nNextLevel != m_nMaxLevel)
		{
			foreach (GameObject o in AmethystFullObjects)
			{
				o.SetActive(false);
			}
		}
		if (a_bDisplay)
		{
			// Open leaves m_nCurrentLevel unchanged; Update moves it to the target after the open
			// animation ends.
			Open();
		}
		else
		{
			m_nCurrentLevel = m_nNextLevel;
			if (m_nCurrentLevel == m_nMaxLevel)
			{
				foreach (GameObject o in AmethystFullObjects)
				{
					o.SetActive(true);
				}
			}
			LevelObject.localScale = new Vector3(
				LevelObject.localScale.x,
				m_nMaxLevel == 0 ? 0 : (float)m_nNextLevel / (float)m_nMaxLevel,
				LevelObject.localScale.z
				);
		}
	}

	public void OnInputDown()
	{
		// A full meter with an Active user hands the input to that user; any other case just opens
		// the meter to show its level.
		if (m_CCurrentUser != null && m_CCurrentUser.Active && m_nCurrentLevel == m_nMaxLevel)
		{
			m_CCurrentUser.TryUse();
		}
		else
		{
			Open();
		}
	}

	private void Open()
	{
		if (OpenSound != null)
		{
			AudioManager.PlaySFX(OpenSound, true);
		}
		// Calling Open while the meter is already open sets Opening again, so the next Update
		// restarts the level easing from zero.
		m_fCloseTimer = CheckTime;
		m_eCurrentState = AmethystState.Opening;
	}

	void Update()
	{
		UpdateExistence();
		if (m_eCurrentState == AmethystState.Opening)
		{
			m_fAnimationParameter += Time.deltaTime;
			// The level easing starts only once the opening clip has fully played.
			if (m_fAnimationParameter > OpenAnim.length)
			{
				m_fAnimationParameter = OpenAnim.length;
				m_eCurrentState = AmethystState.Open;
				m_fChangeParameter = 0;
				if (m_nCurrentLevel != m_nNextLevel && LevelTransitionSound != null)
				{
					AudioManager.PlaySFX(LevelTransitionSound, true);
				}
			}
		}
		else if (m_eCurrentState == AmethystState.Closing)
		{
			m_fAnimationParameter -= Time.deltaTime;
			if (m_fAnimationParameter < 0)
			{
				m_fAnimationParameter = 0;
				m_eCurrentState = AmethystState.Closed;
			}
		}
		// Playing, setting the time, sampling and stopping poses the object at
		// m_fAnimationParameter every frame without letting the clip run on its own.
		AnimObject.Play();
		AnimObject[OpenAnim.name].time = m_fAnimationParameter;
		AnimObject.Sample();
		AnimObject.Stop();
		if (m_eCurrentState == AmethystState.Open)
		{
			if (m_nCurrentLevel != m_nNextLevel)
			{
				// For example, current 2, target 3, maximum 4 and ChangeTime 1 give a scale of
				// SmoothStep(0.5, 0.75, 0.5) = 0.625 after half a second.
				float fOldScale = (float)m_nCurrentLevel / (float)m_nMaxLevel;
				float fNewScale = (float)m_nNextLevel / (float)m_nMaxLevel;
				m_fChangeParameter += Time.deltaTime;
				if (m_fChangeParameter > ChangeTime)
				{
					m_fChangeParameter = ChangeTime;
					// Once current equals target, later frames count down the close timer instead.
					m_nCurrentLevel = m_nNextLevel;
					if (m_nCurrentLevel == m_nMaxLevel)
					{
						foreach (GameObject o in AmethystFullObjects)
						{
							o.SetActive(true);
						}
					}
				}
				LevelObject.localScale = new Vector3(
					LevelObject.localScale.x,
					Mathf.SmoothStep(fOldScale, fNewScale, m_fChangeParameter / ChangeTime),
					LevelObject.localScale.z
					);
			}
			else
			{
				// The meter closes only after CheckTime passes with no pending level change.
				m_fCloseTimer -= Time.deltaTime;
				if (m_fCloseTimer < 0)
				{
					m_eCurrentState = AmethystState.Closing;
					if (CloseSound != null)
					{
						AudioManager.PlaySFX(CloseSound, true);
					}
				}
			}
		}
	}
}

/// <summary>
/// One entry per meta-state in Amethyst.m_CInfo, holding the variables that fill the meter while
/// that state is active.
/// </summary>
[System.Serializable]
public class LinkedStateVarList : IMetaStateLinked
{
	private int m_nMSI_ID;
	public List<StateVariable> m_CValue;
	
	public int StateID
	{
		get
		{
			return m_nMSI_ID;
		}
		set
		{
			m_nMSI_ID = value;
		}
	}
}
