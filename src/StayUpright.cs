/*
 * Every LateUpdate, points the object's forward along world negative Z, overriding its rotation.
 */
using UnityEngine;

public class StayUpright : MonoBehaviour
{
	private void LateUpdate()
	{
		transform.LookAt(transform.position - Vector3.forward); 
	}
}
