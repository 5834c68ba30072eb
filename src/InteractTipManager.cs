/*
 * Keeps one static instance that maps each InteractionType to a prefab entry by its integer value,
 * so the order of m_interactIconPrefabs must follow the enum order.
 */
using UnityEngine;

[RequireComponent(typeof(DontDestroyOnLoad))]
[AddComponentMenu("")]
public class InteractTipManager : MonoBehaviour
{	
	protected static InteractTipManager m_instance;
	public InteractTipInfo[] m_interactIconPrefabs;
	
	public static GameObject SpawnIcon(InteractionType type)
	{
		return GameObject.Instantiate(m_instance.m_interactIconPrefabs[(int)type].gameObject, Vector3.zero, Quaternion.identity) as GameObject;
	}

	public static CustomCursor CursorForInteraction(InteractionType i)
	{
		return m_instance.m_interactIconPrefabs[(int)i].Cursor;
	}
	
	protected void Awake()
	{
		// Only the first instance is used; any later one logs a warning but stays alive.
		if (m_instance == null)
		{
			m_instance = this;
		}
		else
		{
			Debug.LogWarning("Tried to set up multiple InteractTipManagers", this);
		}
	}
}
