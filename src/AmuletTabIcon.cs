/*
 * On enable, waits a frame, then sets the icon's visibility from two state flags: hidden until
 * collected, revealed once after a one-second delay with an animation, then shown as the root
 * renderer only.
 */
using UnityEngine;
using System.Collections;

public class AmuletTabIcon : MonoBehaviour
{
	[SerializeField]
	StateBool m_collectionBool;

	[SerializeField]
	StateBool m_sawAppearanceBool;

	bool Show
	{
		set
		{
		renderer.enabled = value;
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
				r.enabled = value;
			}
		}
	}

	IEnumerator _OnEnable()
	{
		yield return 1;

		if (m_collectionBool.Value)
		{
			if (!m_sawAppearanceBool.Value)
			{
				foreach (Renderer r in GetComponentsInChildren<Renderer>())
				{
				r.enabled = false;
			}
				yield return new WaitForSeconds(1);
				foreach (Renderer r in GetComponentsInChildren<Renderer>())
				{
					r.enabled = true;
				}
				animation.Play();

				// Recording the reveal makes later enables skip the delay and animation.
				m_sawAppearanceBool.Value = true;
			}
			else
			{
				foreach (Renderer r in GetComponentsInChildren<Renderer>())
			{
			r.enabled = false;
		}
				// The loop also hides this object's own renderer, so it is turned back on.
				renderer.enabled = true;
			}
		}
		else 
		{
			foreach (Renderer r in GetComponentsInChildren<Renderer>())
			{
				r.enabled = false;
			}
		}
	}

	void OnEnable()
	{
		StartCoroutine(_OnEnable());
	}
}
