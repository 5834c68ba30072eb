using UnityEngine;

/// <summary>
/// Layer switching. Each place an object can be (the scene, an open close-up, a shut close-up) has a layer that
/// takes input and an "ignore" layer that does not; GetDefault/GetIgnore keep an object in its place.
/// </summary>
public static class Layer
{
	public static void SetLayerRecursive(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
			SetLayerRecursive(child.gameObject, layer);
	}

	public static int GetDefault(GameObject go)
	{
		return DefaultOf(go.layer);
	}

	public static int GetIgnore(GameObject go)
	{
		switch (DefaultOf(go.layer))
		{
			case (int)Layers.Zoomup: return (int)Layers.ZoomupIgnore;
			case (int)Layers.InactiveZoomup: return (int)Layers.InactiveZoomupIgnore;
			default: return (int)Layers.IgnoreRaycast;
		}
	}

	/// <summary>Whether the object is in what the player is looking at: the open close-up if there is one, else the scene.</summary>
	public static bool IsActiveLayer(GameObject go)
	{
		if (Zoomup.Current != null)
			return IsActiveZoomupLayer(go);
		return DefaultOf(go.layer) == (int)Layers.Default;
	}

	public static bool IsActiveZoomupLayer(GameObject go)
	{
		return DefaultOf(go.layer) == (int)Layers.Zoomup;
	}

	public static bool IsInputLayer(GameObject go)
	{
		return IsInputLayer(go.layer);
	}

	/// <summary>Whether raycasts can hit objects on this layer.</summary>
	public static bool IsInputLayer(int layer)
	{
		return layer == (int)Layers.Default || layer == (int)Layers.Zoomup;
	}

	/// <summary>The raycast mask of a camera on the given layer: the input layer of its place.</summary>
	public static int Mask(int layer)
	{
		return 1 << DefaultOf(layer);
	}

	static int DefaultOf(int layer)
	{
		switch (layer)
		{
			case (int)Layers.Zoomup:
			case (int)Layers.ZoomupIgnore:
				return (int)Layers.Zoomup;
			case (int)Layers.InactiveZoomup:
			case (int)Layers.InactiveZoomupIgnore:
				return (int)Layers.InactiveZoomup;
			default:
				return (int)Layers.Default;
		}
	}
}
