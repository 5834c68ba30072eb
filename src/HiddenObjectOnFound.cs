/*
 * Keeps a static map from each hidden object to the component that customizes what happens when it
 * is found. The scene uses the map to ask for a pickup-sound override or to run a found coroutine.
 * Components register on Start and OnEnable and are removed on OnDisable. Subclasses change the
 * behaviour by overriding the three protected virtual members.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Activity/Hidden Object Scene/On-found")]
public class HiddenObjectOnFound : MonoBehaviour {
protected static Dictionary<HiddenObject,HiddenObjectOnFound> m_extant = new Dictionary<HiddenObject,HiddenObjectOnFound>();
public static bool Exists( HiddenObject ho ) {
	return m_extant.ContainsKey( ho );
}

public static bool CheckPickupSoundOverride( HiddenObject ho ) {
	return Exists( ho ) && m_extant[ho].OverridePickupSound;
}
public static AudioClip GetPickupSoundOverride( HiddenObject ho ) {
	if( !Exists( ho ) ) {
		return null;
	}
	return m_extant[ho].PickupSound( ho );
}

public static Coroutine OnFound( HiddenObject ho ) {
	if( Exists( ho ) ) {
		HiddenObjectOnFound hoof = m_extant[ho];
		// The coroutine runs on the registered component rather than on the caller, and null is
		// returned when no component is registered for the object.
		return hoof.StartCoroutine( hoof.OnFoundCoroutine( ho ) );
	}
	return null;
}

public HiddenObject m_hiddenObject;
protected virtual bool OverridePickupSound { get { return false; } }
protected virtual void Start() {
	// Indexer assignment replaces any earlier component registered for the same hidden object
	// instead of throwing on a duplicate key.
	m_extant[m_hiddenObject] = this;
}
protected virtual void OnEnable() {
	m_extant[m_hiddenObject] = this;
}
protected virtual void OnDisable() {
	m_extant.Remove( m_hiddenObject );
}
protected virtual AudioClip PickupSound( HiddenObject ho ) {
	return null;
}
protected virtual IEnumerator OnFoundCoroutine( HiddenObject ho ) {
	yield break;
}
}
