/*
 * Loads numbered PNG logos from the streaming-assets folder, shows each on a renderer for one play
 * of an animation clip, then loads the next scene. Start first checks the animation, clip,
 * renderer and material, and goes straight to the next scene if any is missing. Input skips ahead
 * at any time. GoToNextScene hides the renderer and destroys the loaded textures before loading
 * the node.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A variant on LogoParade that loads the logos dynamically at runtime from the user-data
/// folder. Run first before Splash_Screen to display custom logos on startup.
/// </summary>

[AddComponentMenu("Utilities/Logo Parade")]
public class DynamicLogoParade : MonoBehaviour
{
    protected const string kLogoPrefix = "Logos/Logo";
    protected const string kLogoExtension = ".png";

    [SerializeField]
    protected Animation m_animation;
    [SerializeField]
    protected Renderer m_renderer;

    [SerializeField]
    protected string m_nextScene;

    protected List<Texture2D> m_logos;

    protected string GetLogoPath(int index)
    {
        return Path.Combine(Paths.StreamingAssetsPath, kLogoPrefix + index + kLogoExtension);
    }

    protected IEnumerator Start()
    {
        if (!m_animation)
        {
            Debug.LogError("Missing animation; skipping logo parade");
            GoToNextScene();
            yield break;
        }

        if (!m_animation.clip)
        {
            Debug.LogError("Missing animation clip; skipping logo parade");
            GoToNextScene();
            yield break;
        }

        if (!m_renderer)
        {
            Debug.LogError("Missing renderer; skipping logo parade");
            GoToNextScene();
            yield break;
        }

        if (!m_renderer.material)
        {
            Debug.LogError("Missing renderer material; skipping logo parade");
            GoToNextScene();
            yield break;
        }

        m_logos = new List<Texture2D>();

        var index = 0;

        // Probes Logo0.png, Logo1.png and so on, stopping at the first index whose file does not
        // exist, so logos after a gap in the numbering are never loaded.
        while (true)
        {
            var logoPath = GetLogoPath(index);
            Debug.Log(logoPath);
            if (!File.Exists(logoPath))
            {
                break;
            }

            Debug.Log("Loading logo: " + logoPath);

            try
            {
                // The 2x2 size is only a starting size; LoadImage replaces it with the image's own
                // size, and Apply with true as its second argument drops the CPU-side copy after
                // upload.
                var texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                texture.LoadImage(File.ReadAllBytes(logoPath));
                texture.Apply(false, true);
                m_logos.Add(texture);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString());
            }

            index += 1;
        }

        Debug.Log("Found " + m_logos.Count + " logos to display.");
        for (var i = 0; i < m_logos.Count; i++)
        {
            var tex = m_logos[i];
            m_renderer.material.mainTexture = tex;
            Debug.Log("Playing animation for logo " + i);
            m_animation.Play();
            // Waits one clip length per logo, then rewinds so the next logo's play starts from the
            // beginning.
            yield return new WaitForSeconds(m_animation.clip.length);
            m_animation.Rewind();
        }
        Debug.Log("Going to next scene.");
        GoToNextScene();
    }

    protected void OnInputUp()
    {
        GoToNextScene();
    }

    protected void GoToNextScene()
    {
        if (m_renderer)
        {
            m_renderer.enabled = false;
        }

        if (m_logos != null)
        {
            for (var i = 0; i < m_logos.Count; ++i)
            {
                Object.Destroy(m_logos[i]);
            }
        }

        Node.LoadNode(m_nextScene);
    }
}
