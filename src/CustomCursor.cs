using UnityEngine;

/// <summary>
/// Cursor.
/// </summary>
public class CustomCursor : ScriptableObject
{
	/// <summary>
	/// Holds cursor texture data.
	/// </summary>
	[SerializeField]
	protected Texture2D m_texture;
	
	/// <summary>
	/// Holds cursor texture data.
	/// </summary>
	public Texture2D Texture { get { return m_texture; } }

	/// <summary>
	/// Cursors hotspot.
	/// </summary>
	[SerializeField]
	protected Vector2 m_hotspot;

	/// <summary>
	/// Cursors hotspot.
	/// </summary>
	public Vector2 Hotspot { get { return m_hotspot; } }
}
