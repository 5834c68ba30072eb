using UnityEngine;

public class Indicator : MonoBehaviour {
	
	// The speed of rotation, in degrees per second.
	public float rotateFactor;
	
	// The arrow indicator sprite.
	public GameObject arrowGraphic;
	
	// The pip and big bucket glows.
	public GameObject bucketGlow;
	
	public GameObject bigBucketGlow;
	public GameObject pipGlow;
	
	// The bucket currently pointed at.
	private Bucket m_currentBucket;
	
	/// <summary>
	/// Sets up the indicator for its first run.
	/// </summary>
	void Awake () {
		// Start the indicator with its arrow hidden.
		CurrentBucket = null;
	}
	
	/// <summary>
	/// Updates the indicator direction
	/// </summary>
	void Update () {
		// Determine the direction to face, in degrees.
	    Vector3 d = m_currentBucket.transform.position - transform.position;
		float targetAngle = Mathf.Atan2(d.y, d.x)  * Mathf.Rad2Deg -90f;
		
		// The difference between the current and ideal pointing directions.
		float deltaAngle = ShortestAngle(transform.eulerAngles.z, targetAngle);
		
		// Turn on and off the glow as we get close to or move away from the target.
		bucketGlow.SetActive(Mathf.Abs(deltaAngle) < 1f);
		
		// Indicate the angle the player needs to travel (less than 2 degrees).
		pipGlow.SetActive(Mathf.Abs(deltaAngle) < 2f);
		
		// Rotate the indicator sprite.
		transform.Rotate(Vector3.forward*deltaAngle*rotateFactor*Time.deltaTime, Space.Self);
	}
	
	/// <summary>
	/// Calculates the shortest angle between two targets, from -180 to +180.
	/// The direction of the turn is indicated by the direction (positive or 
	/// negative) of the angle.
	/// </summary>
	/// <param name="a">The current angle. </param>
	/// <param name="b">The desired angle. </param>
	/// <returns></returns>
	static public float ShortestAngle(float a, float b) {;
		return WrapAngle(b - a);
	}
	
	/// <summary>
	/// Constrains the angle to [-180, 180].
	/// # Taken and adapted from http://answers.unity3d.com/questions/10926/is-there-a-mathfclamp-for-angles.html #
	/// </summary>
	static public float WrapAngle(float angle) {
		angle %= 360;
		if (angle < -180) 
			angle += 360;
		else if (angle > 180) 
			angle -= 360;
		return angle;
	}
	
	/// <summary>
	/// The target bucket. Setting this bucket will automatically 
	/// update the indicator to point in the appropriate direction.
	/// </summary>
	public Bucket CurrentBucket {
		get {
			return m_currentBucket;
		} set {
            // If we're nullifying the arrow, hide the indicator and its glows.
			if (value == null) {
				m_currentBucket = null;
				gameObject.SetActive(false);
				arrowGraphic.SetActive(false);
				bucketGlow.SetActive(false);
				bigBucketGlow.SetActive(false);
                pipGlow.SetActive(false);
                return;
			}
            // Ensure we can see the arrow going into a new challenge.
			gameObject.SetActive(true);
			arrowGraphic.SetActive(true);
			bucketGlow.SetActive(true);
            bigBucketGlow.SetActive(true);
			// Update the pointing direction.
            GoToBucket(value);
		}
	}
	
	/// <summary>
	/// Sets the angle to point to a given bucket.
	/// </summary>
	/// <param name="b">Bucket.</param>
	private void GoToBucket(Bucket b) {
        m_currentBucket = b;
	}
}
