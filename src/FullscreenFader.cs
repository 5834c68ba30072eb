using System.Collections;
using UnityEngine;

/// <summary>
/// Fullscreen fader is, rather according the the name, responsible for fading to/from black/white.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
[AddComponentMenu("")]
public class FullscreenFader : MonoBehaviour
{
	/// <summary>
	/// Fading time to black and from black.
	/// </summary>
	public const float s_blackFadingTime = 0.4f;

	/// <summary>
	/// Fading time to white.
	/// </summary>
	public const float s_whiteFadingTime = 0.4f;

	/// <summary>
	/// Keeping one instance of fader (singleton really).
	/// </summary>
	protected static FullscreenFader s_instance;

	/// <summary>
	/// Current ID so that we can cancel & restart the fade process.
	/// </summary>
	protected int m_currentCoroutineId;

	/// <summary>
	/// Get visibility state of the fader.
	/// </summary>
	public static bool Visible
	{
		get
		{
			if (s_instance == null)
			{
				Debug.LogError("FullscreenFader has no instance.");
				return false;
			}

			return s_instance.renderer.enabled;
		}
	}

	/// <summary>
	/// Fades the screen to black. Clears texture.
	/// </summary>
	/// <returns></returns>
	public static Coroutine FadeToBlack()
	{
		if (s_instance == null)
		{
			Debug.LogError("FullscreenFader has no instance.");
			return null;
		}

		return s_instance.StartCoroutine(s_instance.Fade(1.0f, s_blackFadingTime, Color.black));
	}

	/// <summary>
	/// Fades the screen from black to nothing.
	/// </summary>
	public static Coroutine FadeFromBlack()
	{
		if (s_instance == null)
		{
			Debug.LogError("FullscreenFader has no instance.");
			return null;
		}

		return s_instance.StartCoroutine(s_instance.Fade(0.0f, s_blackFadingTime, Color.black));
	}
	
	/// <summary>
	/// Fades the screen to white. Clears texture.
	/// </summary>
	/// <returns></returns>
	public static Coroutine FadeToWhite()
	{
		if (s_instance == null)
		{
			Debug.LogError("FullscreenFader has no instance.");
			return null;
		}

		return s_instance.StartCoroutine(s_instance.Fade(1.0f, s_blackFadingTime, Color.white));
	}

	/// <summary>
	/// Fades the screen from white to nothing.
	/// </summary>
	public static Coroutine FadeFromWhite()
	{
		if (s_instance == null)
		{
			Debug.LogError("FullscreenFader has no instance.");
			return null;
		}

		return s_instance.StartCoroutine(s_instance.Fade(0.0f, 1.0f, Color.white));
	}

	/// <summary>
	/// Fades from current color to color/alpha specified.
	/// </summary>
	/// <param name="endAlpha"></param> Destination alpha
	/// <param name="duration"></param> Time it will take to reach destination
	/// <param name="colour"></param> Destination colour
	/// <returns></returns>
	public static Coroutine FadeCustom(float endAlpha, float duration, Color colour)
	{
		if (s_instance == null)
		{
			Debug.LogError("FullscreenFader has no instance.");
			return null;
		}

		return s_instance.StartCoroutine(s_instance.Fade(endAlpha, duration, colour));
	}

	/// <summary>
	/// Gets ID number for new coroutine and increments the ID pool.
	/// </summary>
	/// <returns></returns>
	protected int GetNewCoroutineID()
	{
		return ++m_currentCoroutineId;
	}

	/// <summary>
	/// Get current coroutine ID.
	/// </summary>
	protected int CurrentCoroutineID
	{
		get
		{
			return m_currentCoroutineId;
		}
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected void Awake()
	{
		if (s_instance != null)
		{
			Debug.LogWarning("Multiple instances of FullscreenFader.");
			return;
		}

		s_instance = this;

		// Set up the renderer we'll use to display fading.
		DontDestroyOnLoad(renderer.material);
		renderer.material.color = Color.clear;
		renderer.enabled = false;
	}

	/// <summary>
	/// Fade to given opacity.
	/// </summary>
	/// <param name="destAlpha"></param> Destination opacity
	/// <param name="overTime"></param> Fade time
	/// <param name="destColour"></param> Destination colour
	/// <returns></returns>
	protected IEnumerator Fade(float destAlpha, float overTime, Color destColour)
	{
		int id = GetNewCoroutineID();

		// Enable the renderer so we can see the fade effect.
		renderer.enabled = true;
		
		// Set up some start+end variables we'll need.
		Color startColor = renderer.material.color;
		Color endColor = destColour;

		// This is in case the process gets interrupted while we're bright.
		if (startColor.a == 0.0f)
		{
			startColor = endColor;
			startColor.a = 0.0f;
		}

		endColor.a = destAlpha;

		// Fade.
		for (float t = 0.0f; t < overTime; t += Time.smoothDeltaTime)
		{
			renderer.material.color = Color.Lerp(startColor, endColor, Mathf.SmoothStep(0.0f, 1.0f, t / overTime));
			yield return 1;

			// Check if we're still the current coroutine
			if (id != CurrentCoroutineID)
			{
				yield break;
			}
		}

		renderer.material.color = endColor;

		// Hide the renderer once fully transparent.
		if (destAlpha == 0.0f)
		{
			renderer.enabled = false;
		}
	}
}
