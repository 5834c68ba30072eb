using UnityEngine;
using System;
using System.Collections.Generic;

public class Wanderer : MonoBehaviour
{
	public	float	Speed;
	
	//Average amount of time between switching positions or stopping
	public  float	AverageStopDelay;
	
	//Allow some randomness to stop time
	public	float	StopDelayRandomness;
	
	//When stopped, the amount of time for the wanderer to stay stopped
	public	float	AverageStopTime;
	
	//Randomness for how long a wanderer is stopped
	public	float	StopTimeRandomness;
	
	public	bool	LiveForever;
	
	private	List<Vector3>	m_vWaypoints;
	private	int		m_nCurrentWaypoint;
	
	//Indicates if we are stopped for any reason (idle, waiting for next waypoint)
	private	bool	m_bStopped;

	//The wanderer goes a an unpredictable (but seemingly random) pace.  When a 
	//timer expires, we switch between stopped and moving.  This variable holds
	//the "timer" value for the transition.
	private	float	m_fNextEventTime;
	
	//Calculate a direction vector and find the distance once when we need it; it is used 
	//to track when to change waypoints.
	private	Vector3	m_vDirection;
	private	float	m_fDistanceToNext;
	
	public WandererWaypointProvider WaypointProvider;

	public Animation	Anim;
	SpriteAnimation m_CSpriteAnim;

	private void Awake() {
		m_CSpriteAnim = GetComponent<SpriteAnimation>();
    	m_vWaypoints = new List<Vector3>();
    	m_nCurrentWaypoint = 0;
	}
	
	private void Start()
	{
		// GetWaypoints must add at least one waypoint, because SetWaypoint reads index 0.
		transform.position = WaypointProvider.RandomPoint();
		WaypointProvider.GetWaypoints(this);
		m_bStopped = true;
		// A time of 0 makes the wanderer start moving on the first Update.
		m_fNextEventTime = 0;
		
		SetWaypoint();
	}

	Vector2 Compression
	{
		get { return WaypointProvider.Compression; }
	}

	public void  AddWaypoint(Vector3 a_vWaypoint)
	{
		m_vWaypoints.Add(a_vWaypoint);
	}

	private	void	SetWaypoint()
	{
		m_vDirection = (m_vWaypoints[m_nCurrentWaypoint] - transform.position).normalized;
		CalculateDistance();
	}
	
	private	void	CalculateDistance()
	{
		m_fDistanceToNext = Vector3.Distance(transform.position, m_vWaypoints[m_nCurrentWaypoint]);
	}
	
	public void Update()
	{
		if (m_bStopped)
		{
			//We are wandering, but stopped
			
			if (Time.time > m_fNextEventTime)
			{
				m_bStopped = false;
				// Example: a delay of 5 with randomness 1 gives 4 to 6 seconds of movement before
				// stopping.
				m_fNextEventTime = Time.time + AverageStopDelay + UnityEngine.Random.Range(-StopDelayRandomness, StopDelayRandomness);
				
				if(Anim != null)
				{
					Anim.Play();
				}
				
				if(m_CSpriteAnim != null)
				{
					m_CSpriteAnim.Play();
				}
			}
		}
		else
		{
			//We are wandering, and currently moving to the next waypoint
			
			float	fOldDistance = m_fDistanceToNext;
			Vector3 movement = Time.deltaTime * Speed * m_vDirection;
			
			// Compression is applied after normalizing, so the real speed along each axis is Speed
			// scaled by that axis's factor.
			movement.x *= Compression.x;
			movement.y *= Compression.y;

			transform.position += movement;

			CalculateDistance();
			
			//if we are getting farther away from target, we've arrived.
			//we don't just test against values near 0 because it is possible 
			//to have a very wide range of Speed and Time values, and this way
			//settles any tolerance questions
			if (m_fDistanceToNext > fOldDistance)
			{
				m_nCurrentWaypoint++;
				
				if (m_nCurrentWaypoint >= m_vWaypoints.Count)
				{
					// At the end of the route, the wanderer fetches a new route if it lives
					// forever and a provider exists. Otherwise it is destroyed.
					if (LiveForever && WaypointProvider != null)
					{
						m_vWaypoints.Clear();
						m_nCurrentWaypoint = 0;
						WaypointProvider.GetWaypoints(this);
						SetWaypoint();
						
						if(!m_bStopped)
						{
					   		// Setting the time to now makes the stop check below fire on a
					   		// following frame, so the wanderer pauses after each new route.
					   		m_fNextEventTime = UnityEngine.Time.time;
						}
					}
					else
					{
						Destroy(gameObject);
						// Returning here keeps the rest of this frame from touching the object
						// that is being destroyed.
						return;
					}
				}
				else
				{
					SetWaypoint();
				}
			}
			
			// Atan2 measures the angle from +X, and 90 is subtracted so that the object's up axis
			// points along the direction of travel.
			transform.eulerAngles = new Vector3(0, 0, Mathf.Atan2(m_vDirection.y, m_vDirection.x) * Mathf.Rad2Deg - 90);

			if (Time.time > m_fNextEventTime)
			{
				m_bStopped = true;
				m_fNextEventTime = Time.time + AverageStopTime + UnityEngine.Random.Range(-StopTimeRandomness, StopTimeRandomness);
				
				if(Anim != null)
				{
					Anim.Stop();
				}
				
				if(m_CSpriteAnim != null)
				{
					m_CSpriteAnim.Stop();
				}
			}
		}
	}
}
