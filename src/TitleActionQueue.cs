/*
 * Keeps the most recently awakened instance in a static field so Go can start its action queue
 * from anywhere, and logs an error when there is none.
 */
using UnityEngine;

[AddComponentMenu("")]
public class TitleActionQueue : MonoBehaviour
{
	protected static TitleActionQueue m_instance;

	public ActionQueue m_actionQueue;

	public static void Go()
	{
		if(!m_instance)
		{
			Debug.LogError("Not in the title scene / no instance");
			return;
		}
		m_instance.m_actionQueue.StartActionQueue();
	}

	void Awake()
	{
		m_instance = this;
	}
}
