/*
 * Loads a PNG or JPG from the Localization folder under the streaming-assets path, preferring a
 * file with the current language appended to the name, and puts it on this object's renderer
 * material. Awake loads and assigns the texture, and OnDestroy destroys it again, because the
 * texture is created at runtime by this component.
 */
using UnityEngine;
using System.IO;

[AddComponentMenu("Scripts/LocalizedImage")]
public class LocalizedImage : MonoBehaviour
{
	private Texture2D m_texture;

	// Get a localized (and alternately formatted) image file from the localizations folder.
	public static Texture2D GetLocalizedTexture(string imageName)
	{
		// Candidates are tried in this order: language PNG, language JPG, plain PNG, plain JPG.
		// The first file that exists wins, so a language-specific image overrides the shared one.
		string[] fileNames = { imageName + LocalText.CurrentLanguage + ".png",
							   imageName + LocalText.CurrentLanguage + ".jpg",
							   imageName + ".png",
							   imageName + ".jpg" };
		
		for(int i = 0; i < fileNames.Length; i++)
		{
			string path = Path.Combine(Path.Combine(Paths.StreamingAssetsPath, "Localization"), fileNames[i]);
			if(File.Exists(path))
			{
				// The 2x2 size is only a placeholder, because LoadImage resizes the texture to the
				// decoded image's dimensions.
				Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
				texture.LoadImage(File.ReadAllBytes(path));
				texture.wrapMode = TextureWrapMode.Clamp;
				return texture;
			}
		}
		
		// Null when none of the four files exist, and Awake logs a warning for that case.
		return null;
	}

	protected void Awake()
	{
		m_texture = GetLocalizedTexture(m_imageName);
		renderer.material.mainTexture = m_texture;
		if(m_texture == null)
		{
			Debug.LogWarning(name + " could not find localized image " + m_imageName, this);
		}
	}

	protected void OnDestroy()
	{
		if(m_texture)
		{
			Destroy(m_texture);
		}
	}

	[SerializeField] protected string m_imageName = "Example";
}
