using UnityEngine;

/// <summary>
/// A script to set up and store a 3D camera with correct aspect ratio.
/// Must be attached to a GameObject with a camera component
/// </summary>
[AddComponentMenu("Rendering/3D Camera")]
public class Camera3D : MonoBehaviour
{
	protected Camera camera3D;

	protected void Awake()
	{
		camera3D = camera;
	}

	protected void LateUpdate()
	{
		if (!Screenx.ScreenLetterboxed)
		{
			var normalScreen = Screenx.NormalScreen;
			var uiRect = camera.rect;
			camera3D.aspect = normalScreen.width * uiRect.width / (normalScreen.height * uiRect.height);
		}
	}
}
