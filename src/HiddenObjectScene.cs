/*
 * Runs a hidden-object activity. On setup it picks which objects the player must find, ties them
 * to on-screen labels and restores progress from a saved array of found flags. It then handles
 * each find and ends the scene once every chosen object is found. The scene stores itself in a
 * static field in Awake, and the static entry points forward clicks, hints and label refreshes to
 * it. A find goes through _GetObject, which marks the object with SetFound, runs either a
 * registered on-found coroutine or the standard flydown, and then calls TryFinishScene.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu( "Activity/Hidden Object Scene/Hidden Object Scene" )]
public class HiddenObjectScene : MetaStateActivated, IHintUser {
protected const float FlyAwayTime = 2f;
protected const float kOverlapRejectionThreshold = 16f;

/// <summary>
/// Set in Awake. The static methods use it, and when it is missing they log an error and return
/// without acting.
/// </summary>
protected static HiddenObjectScene m_instance = null;

[SerializeField] public HiddenObjectLabelList m_normalLabelList;
[SerializeField] public HiddenObjectLabelList m_smallScreenLabelList;
protected HiddenObjectLabelList m_currentLabelList;
[SerializeField] public HOListTouchScroller m_smallScreenBacking;
[SerializeField] public Sprite m_normalBacking;
[SerializeField] public Color m_delayedObjectLabelTint = Color.yellow;

[SerializeField] public HiddenObject[] m_requiredObjects;
[SerializeField] public HiddenObject[] m_optionalObjects;
/// <summary>
/// Holds every required object plus the selected optional ones, in seeded shuffled order. An
/// object's position here is also its slot in the saved found-flag array.
/// </summary>
protected HiddenObject[] m_chosenObjects = null;
/// <summary>
/// m_objectsClicked rises as soon as a find starts and decides the last-object lockout.
/// m_objectsFound rises only after the find animation and any skit, and it is the count
/// TryFinishScene compares against the chosen total.
/// </summary>
protected int m_objectsFound = 0;
protected int m_objectsClicked = 0;

[SerializeField] public GameObject m_hintPrefab;
[SerializeField] public ParamAnimation m_hidingAnimation;
[SerializeField] public float m_hidingSpeed;
[SerializeField] public AudioClip[] m_hoFindingSounds;
[SerializeField] public StateBoolArray m_objectsFoundVar;

[SerializeField] public ActionQueue m_fanfareActionQueue;
[SerializeField] public ActionQueue m_actionQueue;

[SerializeField] public AudioClip m_entrySFX;

[SerializeField] public bool m_isRedux;

[SerializeField] public Collider m_clickyPants;

protected bool m_setupRun = false;

public static bool InHiddenObjectScene () {
	// Uses UnityEngine.Object's bool conversion, so a destroyed scene counts as absent.
	return m_instance;
}

public static bool IsActive {
	get {
		return m_instance == null ? false : m_instance.Active;
	}
}

public static void GiveHOHint() {
	if( !m_instance ) {
		Debug.LogError( "GiveHOHint() called, but there is no HiddenObjectScene present and registered" );
		return;
	}
	PinchZoom zoomer = m_instance.GetComponent<PinchZoom>();
	// Hints the first chosen object whose ChosenIndex is still non-negative, meaning SetFound has
	// not marked it, and returns after spawning that single hint. When every object is found,
	// nothing is spawned.
	for( int i=0; i<m_instance.m_chosenObjects.Length; ++i ) {
		if( m_instance.m_chosenObjects[i].ChosenIndex >= 0 ) {
			GameObject target = m_instance.m_chosenObjects[i].gameObject;
			var hhd = target.GetComponent<HiddenObjectHintDirector>();
			if( hhd != null ) {
				target = hhd.GetHintTarget();
			}
			Sprite sp = target.GetComponent<Sprite>();
			MeshCollider mc = target.GetComponent<MeshCollider>();
			GameObject lhint;
			// With a sprite collision polygon, the hint goes on the polygon's first point
			// converted to world space. Otherwise it goes on the object's own position. Both cases
			// use z -900.
			if( sp != null && mc != null && sp.m_collisionPolygons != null && sp.m_collisionPolygons.Length > 0 ) {
				Vector2 collPoly = sp.m_collisionPolygons[0].points[0];
				Vector3 pos = target.transform.TransformPoint( new Vector3( collPoly.x, collPoly.y, 0 ) );
				pos.z = -900;
				lhint = Instantiate( m_instance.m_hintPrefab, pos, Quaternion.identity ) as GameObject;
			} else {
				Vector3 pos = target.transform.position;
				pos.z = -900;
				lhint = Instantiate( m_instance.m_hintPrefab, pos, Quaternion.identity ) as GameObject;
			}
			zoomer.ZoomOut();
			if( lhint != null ) {
				// If the target is not on the active layer, any open zoomup is closed. If the
				// target lies in the open zoomup, the hint is parented under the zoomup root and
				// moved onto its layer.
				if( !Layer.IsActiveLayer( target ) &&
					Zoomup.Current != null ) {
					Zoomup.Current.Close();
				} else if( Layer.IsActiveZoomupLayer( target ) ) {
					lhint.transform.parent = Zoomup.Current.Root.transform;
					Layer.SetLayerRecursive( lhint, (int)Layers.Zoomup );
				}
			}
			return;
		}
	}
}

public static void GetObject( HiddenObject ho ) {
	if( !m_instance ) {
		Debug.LogError( "GetObject() called, but there is no HiddenObjectScene present and registered" );
		return;
	}
	m_instance.StartCoroutine( m_instance._GetObject( ho ) );
}

public static void GetAllObjects() {
	if( !m_instance ) {
		Debug.LogError( "GetAllObjects() called, but there is no HiddenObjectScene present and registered" );
		return;
	}
	m_instance._GetAllObjects();
}

public static Coroutine StandardItemFlydown( HiddenObject hobj ) {
	if( !m_instance ) {
		Debug.LogError( "StandardItemFlydown called, but there is no HiddenObjectScene present and registered" );
		return null;
	}
	return m_instance.StartCoroutine( m_instance.StandardItemFlydownCoroutine( hobj ) );
}

public static bool UpdateLabel(HiddenObject ho) {
	if( !m_instance ) {
		Debug.LogError( "UpdateLabel called, but there is no HiddenObjectScene present and registered", ho );
		return false;
	}
	// Labels are matched by display name, so this returns false when no label carries the object's
	// name.
	int index = System.Array.FindIndex( m_instance.m_currentLabelList.Labels, ( HiddenObjectLabel l ) => { return l.Name == ho.PrettyName; } );
	if( index >= 0 ) {
		return UpdateLabel(index);
	}
	return false;
}

public static bool UpdateLabel( int labelIndex ) {
	if( !m_instance ) {
		Debug.LogError( "UpdateLabel called, but there is no HiddenObjectScene present and registered" );
		return false;
	}
	HiddenObjectLabel label = m_instance.m_currentLabelList.Labels[labelIndex];
	// A label is flagged delayed when some unfound chosen object with its name is active but not
	// on the input layer. The result of UpdateName is passed back, and SetFound uses it to decide
	// on a strikethrough.
	label.IsDelayed = System.Array.Exists( m_instance.m_chosenObjects, ( HiddenObject x ) => {
		return x.ChosenIndex >= 0 && x.gameObject.activeInHierarchy && !Layer.IsInputLayer(x.gameObject) && x.PrettyName == label.Name;
	} );
	return label.UpdateName();
}

/// <summary>
/// Falls back to white, with a logged error, when no scene is registered.
/// </summary>
public static Color DelayedObjectLabelTint {
	get {
		if( !m_instance ) {
			Debug.LogError( "No instance of HiddenObjectScene" );
			return Color.white;
		}
		return m_instance.m_delayedObjectLabelTint;
	}
}

public HintMode GetHintMode() {
	return HintMode.HINT;
}

/// <summary>
/// The hint is consumed even when GiveHOHint finds no unfound object to point at.
/// </summary>
public HintUsageMode OnHintRequest() {
	GiveHOHint();
	return HintUsageMode.CONSUME;
}

private void Awake () {
	// A later scene's Awake overwrites this. The handlers subscribed here are removed again in
	// OnDestroy.
	m_instance = this;
	Zoomup.OnZoomupOpened += OnZoomupChanged;
	Zoomup.OnZoomupClosed += OnZoomupChanged;
}

protected override void Activate() {
	SetupIfNecessary();
	if( m_hidingAnimation ) {
		StartCoroutine( Show() );
	}
	HintStatus.RegisteredHintUser = this;
	InventoryDisplay.TurnOff();
	// Removing before adding keeps each handler attached only once, even though Awake already
	// subscribed and Activate can run again after Deactivate.
	Zoomup.OnZoomupOpened -= OnZoomupChanged;
	Zoomup.OnZoomupClosed -= OnZoomupChanged;
	Zoomup.OnZoomupOpened += OnZoomupChanged;
	Zoomup.OnZoomupClosed += OnZoomupChanged;

	if( m_clickyPants != null ) {
		m_clickyPants.enabled = true;
	}
	StartCoroutine(TryFinishScene());

	if( m_entrySFX ) {
		AudioManager.PlaySFX( m_entrySFX );
	}
	// Refreshes the delayed state of every label, including those for objects restored during
	// setup.
	for( int i = 0; i < m_currentLabelList.Labels.Length; ++i ) {
		UpdateLabel( i );
	}
}

protected override void Start() {
	// Activate may trigger setup first. The m_setupRun flag makes whichever call comes second do
	// nothing.
	SetupIfNecessary();
	base.Start();
}

protected void SetupIfNecessary() {
	if( m_setupRun ) {
		return;
	}
	m_setupRun = true;
	// The small-screen list is used only when it is set, differs from the normal list and the
	// display is not large. The list not in use is hidden together with its backing.
	if( m_smallScreenLabelList != null && m_smallScreenLabelList != m_normalLabelList ) {
		if( DisplayMetrics.LargeScreen ) {
			m_currentLabelList = m_normalLabelList;
		} else {
			m_currentLabelList = m_smallScreenLabelList;
		}
	} else {
		m_currentLabelList = m_normalLabelList;
	}
	if( m_smallScreenLabelList != null && m_smallScreenLabelList != m_normalLabelList ) {
		if( DisplayMetrics.LargeScreen ) {
			m_smallScreenLabelList.gameObject.SetActive( false );
			m_smallScreenBacking.gameObject.SetActive( false );
		} else {
			m_normalLabelList.gameObject.SetActive( false );
			m_normalBacking.gameObject.SetActive( false );
		}
	}
	// ChosenIndex -1 means the object is not chosen or is already found. The loops below give each
	// chosen object the number of the order in which it was picked.
	for( int i = 0; i < m_requiredObjects.Length; ++i ) {
		m_requiredObjects[i].ChosenIndex = -1;
	}
	for( int i = 0; i < m_optionalObjects.Length; ++i ) {
		m_optionalObjects[i].ChosenIndex = -1;
	}
	
	// Deal with random object selection
	
	System.Collections.Generic.HashSet<string> prettyNameSet = new System.Collections.Generic.HashSet<string>();
	System.Collections.Generic.List<HiddenObject> chosenObjects = new System.Collections.Generic.List<HiddenObject>();
	
	for( var i = 0; i < m_requiredObjects.Length; ++i ) {
		m_requiredObjects[i].ChosenIndex = chosenObjects.Count;
		chosenObjects.Add( m_requiredObjects[i] );
		prettyNameSet.Add( m_requiredObjects[i].PrettyName );
	}
	
	// The same seed gives the same shuffle on each load, so the chosen order lines up with the
	// saved found flags.
	var seed = StateManager.HOSeed();
	
	var random = new System.Random( seed );
	// Fisher–Yates shuffle. With three objects, i=3 swaps the last one with index Next()%3, then
	// i=2 swaps index 1 with index 0 or 1.
	for( var i = m_optionalObjects.Length; i > 1; --i ) {
		var ri = random.Next() % i;
		var tmp = m_optionalObjects[i-1];
		m_optionalObjects[i-1] = m_optionalObjects[ri];
		m_optionalObjects[ri] = tmp;
	}
	
	if( m_isRedux ) {
		// Redux reverses the shuffled order, so selection starts from the other end of the same
		// permutation.
		System.Array.Reverse( m_optionalObjects );
	}

	var rejects = new System.Collections.Generic.List<HiddenObject>();
	
	// Stops once the number of distinct names equals the label count. An optional object whose
	// name is already in the set is still added, so several objects can share one label. For
	// example, 2 required objects with distinct names and 5 labels leave room for 3 new names.
	for( var i = 0; i < m_optionalObjects.Length && prettyNameSet.Count < m_currentLabelList.Labels.Length; ++i ) {
		m_optionalObjects[i].ChosenIndex = chosenObjects.Count;
		chosenObjects.Add( m_optionalObjects[i] );
		prettyNameSet.Add( m_optionalObjects[i].PrettyName );
	}
	
	for( var i = 0; i < rejects.Count && prettyNameSet.Count < m_currentLabelList.Labels.Length; ++i ) {
		Debug.Log( "Using " + rejects[i].name + " anyways" );
		rejects[i].ChosenIndex = chosenObjects.Count;
		chosenObjects.Add( rejects[i] );
		prettyNameSet.Add( rejects[i].PrettyName );
	}

	m_chosenObjects = chosenObjects.ToArray();
	// A fresh generator with the same seed keeps this second shuffle repeatable as well.
	// ChosenIndex keeps its pre-shuffle number, so it is not an index into m_chosenObjects.
	random = new System.Random( seed );
	for( var i = m_chosenObjects.Length; i > 1; --i ) {
		var ri = random.Next() % i;
		var tmp = m_chosenObjects[i-1];
		m_chosenObjects[i-1] = m_chosenObjects[ri];
		m_chosenObjects[ri] = tmp;
	}
	
	int extraLabelIndex = 0;
	for( int i = 0; i < m_chosenObjects.Length; ++i ) {
		// The name goes to the label that already has it. Otherwise the next label, counting up
		// from index 0, receives it.
		int where = System.Array.FindIndex( m_currentLabelList.Labels, ( HiddenObjectLabel label ) => { return label.Name == m_chosenObjects[i].PrettyName; } );
		if( where < 0 ) {
			where = extraLabelIndex++;
		}
		m_currentLabelList.Labels[where].Add( m_chosenObjects[i].PrettyName );
	}
	
	// A fresh save gets one flag per chosen object. An existing array is reused unchanged.
	if( m_objectsFoundVar.Value.Length == 0 ) {
		m_objectsFoundVar.Value = new bool[m_chosenObjects.Length];
	}
	bool[] itemsFound = m_objectsFoundVar.Value;
	
	for( int i = 0; i < m_optionalObjects.Length; ++i ) {
		// An unchosen optional object whose name is in play is destroyed. One with an unused name
		// only loses its collider, so it stays in view but cannot be clicked.
		if( System.Array.IndexOf( m_chosenObjects, m_optionalObjects[i] ) < 0 ) {
			if( prettyNameSet.Contains(m_optionalObjects[i].PrettyName) ) {
				Destroy( m_optionalObjects[i].gameObject );
			} else {
				Destroy( m_optionalObjects[i].collider );
			}
		}
	}
	for( int i = 0; i < m_chosenObjects.Length; ++i ) {
		// Restores earlier finds without animation. Both counters rise, so the TryFinishScene
		// started in Activate can end a scene that was already complete.
		if( itemsFound[i] ) {
			SetFound( m_chosenObjects[i] );
			m_chosenObjects[i].Found = true;
			m_objectsClicked++;
			m_objectsFound++;
		}
	}
}

protected override void Deactivate() {
	// Hides only if the show animation reached its end, then runs the same cleanup as OnDestroy.
	if( m_hidingAnimation && m_hidingAnimation.Position == 1 ) {
		StartCoroutine( Hide() );
	}
	OnDestroy();
}

private void OnDestroy() {
	HintStatus.RegisteredHintUser = null;
	InventoryDisplay.TurnOn();
	Zoomup.OnZoomupOpened -= OnZoomupChanged;
	Zoomup.OnZoomupClosed -= OnZoomupChanged;

	if( m_clickyPants != null ) {
		m_clickyPants.enabled = false;
	}
}

protected IEnumerator _GetObject( HiddenObject ho ) {
	bool isValidObject = false;
	for( int i = 0; i < m_chosenObjects.Length; ++i ) {
		if( m_chosenObjects[i] == ho ) {
			isValidObject = true;
			break;
		}
	}
	// Objects outside the chosen set are ignored, and a warning is logged.
	if( !isValidObject ) {
		Debug.LogWarning( ho.name + " is not in the list of findable objects but was found somehow anyways" );
		yield break;
	}
	m_objectsClicked++;
	// The last click clears the hint user and holds a SkippableLockout until the found animation's
	// clip length has passed.
	bool lastObject = m_objectsClicked == m_chosenObjects.Length;
	if( lastObject ) {
		HintStatus.RegisteredHintUser = null;
		SkippableLockout.Add();
	}
	// An on-found component that overrides the sound but returns a null clip leaves the find
	// silent.
	if( HiddenObjectOnFound.CheckPickupSoundOverride( ho ) ) {
		AudioClip overrideSFX = HiddenObjectOnFound.GetPickupSoundOverride( ho );
		if( overrideSFX != null ) {
			AudioManager.PlaySFX( overrideSFX, true );
		}
	} else {
		AudioManager.PlaySFX( m_hoFindingSounds, true );
	}
	ho.gameObject.layer = Layer.GetIgnore( ho.gameObject );
	Vector3 currPos = ho.transform.position;
	currPos.z = -1480;
	ho.transform.position = currPos;
	ho.animation.Play();
	// SetFound runs before the animation wait, so the label and the saved flag change immediately.
	SetFound( ho );
	yield return new WaitForSeconds( ho.animation.clip.length );
	if( lastObject ) {
		SkippableLockout.Subtract();
	}
	// Skit!
	bool interloped = false;
	// A registered on-found coroutine replaces the flydown. m_objectsFound rises only after that
	// coroutine completes, so the scene cannot finish during the skit.
	if( HiddenObjectOnFound.Exists( ho ) ) {
		yield return HiddenObjectOnFound.OnFound( ho );
		interloped = true;
	}
	m_objectsFound++;
	StartCoroutine(TryFinishScene());
	if( !interloped ) {
		yield return StandardItemFlydown( ho );
	}
}

protected IEnumerator TryFinishScene() {
	// Finishes only when every chosen object has passed through _GetObject. A null chosen list
	// means setup has not run yet.
	if( m_chosenObjects != null && m_objectsFound == m_chosenObjects.Length ) {
		SkippableLockout.Add();
		// When Controller is null, the scene deactivates itself before the fanfare.
		if (Controller == null)
		{
			Deactivate();
		}
		// Only the fanfare queue is awaited. The item parade and the final action queue are
		// started and left running, and the lockout is released right after.
		if( m_fanfareActionQueue != null ) {
			yield return m_fanfareActionQueue.StartActionQueue();
		}
		if( ItemParade.ItemParadeExists ) {
			ItemParade.StartItemParade();
		}
		if( m_actionQueue ) {
			m_actionQueue.StartActionQueue();
		}
		SkippableLockout.Subtract();
	}
}

protected void SetFound( HiddenObject ho ) {
	// ChosenIndex -1 removes the object from the candidates for hints and for GetAllObjects.
	ho.ChosenIndex = -1;
	int index = System.Array.FindIndex( m_currentLabelList.Labels, ( HiddenObjectLabel l ) => { return l.Name == ho.PrettyName; } );
	HiddenObjectLabel lab = m_currentLabelList.Labels[index];
	// On the scrolling small-screen list, scrolls so the label is visible before it changes.
	if( m_smallScreenBacking != null && m_smallScreenLabelList == m_currentLabelList ) {
		m_smallScreenBacking.ScrollToShow( lab.transform.localPosition );
	}
	lab.Remove();
	// Removes one name from the label, then strikes the label through only when UpdateName returns
	// true.
	if( UpdateLabel( index ) ) {
		m_currentLabelList.Strikethrough( index );
	}
	
	// The flag index is the object's position in m_chosenObjects, and the profile is saved on
	// every find.
	int i = System.Array.IndexOf( m_chosenObjects, ho );
	m_objectsFoundVar.Value[i] = true;
	ProfileManager.CurrentProfile.Save();
}

protected void _GetAllObjects() {
	for( int i = 0; i < m_chosenObjects.Length; ++i ) {
		// Skips objects already found. Each remaining object gets its own _GetObject coroutine,
		// and these run side by side.
		if( m_chosenObjects[i].ChosenIndex >= 0 ) {
			StartCoroutine( _GetObject( m_chosenObjects[i] ) );
		}
	}
}

protected IEnumerator StandardItemFlydownCoroutine( HiddenObject ho ) {
	float startTime = Time.time;
	Vector3 startPosition = ho.transform.localPosition;
	// Over FlyAwayTime (2 s), the object eases from its start toward local (0, -800) while keeping
	// its current z. It also spins up to 200 degrees about z: positive if it started left of x=0,
	// negative otherwise. Found is set only after the motion ends.
	while( Time.time < startTime + FlyAwayTime ) {
		bool leftSide = startPosition.x < 0;
		float t = Mathfx.Cerp01( 0, 1, ( Time.time - startTime ) / FlyAwayTime );
		ho.transform.localPosition = Vector3.Lerp( startPosition, new Vector3( 0, -800, ho.transform.localPosition.z ), t );
		ho.transform.localEulerAngles = Vector3.Lerp( Vector3.zero, Vector3.forward * (leftSide ? 200 : -200), t );
		yield return 1;
	}
	ho.Found = true;
}

protected IEnumerator Show() {
	float f = 0f;
	// Advances by deltaTime times m_hidingSpeed each frame, so at speed 2 the show takes about
	// half a second. The final line pins the position at exactly 1.
	while( f < 1f ) {
		m_hidingAnimation.Position = f;
		yield return 1;
		f += ( Time.deltaTime * m_hidingSpeed );
	}
	m_hidingAnimation.Position = 1f;
}

protected IEnumerator Hide() {
	float f = 1f;
	while( f > 0f ) {
		m_hidingAnimation.Position = f;
		yield return 1;
		f -= ( Time.deltaTime * m_hidingSpeed );
	}
	m_hidingAnimation.Position = 0f;
}

protected void OnZoomupChanged() {
	// Opening or closing a zoomup changes which objects are clickable, so the delayed state of
	// every label is recomputed.
	for( int i = 0; i < m_currentLabelList.Labels.Length; ++i ) {
		UpdateLabel( i );
	}
}
}
