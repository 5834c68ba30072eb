using UnityEngine;

/// <summary>
/// Has custom cursor.
/// Activates a custom CustomCursor as a default cursor.
/// </summary>
[AddComponentMenu("GUI/Has Custom Cursor")]
public class HasCustomCursor : MonoBehaviour, IHasCustomCursor
{
	/// <summary>
	/// CustomCursor that will be set once we're rolled over.
	/// </summary>
	[SerializeField]
	protected CustomCursor m_cursor = null;

	/// <summary>
	/// CustomCursor that will be set once we're rolled over.
	/// </summary>
	public CustomCursor Cursor { get { return m_cursor; } }
}
