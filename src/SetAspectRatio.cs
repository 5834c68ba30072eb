/*
 * Sets the required camera's aspect ratio to a serialized value once at start.
 */
using UnityEngine;

[RequireComponent(typeof (Camera))]
public class SetAspectRatio : MonoBehaviour 
{
    [SerializeField]
    private float m_aspect;

	void Start ()
    {
        camera.aspect = m_aspect;
	}
}
