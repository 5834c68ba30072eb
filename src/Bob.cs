/*
 * Rocks the object around its starting rotation each frame using cosine waves; the Y axis moves at
 * twice the rate with half the tilt.
 */
using UnityEngine;

public class Bob : MonoBehaviour {
	
	public float maxTilt = 20;
	public float phaseOffset;
	
	private Vector3 initialAngles;
	
	void Start() {
		initialAngles = transform.localEulerAngles;
	}
	
	
	void Update() {
		float time = Time.time + phaseOffset;
		transform.localEulerAngles = initialAngles + new Vector3( 
			Mathf.Cos( time ) * maxTilt, 
			Mathf.Cos( 2 * time ) * maxTilt / 2, 
			Mathf.Cos( time ) * maxTilt / 5 );
	}
}
