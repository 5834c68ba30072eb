using UnityEngine;

[AddComponentMenu("")] // No menu because we only want to do this via. the tip manager
public class InteractTipInfo : MonoBehaviour 
{
	[SerializeField]
	protected CustomCursor m_cursor;

	public CustomCursor Cursor { get { return m_cursor; } }
}
