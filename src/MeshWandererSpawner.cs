/*
 * Spawns a batch of randomly chosen Wanderer prefabs at the origin on start, then one more at
 * jittered intervals, giving each spawned wanderer the shared waypoint provider.
 */
using UnityEngine;

/// <summary>
/// Given a desired number of units to have present at start, and an average regeneration rate, spawn Wanderers.
/// </summary>
public class MeshWandererSpawner : MonoBehaviour
{
    public float AverageSpawnTime;
    public float SpawnTimeRandomness;
    public Wanderer[] WandererPrefabs;

    public int AverageWanderersToPrestart;
    public int WanderersToPrestartRandomness;

    public WandererWaypointProvider WaypointProvider;

    float m_fNextSpawnTime;

    private void Start ()
    {
        // Integer Random.Range excludes its upper bound: with average 5 and randomness 2 this
        // spawns 3 to 6, and a count of zero or less spawns none.
        var l_iNumWanderers = AverageWanderersToPrestart + Random.Range (-WanderersToPrestartRandomness, WanderersToPrestartRandomness);
        for (int i=0; i<l_iNumWanderers; ++i)
        {
            SpawnWanderer();
        }

        m_fNextSpawnTime = Time.time + Random.Range(0,AverageSpawnTime);
    }

    private void Update ()
    {
        // A negative AverageSpawnTime turns timed spawning off; the first timed spawn falls
        // anywhere between start and AverageSpawnTime.
        if (AverageSpawnTime >= 0 && Time.time > m_fNextSpawnTime)
        {
            SpawnWanderer();
            m_fNextSpawnTime = Time.time + AverageSpawnTime + Random.Range (-SpawnTimeRandomness, SpawnTimeRandomness);
        }
    }

    private void SpawnWanderer ()
    {
        var l_CSpawnObject = Instantiate (WandererPrefabs[Random.Range(0,WandererPrefabs.Length)],Vector3.zero,Quaternion.identity) as Wanderer;
        l_CSpawnObject.WaypointProvider = WaypointProvider;
    }
}
