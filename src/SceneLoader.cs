using UnityEngine;
using System.Collections;

/// <summary>
/// Loads a node behind a fullscreen fade: fades out to black or white, loads the node, fades back in.
/// Input is locked out (SkippableLockout) from the start of the fade until the load.
/// </summary>
public static class SceneLoader
{
	public static void LoadSceneThroughBlack(string scene)
	{
		Load(scene, false);
	}

	public static void LoadSceneThroughWhite(string scene)
	{
		Load(scene, true);
	}

	private static void Load(string scene, bool white)
	{
		GameObject loaderObject = new GameObject("SceneLoader " + scene);
		Object.DontDestroyOnLoad(loaderObject);
		Loader loader = loaderObject.AddComponent<Loader>();
		loader.StartCoroutine(loader.LoadThroughFade(scene, white));
	}

	private class Loader : MonoBehaviour
	{
		public IEnumerator LoadThroughFade(string scene, bool white)
		{
			SkippableLockout.Add();
			yield return white ? FullscreenFader.FadeToWhite() : FullscreenFader.FadeToBlack();
			Node.LoadNode(scene);
			SkippableLockout.Subtract();
			yield return white ? FullscreenFader.FadeFromWhite() : FullscreenFader.FadeFromBlack();
			Destroy(gameObject);
		}
	}
}
