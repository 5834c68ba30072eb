/*
 * Runs a find-the-objects activity. It tracks which morphing objects have been found in a saved
 * boolean array, shows a remaining-count sprite, supplies hints, and plays completion actions once
 * all objects are found. The instance that last ran Awake is stored statically, and the static
 * found getters and setters, CheckCompleted and the camera properties all go through it, so
 * objects need no reference to the scene. Found flags are matched to objects by their index in
 * m_morphingObjects. Activation hides the inventory, shows the display, registers this component
 * as hint user and wakes each object; deactivation reverses these steps.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Activity/Morphing Object Scene/MO")]
public class MorphingObjectScene : MetaStateActivated, IHintUser
{
	public MorphingObject[] m_morphingObjects;
	public StateBoolArrayFixed m_foundObjects;
	public StateBool m_stateVar;
	/// <summary>
	/// Counts the false entries up to m_length. The result is 0 when there is no state array, which
	/// is why CheckCompleted checks that array separately.
	/// </summary>
	public int RemainingObjects
	{
		get
		{
			int remaining = 0;
			if(m_foundObjects != null)
			{
				for(int i = 0; i < m_foundObjects.m_length; ++i)
				{
					if(!m_foundObjects.Value[i])
					{
						++remaining;
					}
				}
			}
			return remaining;
		}
	}

	public ActionQueue m_fanfareActionQueue;
	public ActionQueue m_completionActionQueue;

	// For testing in a sandbox scene
	public string m_ejectionNode;

	public PinchZoom m_pinchZoom;

	public GameObject m_hintEffect;
	public GameObject m_display;
	public Sprite m_counter;
	public SpriteUV[] m_quantitySpriteUVs;
	public float m_counterFadeTime;
	
	/// <summary>
	/// Linear search by reference. Returns -1 for unlisted objects, which the found getter and
	/// setter then ignore.
	/// </summary>
	int ObjectIndex(MorphingObject morphingObject)
	{
		for(int i = 0; i < m_morphingObjects.Length; ++i)
		{
			if(morphingObject == m_morphingObjects[i])
			{
				return i;
			}
		}
		return -1;
	}
	
	public static bool GetObjectFound(MorphingObject morphingObject)
	{
		if(m_instance == null)
		{
			return false;
		}
		
		int index = m_instance.ObjectIndex(morphingObject);
		// The length check guards against a state array shorter than the object list.
		if(index != -1 && m_instance.m_foundObjects != null && m_instance.m_foundObjects.Value.Length > index)
		{
			return m_instance.m_foundObjects.Value[index];
		}
		return false;
	}
	
	public static void SetObjectFound(MorphingObject morphingObject, bool found)
	{
		if(m_instance == null)
		{
			return;
		}
		
		int index = m_instance.ObjectIndex(morphingObject);
		
		if(index != -1 && m_instance.m_foundObjects != null && m_instance.m_foundObjects.Value.Length > index)
		{
			m_instance.m_foundObjects.Value[index] = found;
			StateManager.NotifySubscribers(m_instance.m_foundObjects);
		}
		m_instance.UpdateCounter();
		MorphingObjectScene.CheckCompleted();
	}
	
	/// <summary>
	/// Assigned in Awake, so a later scene instance replaces an earlier one.
	/// </summary>
	protected static MorphingObjectScene m_instance;
	private static Camera m_collectionEffectCamera;
	public static Camera ObjectCamera
	{
		get
		{
			if(m_instance == null)
			{
				Debug.LogError("No instance of MorphingObjectScene");
				return null;
			}
			return m_instance.m_pinchZoom.m_targetCamera;
		}
	}
	public static Camera CollectionEffectCamera
	{
		get
		{
			if(m_collectionEffectCamera == null)
			{
				return ObjectCamera;
			}
			return m_collectionEffectCamera;
		}
		set
		{
			m_collectionEffectCamera = value;
		}
	}

#region Internal
	void UpdateCounter()
	{
		if(m_counter != null)
		{
			int remaining = RemainingObjects;
			// The sprites are indexed by the remaining count, so entry 0 is shown when everything
			// is found. For example, with 3 sprites and 2 objects left, index 2 is shown. A count
			// past the end of the list leaves the counter unchanged.
			if(m_quantitySpriteUVs.Length > remaining)
			{
				m_counter.FadeToSpriteUV(m_quantitySpriteUVs[remaining], m_counterFadeTime);
			}
		}
	}

	void Awake()
	{
		m_instance = this;
	}

	protected override void Start()
	{
		base.Start();
	
		// Save file coherence check
		SetupIfNecessary();
	}

	/// <summary>
	/// This guard makes the coherence check log only once. Activate can run before it from
	/// base.Start when there is no controller.
	/// </summary>
	protected bool m_setupRun = false;
	protected void SetupIfNecessary()
	{
		if(m_setupRun)
		{
			return;
		}
		m_setupRun = true;

		if(m_foundObjects == null)
		{
			Debug.LogError("Cannot load/save MO progress in " + Node.CurrentNode.NodeName + ": Missing morphing object state variable");
		}
		else if(m_foundObjects.m_length != m_morphingObjects.Length)
		{
			Debug.LogError("Length of " + m_foundObjects + " is " + m_foundObjects.m_length + " but there are " + m_morphingObjects.Length + " morphing objects");
		}
	}

	protected override void Activate()
	{
		SetupIfNecessary();
		
		HintStatus.RegisteredHintUser = this;
		InventoryDisplay.TurnOff();
		if(m_display != null)
		{
			m_display.SetActive(true);
		}
		foreach(MorphingObject obj in m_morphingObjects)
		{
			obj.TryActivate();
		}
		// Refreshing here means a save in which every object is already found completes as soon as
		// the scene activates.
		m_instance.UpdateCounter();
		CheckCompleted();
	}

	protected override void Deactivate()
	{
		HintStatus.RegisteredHintUser = null;
		InventoryDisplay.TurnOn();
		if(m_display != null)
		{
			m_display.SetActive(false);
		}
		foreach(MorphingObject obj in m_morphingObjects)
		{
			obj.TryDeactivate();
		}
	}
	
	void OnDestroy()
	{
		// Restores the inventory and clears the hint registration if the scene is destroyed while
		// active.
		if(Active)
		{
			Deactivate();
		}
	}
	
	public static void CheckCompleted()
	{
		// Completion also requires the state array to have exactly one entry per object.
		if(m_instance != null && m_instance.m_foundObjects != null
			&& m_instance.m_foundObjects.Value.Length == m_instance.m_morphingObjects.Length
			&& m_instance.RemainingObjects <= 0)
		{
			m_instance.StartCoroutine(m_instance.OnCompleted());
		}
	}
	
	IEnumerator OnCompleted()
	{		
		m_pinchZoom.ZoomOut();
	
		// The lockout is held for the length of the fanfare, and the Add and Subtract calls must
		// stay paired.
		SkippableLockout.Add();
		// With no MetaState controller, the scene deactivates itself here.
		if(Controller == null)
		{
			Deactivate();
		}
		// Waits for the fanfare queue to finish before the state variable is set and the
		// completion actions start.
		yield return m_fanfareActionQueue.StartActionQueue();
		SkippableLockout.Subtract();
		
		if(m_stateVar != null)
		{
			m_stateVar.Value = true;
		}

		if(m_completionActionQueue != null)
		{
			m_completionActionQueue.StartActionQueue();
		}
		else if(m_ejectionNode != string.Empty)
		{
			// Keeping this for the sandbox scene -- all other cases should use an action queue.
			SceneLoader.LoadSceneThroughBlack(m_ejectionNode);
		}
	}
	
	public static bool IsActive
	{
		get
		{
			return m_instance == null ? false : m_instance.Active;
		}
	}

#endregion

#region Interface Implementations
	public HintMode GetHintMode()
	{
		return HintMode.HINT;
	}
	
	public HintUsageMode OnHintRequest()
	{
			if(m_foundObjects != null && m_foundObjects.Value != null)
			{
				MorphingObject unfoundObject = null;
				// Picks the first unfound object in index order. The loop is bounded by both
				// arrays, so a length mismatch cannot index past either one.
				for(int objectIndex = 0; objectIndex < m_foundObjects.Value.Length && objectIndex < m_morphingObjects.Length; ++objectIndex)
				{
					if(!m_foundObjects.Value[objectIndex])
					{
						unfoundObject = m_morphingObjects[objectIndex];
						break;
					}
				}
				
				if(unfoundObject != null)
				{
					m_pinchZoom.ZoomOut();
					
					GameObject effectInstance = Instantiate(m_hintEffect, Vector3.zero, Quaternion.identity) as GameObject;
					effectInstance.transform.localPosition = new Vector3(unfoundObject.gameObject.transform.position.x, unfoundObject.gameObject.transform.position.y, -900f);
					// CONSUME when a hint effect was spawned; FREE when no object is left to hint
					// at or there is no state array.
					return HintUsageMode.CONSUME;
				}
			}
			return HintUsageMode.FREE;
	}
#endregion
}
