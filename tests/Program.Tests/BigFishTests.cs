/*
 * Drives the title scene through engine helpers and checks the menu extras tied to BFGLib. It
 * covers the rating teaser reached through a white fade and left by Escape or by its cancel
 * object, and the web pages that only log while there is no connection. It also checks a settings
 * asset that hides the rating button, and a paywalled hotspot that loads the upsell scene until a
 * full-version option is true. Every test begins with Start; ClickOn and Logged are the shared
 * ways to click through the main camera and to search the log.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The Big Fish extras on the title menu and the paywall.</summary>
public class BigFishTests
{
	const string kRate = "Like Empress 3?";

	// The game started at its title with Ann's profile chosen last (and her saved story variables, if given).
	static void Start(string vars = null, System.Action before = null)
	{
		Scene.Fresh();
		Scene.SavedProfile("Ann", vars);
		TitleScene.Register();
		// The hook runs after the title is registered but before the level loads, so a resource it
		// registers, such as a settings asset, is in place when the title is built.
		if (before != null)
			before();
		Application.LoadLevel(TitleScene.kTitle);
		Engine.Run(1f);
	}

	// A click on a world object through the scene's camera, as HybridInput picks it.
	static void ClickOn(string name)
	{
		Scene.Click(GameObject.Find("Main Camera").camera, GameObject.Find(name));
		// The 1.5 s run lets a level change started by the click finish before the caller checks
		// the loaded level.
		Engine.Run(1.5f);
	}

	static bool Logged(string text)
	{
		return Engine.Log.Any(l => l.Contains(text));
	}

	[Fact]
	public void TheTitleMenuOffersTheRatingTeaserAndTheBigFishPages()
	{
		Start();
		Assert.True(Logged("BFGLib: LogMainMenuShown"));
		Engine.ClickControl(kRate);
		Engine.Run(0.3f);
		// Alpha is dropped, so only the fader's tint is compared with white.
		Assert.True(FullscreenFader.Visible);
		Color fade = ((FullscreenFader)Object.FindObjectOfType(typeof(FullscreenFader))).renderer.material.color;
		Assert.Equal(Color.white, new Color(fade.r, fade.g, fade.b));
		Engine.Run(1.5f);
		Assert.Equal("RatingTeaser", Application.loadedLevelName);
		Assert.Equal(new[] { "Rate it Now!" }, Engine.Controls.Where(c => c.Kind == "Button").Select(c => c.Text));
		Assert.StartsWith("Enjoying Empress of the Deep 3?\n", Engine.Controls[0].Text);
		// Escape returns to the title with the rating button still offered; only the cancel object
		// removes it, as the next test shows.
		Engine.Key(KeyCode.Escape);
		Engine.Run(2f);
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.NotNull(Engine.FindControl(kRate));

		Engine.Log.Clear();
		// The log is cleared so the compare is exact: in press order, the first two pages log the
		// same no-connection line and the last three log BFGLib lines.
		foreach (string page in new[] { "Support", "Terms of Use", "Tell a Friend", "Privacy Policy", "More Games" })
			Scene.Press(page);
		Assert.Equal(new[] { "No internet connection found, did not open webpage", "No internet connection found, did not open webpage",
			"BFGLib: LogTellAFriendTapped", "BFGLib: SendFriendTell not shown: no connection",
			"BFGLib: ShowPrivacyPolicy not shown: no connection", "BFGLib: ShowMoreGames not shown: no connection" },
			Engine.Log.Where(l => l.Contains("BFGLib") || l.Contains("internet")));
		Assert.Equal("Title", Application.loadedLevelName);
	}

	[Fact]
	public void TheRateButtonShowsOnlyWithBFGLibOnAndUntilTheTeaserIsCancelled()
	{
		Start(null, () =>
		{
			BFGLibSettings off = ScriptableObject.CreateInstance<BFGLibSettings>();
			Engine.Set(off, "m_enableBFGLib", false);
			Engine.RegisterResource("BFGLibSettings", off);
		});
		Assert.NotNull(Engine.FindControl("Support"));
		Assert.Null(Engine.FindControl(kRate));
		Scene.Press("Options");
		Assert.False(Logged("BFGLib: Log"));

		Start();
		Scene.Press(kRate);
		Engine.Run(1.5f);
		// Cancelling, unlike Escape, logs the cancel and takes the rating button off the title.
		ClickOn("RatingTeaserCancel");
		Assert.True(Logged("BFGLib: LogRateMainMenuCanceled"));
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.NotNull(Engine.FindControl("Support"));
		Assert.Null(Engine.FindControl(kRate));
	}

	[Fact]
	public void ThePaywallSendsThePlayerToTheUpsellUntilTheFullVersionIsSet()
	{
		// The option is made before the scene is registered, so the gate holds this same instance
		// and setting it later changes where the gate leads.
		OptionBool full = ScriptableObject.CreateInstance<OptionBool>();
		Start("2\nlocation\tShore\nhoSeed\t7\n", () => Engine.RegisterScene("Shore", () =>
		{
			GameObject cam = new GameObject("Main Camera", typeof(Camera));
			cam.transform.position = new Vector3(0f, 0f, -10f);
			cam.camera.orthographicSize = 384f;
			new GameObject("Node", typeof(Node));
			GameObject gate = new GameObject("Temple Gate");
			gate.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
			Scene.Add<MoveToNodeThroughPaywall>(gate, "m_nodeName", "Temple", "m_fullVersionOption", full);
		}));
		Scene.Press("Play");
		Engine.Run(1f);
		Assert.Equal("Shore", Application.loadedLevelName);
		ClickOn("Temple Gate");
		Assert.Equal(UpsellScreen.SceneName, Application.loadedLevelName);

		full.Value = true;
		Application.LoadLevel("Shore");
		Engine.Run(1f);
		ClickOn("Temple Gate");
		Assert.Equal("Temple", Application.loadedLevelName);
	}
}
