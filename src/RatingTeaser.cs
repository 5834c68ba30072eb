/*
 * Shows a rating prompt in its own scene and then returns to the scene that was active before. The
 * return scene and the Showing flag are static, so they outlive the instance that loaded the
 * teaser, while ShowTeaser needs a live instance registered through Awake.
 */
using UnityEngine;

[AddComponentMenu("GUI/RatingTeaser")]
public class RatingTeaser : MonoBehaviour 
{
	protected static RatingTeaser m_instance;

	[Localizable]
	public const string kNotNowText = "Not Now";
	
	[Localizable]
	public const string ktitleScreenRateText = "Like Empress 3?";
	[Localizable]
	public const string kRateText = "Rate it Now!";

	public static void ShowTeaser()
	{
		// The call is skipped when no instance exists, since the teaser scene name is stored on
		// the instance.
		if (m_instance)
		{
			// Record the current node so that StopShowing can load it again.
			ReturnScene = Node.CurrentNode.NodeName;
			// Clear the GUI state stack before leaving the scene.
			SystemGUI.SetStateStack(new string[]{});
			Showing = true;
			SceneLoader.LoadSceneThroughWhite(m_instance.m_teaserScene);
		}
	}

	public static void StopShowing()
	{
		Showing = false;
		SceneLoader.LoadSceneThroughWhite(ReturnScene);
	}

	protected static bool Showing
	{ get; set; }

	protected static string ReturnScene
	{ get; set; }

	public TaggedText m_teaserText;
	public GUISkin m_skin;
	public Rect m_boxRect;
	public string m_teaserScene;

	protected const string kAdapterClass = "com.torreno.primate.BFGLibAdapter";
	protected const string kAdapterMethod = "setCallbackNames";

	protected void Awake()
	{
		// The latest instance to wake replaces any earlier one.
		m_instance = this;
	}

	protected void OnDestroy()
	{
		// Clear the static reference so that ShowTeaser does nothing once the object is gone.
		m_instance = null;
	}

	protected virtual void Update()
	{
		if (Showing)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				StopShowing();
			}
		}
	}

	protected void OnGUI()
	{
		if (!Showing)
		{
			return;
		}

		GUI.skin = m_skin;
		GUI.matrix = Screenx.AdjustedMatrix;

		GUILayout.BeginArea(m_boxRect,GUI.skin.box);

		GUILayout.Label(LocalText.Get(Stringx.InterpretEscapeStrings(m_teaserText.text)));
		GUILayout.FlexibleSpace();

		GUILayout.BeginHorizontal();

		// The button's minimum width is a third of the box width.
		if (GUILayout.Button(LocalText.Get(kRateText),GUILayout.MinWidth(m_boxRect.width/3)))
		{
		}

		GUILayout.EndHorizontal();

		GUILayout.EndArea();
	}

	/// <summary>
	/// Calls ShowTeaser and ignores the string argument.
	/// </summary>
	public void AndroidShowTeaser(string unused)
	{
		ShowTeaser();
	}
}
