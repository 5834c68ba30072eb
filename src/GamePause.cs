/*
 * Shows the listed renderers while the application is paused and hides them again on resume.
 */
using UnityEngine;




public class GamePause : MonoBehaviour
{
    [SerializeField] protected Renderer[] m_renderers;



	private void OnApplicationPause(bool pause)
	{
        for (int i = 0; i < m_renderers.Length; i++)
            m_renderers[i].enabled = pause;
    }
}
