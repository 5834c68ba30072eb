using UnityEngine;

/// <summary>
/// Keeps its object across scene loads.
/// </summary>
[AddComponentMenu("")]
public class DontDestroyOnLoad : MonoBehaviour
{
	protected void Awake()
	{
		Object.DontDestroyOnLoad(gameObject);
	}
}
