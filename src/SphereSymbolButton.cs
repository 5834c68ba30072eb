/*
 * On tap, runs the sphere's Move along Axis by Amount, and plays any attached animation.
 */
using UnityEngine;

public class SphereSymbolButton : MonoBehaviour
{
	public SphereSymbolSphere Sphere;
	public Vector3 Axis;
	public float Amount;
	
	public void OnInputDown ()
	{
		StartCoroutine(Sphere.Move(Axis, Amount));
		
		if (animation != null)
			animation.Play();
	}
}
