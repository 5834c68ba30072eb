using UnityEngine;

/// <summary>
/// The 3D button that skips the running sequences; shown and clickable only while SkipManager has something to skip.
/// </summary>
[AddComponentMenu("GUI/Skip Button")]
public class SkipButton : MonoBehaviour
{
	protected static SkipButton s_instance;

	public static bool IsHovered()
	{
		return s_instance && s_instance.gameObject.activeInHierarchy && HybridInput.LastHovered == s_instance.gameObject;
	}

	protected void Awake()
	{
		s_instance = this;
	}

	protected void Update()
	{
		bool canSkip = SkipManager.CanSkip;
		if (collider) collider.enabled = canSkip;
		if (renderer) renderer.enabled = canSkip;
	}

	protected void OnInputUp()
	{
		SkipManager.Skip();
	}
}
