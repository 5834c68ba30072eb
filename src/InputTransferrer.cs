using UnityEngine;

/// <summary>
/// Sits on the quad that shows a camera's render texture (a close-up's window). Input that hits the quad is
/// passed on to that camera, at the point of its view that the quad shows there.
/// </summary>
[AddComponentMenu("Zoomup/Input Transferrer")]
public class InputTransferrer : MonoBehaviour
{
	public Camera m_targetCamera;

	public void Rethrow(Vector3 worldPosition, int phaseFlags)
	{
		// The quad spans -0.5..0.5 locally, the target camera's viewport 0..1.
		Vector3 viewport = transform.InverseTransformPoint(worldPosition) + new Vector3(0.5f, 0.5f, 0.0f);
		viewport.z = m_targetCamera.nearClipPlane;
		Vector3 screen = m_targetCamera.WorldToScreenPoint(m_targetCamera.ViewportToWorldPoint(viewport));
		HybridInput.ProcessInput(phaseFlags, screen, new Camera[] { m_targetCamera });
	}
}
