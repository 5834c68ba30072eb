using UnityEngine;

// put this on gui items
/// <summary>
/// Game GUI item.
/// </summary>
[AddComponentMenu("GUI/GUI Item")]
public class GameGUIItem : MonoBehaviour
{
	/// <summary>
	/// renderer
	/// </summary>
	private Renderer m_renderer;

	/// <summary>
	/// An OnGUI instance attached.
	/// </summary>
	private OnGUIText m_onGUIText;

	/// <summary>
	/// Awakes.
	/// </summary>
	protected virtual void Awake()
	{
		m_renderer = renderer;
		m_onGUIText = GetComponent<OnGUIText>();
	}

	/// <summary>
	/// Update the current renderer
	/// </summary>
	protected virtual void Update()
	{
		// The renderer is written only when it differs from the manager's state.
		if (m_renderer && m_renderer.enabled != GameGUIManager.Visible)
			m_renderer.enabled = GameGUIManager.Visible;

		if (m_onGUIText)
			m_onGUIText.Visible = GameGUIManager.Visible && !FullscreenFader.Visible;

		// The IgnoreRaycast layer lets raycasts pass through this item while the GUI is not
		// interactive.
		if (GameGUIManager.Interactive && gameObject.layer != (int)Layers.Default)
		{
			gameObject.layer = (int)Layers.Default;
		}
		else if (!GameGUIManager.Interactive && gameObject.layer != (int)Layers.IgnoreRaycast)
		{
			gameObject.layer = (int)Layers.IgnoreRaycast;
		}
	}
}
