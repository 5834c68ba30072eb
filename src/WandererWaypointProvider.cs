/*
 * Abstract base declaring a random point source and a waypoint method taking a Wanderer.
 */
using UnityEngine;

public abstract class WandererWaypointProvider : MonoBehaviour
{
	public Vector2 Compression;

	public abstract Vector3 RandomPoint();
	public abstract void GetWaypoints(Wanderer wanderer);
}
