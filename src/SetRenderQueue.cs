/*
 * Sets this object's material render queue to a serialized value on Awake.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Utilities/Set Render Queue")]
public class SetRenderQueue : MonoBehaviour
{
	[SerializeField] private int m_renderDepth;
	void Awake()
	{
		renderer.material.renderQueue = m_renderDepth;
	}
}
