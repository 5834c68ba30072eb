using UnityEngine;

/// <summary>
/// Spins an object on the Z axis.
/// </summary>
[AddComponentMenu("Effects/Spin on Z")]
public class SpinZ : MonoBehaviour
{
    public float m_spinRate;

    protected void Update()
    {
        transform.localEulerAngles += Vector3.forward * m_spinRate * Time.deltaTime;
    }
}
