using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cameras HybridInput picks through: the enabled cameras that draw to the screen, frontmost (highest depth) first.
/// Cameras that draw into a texture (close-ups) get their input through an InputTransferrer.
/// </summary>
public static class CameraManager
{
	public static ICollection<Camera> InputCameras
	{
		get
		{
			List<Camera> cameras = new List<Camera>(Camera.allCameras);
			cameras.RemoveAll(cam => cam.targetTexture != null);
			cameras.Sort((a, b) => b.depth.CompareTo(a.depth));
			return cameras;
		}
	}
}
