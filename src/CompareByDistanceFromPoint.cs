/*
 * Orders points or components by their squared distance from a fixed origin, nearer first, as a
 * sort comparison. Squared lengths keep the same order while avoiding a square root.
 */
using UnityEngine;

public class CompareByDistanceFromPoint {
	private Vector3 origin;
	
	public CompareByDistanceFromPoint(Vector3 origin) {
		this.origin = origin;
	}
	
	public int Compare(Vector3 x, Vector3 y) {
		float xOriginDistanceSq = (x - origin).sqrMagnitude;
		float yOriginDistanceSq = (y - origin).sqrMagnitude;

		if(xOriginDistanceSq > yOriginDistanceSq)
			return 1;
		else if(xOriginDistanceSq < yOriginDistanceSq)
			return -1;
		else
			return 0;
	}
	
	/// <summary>
	/// Uses each component's world position.
	/// </summary>
	public int Compare(Component x, Component y) {
		float xOriginDistanceSq = (x.transform.position - origin).sqrMagnitude;
		float yOriginDistanceSq = (y.transform.position - origin).sqrMagnitude;

		if(xOriginDistanceSq > yOriginDistanceSq)
			return 1;
		else if(xOriginDistanceSq < yOriginDistanceSq)
			return -1;
		else
			return 0;
	}
}
