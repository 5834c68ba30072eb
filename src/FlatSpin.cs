using UnityEngine;

public class FlatSpin : MonoBehaviour
{
	public float factor = 1.0f;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.Rotate(new Vector3(0, 0, Time.deltaTime * factor));
	}
}
