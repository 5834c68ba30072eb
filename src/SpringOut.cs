/*
 * When it starts, the object grows from zero to its starting scale over springTime seconds, using
 * Mathfx.MyBerp on each axis.
 */
using UnityEngine;
using System.Collections;

public class SpringOut : MonoBehaviour {
	
	public Vector3 _startScale;
	
	public float springTime = 0.75f;
	
	void Start () 
	{
		_startScale = transform.localScale;
		
		StartCoroutine(Spring());
	}
	
	private IEnumerator Spring()
	{
		float duration = 0;
		
		while(duration < springTime)
		{
			float u = duration / springTime;
			
			transform.localScale = new Vector3(Mathfx.MyBerp(0, _startScale.x, u), Mathfx.MyBerp(0, _startScale.y, u), Mathfx.MyBerp(0, _startScale.z, u));

			yield return 1;
			duration += Time.deltaTime;
		}
		
		// Sets the exact scale, since the last frame's u stays below 1.
		transform.localScale = _startScale;
	}
}
