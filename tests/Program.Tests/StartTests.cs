/*
 * xUnit tests that drive the title scene's start and menus. Each test resets the shared engine
 * state with Scene.Fresh, seeds saved profiles, settings or asset files on disk, and starts the
 * title. It then presses buttons, types, clicks and advances engine time. Assertions check the
 * visible controls, the loaded level name, the engine log and the files the game writes. Restart
 * resets again before a second start, so a test can check what the game reads back from the files
 * written by the first run.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The start and its menus, played from the example's title scene.</summary>
public class StartTests
{
	/// <summary>
	/// One second of engine time after starting lets loading and menu layout finish before any test
	/// looks for controls.
	/// </summary>
	static void Start()
	{
		TitleScene.Start();
		Engine.Run(1f);
	}

	// The game started again on the same app-data folder.
	static void Restart(System.Action before = null)
	{
		Scene.Fresh(true);
		// The hook runs after the reset and before the start, so resources it registers
		// (OneProfileOnly) are present when the title reads them.
		if (before != null)
			before();
		Start();
	}

	/// <summary>
	/// Sets the private field m_allowMultipleProfiles to false on a fresh ProfileSettings and
	/// registers it as the "ProfileSettings" resource. The title then shows Continue and New Game
	/// instead of "Not you?".
	/// </summary>
	static void OneProfileOnly()
	{
		ProfileSettings single = ScriptableObject.CreateInstance<ProfileSettings>();
		Engine.Set(single, "m_allowMultipleProfiles", false);
		Engine.RegisterResource("ProfileSettings", single);
	}

	/// <summary>
	/// Keeps the engine's control order, so tests can index the result: the first slider, or the
	/// button just after a profile's name.
	/// </summary>
	static Engine.Control[] All(string kind)
	{
		return Engine.Controls.Where(c => c.Kind == kind).ToArray();
	}

	/// <summary>
	/// Clicks at a horizontal fraction of the rect and at its vertical middle. For a slider with x
	/// = 100 and width = 200, a fraction of 0.25 clicks x = 150, which the settings test expects to
	/// store a volume of 0.25. Half a second of engine time then lets the click take effect.
	/// </summary>
	static void ClickAt(Engine.Control c, float fraction = 0.5f)
	{
		Engine.Click(c.Rect.x + c.Rect.width * fraction, c.Rect.y + c.Rect.height / 2f);
		Engine.Run(0.5f);
	}

	static string Vars(string profile)
	{
		// ProfilesPath is joined to the name with no separator, so this relies on the path ending
		// in one; tests search the raw text for tab-separated entries such as "location\tStart".
		return File.ReadAllText(ProfileManager.ProfilesPath + profile + "/vars.txt");
	}

	[Fact]
	public void StartShowsTheMainMenu()
	{
		Scene.Fresh();
		Scene.SavedProfile("Ann");
		Start();
		foreach (string b in new[] { "Play", "Profiles", "Options", "Exit", "Not you?" })
			Assert.Equal("Button", Engine.FindControl(b).Kind);
		Assert.NotNull(Engine.FindControl("Ann"));
		Assert.Equal("Title", Application.loadedLevelName);
		// No logo files exist in a fresh scene, so the title logs that it found zero.
		Assert.Contains("Found 0 logos to display.", Engine.Log);

		// The start's command loop reads on past commands it cannot take, to the end of its input.
		Scene.Fresh();
		System.Console.SetIn(new StringReader("click 5\nkey Nope\nwait\nscreen\n"));
		Program.Main();
		// Reaching the end of the input is expected to end with a quit request.
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void ALogoShowsUntilAClickSkipsIt()
	{
		Scene.Fresh();
		TitleScene.Register();
		// A placeholder Logo0.png is written under StreamingAssets/Logos, and the environment
		// variable points the game at that folder; only the file's presence matters to the
		// assertions.
		string assets = Path.Combine(Engine.PersistentDataPath, "StreamingAssets");
		Directory.CreateDirectory(Path.Combine(assets, "Logos"));
		File.WriteAllBytes(Path.Combine(assets, "Logos", "Logo0.png"), new byte[8]);
		System.Environment.SetEnvironmentVariable("PROGRAM_STREAMING_ASSETS", assets);
		try
		{
			Application.LoadLevel("Boot");
			Engine.Run(1.5f);
			Assert.Equal("Logos", Application.loadedLevelName);
			Assert.Contains("Playing animation for logo 0", Engine.Log);
			// One click and a single frame are enough to skip the logo straight to Title.
			Engine.Click(512f, 384f);
			Engine.Frame();
			Assert.Equal("Title", Application.loadedLevelName);
		}
		finally
		{
			// Cleared in finally so later tests do not pick up this temporary assets folder.
			System.Environment.SetEnvironmentVariable("PROGRAM_STREAMING_ASSETS", null);
		}
	}

	[Fact]
	public void ProfilesAreCreatedChosenSwitchedDeletedAndRemembered()
	{
		Scene.Fresh();
		Start();
		// Confirming an empty name is rejected with the "different name" message.
		Scene.Press("Ok");
		Assert.NotNull(Engine.FindControl("Please choose a different name."));
		Engine.Type("Ann");
		Engine.Frame();
		// Return confirms the typed name just as Ok does.
		Engine.Key(KeyCode.Return);
		Engine.Run(0.5f);
		Assert.NotNull(Engine.FindControl("Ann"));
		Scene.Press("Not you?");
		Scene.Press("New Profile");
		// "ann" differs from the existing "Ann" only by case and is still rejected.
		Engine.Type("ann");
		Engine.Frame();
		Scene.Press("Ok");
		Assert.NotNull(Engine.FindControl("Please choose a different name."));
		Scene.Press("Cancel");
		Scene.Press("Not you?");
		Scene.Press("New Profile");
		Engine.Type("Bob");
		Engine.Frame();
		Scene.Press("Ok");
		Assert.NotNull(Engine.FindControl("Bob"));
		Scene.Press("Not you?");
		Scene.Press("Ann");
		Assert.NotNull(Engine.FindControl("Ann"));
		Scene.Press("Not you?");
		Engine.Control[] buttons = All("Button");
		// Each profile's delete control is the button right after its name button, so the code
		// clicks the index of "Bob" plus one.
		ClickAt(buttons[System.Array.FindIndex(buttons, b => b.Text == "Bob") + 1]);
		Scene.Press("Yes, delete");
		Assert.Null(Engine.FindControl("Bob"));
		// Only Ann's folder remains on disk after the delete.
		Assert.Equal(new[] { "Ann" }, Directory.GetDirectories(ProfileManager.ProfilesPath).Select(Path.GetFileName));

		// After the restart, Ann is again the current profile, remembered from the first run.
		Restart();
		Assert.Equal("Ann", ProfileManager.CurrentProfile.Name);
		Assert.NotNull(Engine.FindControl("Play"));
	}

	[Fact]
	public void PlayLoadsTheStartSceneAndSavesTheLocationThere()
	{
		Scene.Fresh();
		Scene.SavedProfile("Ann");
		Start();
		Scene.Press("Play");
		Engine.Run(1f);
		Assert.Equal("Start", Application.loadedLevelName);
		// Play records the Start level as the profile's location and clears the menu buttons.
		Assert.Contains("location\tStart", Vars("Ann"));
		Assert.Empty(All("Button"));
	}

	[Fact]
	public void SettingsAreSavedByOkOrOnQuitAndReadAtTheNextStart()
	{
		Scene.Fresh();
		Engine.SetScreenSize(1440, 900);
		Scene.SavedProfile("Ann");
		Start();
		Scene.Press("Options");
		// Clicking the first slider at a quarter of its width gives bgmVolume=0.25 in the file
		// once Ok is pressed.
		ClickAt(All("Slider")[0], 0.25f);
		// Each toggle is clicked once; the saved file then shows both fullscreen and customCursor
		// as False.
		foreach (Engine.Control toggle in All("Toggle"))
			ClickAt(toggle);
		// The version repeat button starts with no text. It shows the product name only after
		// being held, here for 5.5 seconds.
		Engine.Control version = All("RepeatButton")[0];
		Assert.Equal("", version.Text);
		Engine.MouseDown(version.Rect.center.x, version.Rect.center.y);
		Engine.Run(5.5f);
		Engine.MouseUp(version.Rect.center.x, version.Rect.center.y);
		Engine.Run(0.5f);
		Assert.StartsWith(VersionInfo.ProductName, All("RepeatButton")[0].Text);
		Scene.Press("Ok");
		string prefs = File.ReadAllText(GameSettings.SettingsFilePath);
		Assert.Contains("bgmVolume=0.25", prefs);
		Assert.Contains("fullscreen=False", prefs);
		Assert.Contains("customCursor=False", prefs);

		Scene.Press("Options");
		// The third slider is set to half and the dialog is closed with Escape rather than Ok.
		// Exit still writes sfxVolume=0.5 to the file.
		ClickAt(All("Slider")[2], 0.5f);
		Engine.Key(KeyCode.Escape);
		Engine.Run(0.5f);
		Scene.Press("Exit");
		Assert.True(Engine.QuitRequested);
		Assert.Contains("sfxVolume=0.5", File.ReadAllText(GameSettings.SettingsFilePath));

		// The next start reads every value back from the settings file.
		Restart();
		Assert.Equal(0.25f, AudioManager.BGMVolume, 3);
		Assert.Equal(0.5f, AudioManager.SFXVolume, 3);
		Assert.False(Screen.fullScreen);
		Assert.False(CursorManager.UseCustomCursors);
	}

	[Fact]
	public void InGameMenuOpensResumesAndExitsToTitleThroughBlack()
	{
		Scene.Fresh();
		Scene.SavedProfile("Ann");
		Start();
		Scene.Press("Play");
		Engine.Run(1f);
		// A popup without a key is opened; the Escape that follows must not open the in-game menu
		// while it shows.
		PopupMessageDisplay.ShowMessage(ScriptableObject.CreateInstance<PopupMessage>());
		Engine.Run(0.5f);
		Engine.Key(KeyCode.Escape); // not while a popup is open
		Assert.Null(Engine.FindControl("Resume Game"));
		// Clicking away closes the popup, after which Escape opens the menu.
		Engine.Click(100f, 700f);
		Engine.Key(KeyCode.Escape);
		Engine.Run(0.5f);
		Scene.Press("Resume Game");
		Assert.Null(Engine.FindControl("Exit to Title"));
		Engine.Click(984f, 40f); // the MenuButton, top right
		Engine.Run(0.5f);
		int cleanups = 0;
		SystemGUI.OnExitToTitleCleanup += () => cleanups++;
		// The fader shows at once while Start is still loaded. Two seconds later the cleanup
		// handler has run exactly once, Title is loaded, the fader is hidden and the location is
		// saved.
		Engine.ClickControl("Exit to Title");
		Assert.True(FullscreenFader.Visible);
		Assert.Equal("Start", Application.loadedLevelName);
		Engine.Run(2f);
		Assert.Equal(1, cleanups);
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.False(FullscreenFader.Visible);
		Assert.NotNull(Engine.FindControl("Play"));
		Assert.Contains("location\tStart", Vars("Ann"));
	}

	[Fact]
	public void NoticesShowAndGoAway()
	{
		Scene.Fresh();
		Scene.SavedProfile("Ann");
		Start();
		Scene.Press("Options");
		// Turning the first toggle (fullscreen) off at the default screen size leaves only the
		// notice text and its button on screen.
		ClickAt(All("Toggle")[0]);
		Assert.Equal(new[] { "Your current resolution is not supported in windowed mode.", "Go to fullscreen mode" },
			Engine.Controls.Select(c => c.Text));
		Scene.Press("Go to fullscreen mode");
		Assert.True(Screen.fullScreen);
		Scene.Press("Ok");

		// Pushing the unavailableContent state shows a notice, and its Ok returns to the main
		// menu.
		SystemGUI.PushState("unavailableContent");
		Engine.Run(0.5f);
		Scene.Press("Ok");
		Assert.NotNull(Engine.FindControl("Play"));

		// A popup with a key shows that key's text, and a click elsewhere closes it.
		PopupMessage message = ScriptableObject.CreateInstance<PopupMessage>();
		message.key = "The door is locked.";
		PopupMessageDisplay.ShowMessage(message);
		Engine.Run(0.5f);
		Assert.True(PopupMessageDisplay.IsOpen);
		Assert.NotNull(Engine.FindControl("The door is locked."));
		Engine.Click(100f, 700f);
		Engine.Run(0.5f);
		Assert.False(PopupMessageDisplay.IsOpen);
		Assert.Null(Engine.FindControl("The door is locked."));
	}

	[Fact]
	public void ACorruptedProfileIsDroppedWithANotice()
	{
		Scene.Fresh();
		// The profile's vars file holds unreadable content. Play reports the loss, deletes the
		// profile folder, stays on Title and asks for a new name.
		Scene.SavedProfile("Ann", "garbage");
		Start();
		Scene.Press("Play");
		Assert.NotNull(Engine.FindControl("One or more profiles are corrupted. The corrupted profiles have been lost."));
		Scene.Press("Ok");
		Assert.NotNull(Engine.FindControl("What is your Name?"));
		Assert.False(Directory.Exists(ProfileManager.ProfilesPath + "Ann"));
		Assert.Equal("Title", Application.loadedLevelName);
	}

	[Fact]
	public void WithoutALastProfileThePlayerMustChooseOne()
	{
		Scene.Fresh();
		Scene.SavedProfile("Ann");
		Scene.SavedProfile("Bob");
		// Without lastprofile.txt no profile is current, so the chooser opens with no Cancel
		// button.
		File.Delete(Paths.GameAppDataPath + "lastprofile.txt");
		Start();
		Assert.NotNull(Engine.FindControl("Choose a Profile"));
		Assert.Null(Engine.FindControl("Cancel"));
		Scene.Press("Bob");
		Assert.Equal("Bob", ProfileManager.CurrentProfile.Name);
		Assert.NotNull(Engine.FindControl("Play"));
	}

	[Fact]
	public void OneProfileContinuesAtItsLocationOrStartsANewGameOnceConfirmed()
	{
		Scene.Fresh();
		OneProfileOnly();
		// The saved vars place the profile at the Temple level.
		Scene.SavedProfile("Player", "2\nlocation\tTemple\nhoSeed\t7\n");
		Start();
		Assert.Null(Engine.FindControl("Not you?"));
		// New Game asks for confirmation; the first request is dismissed with Escape and the
		// second is refused with No. Continue then loads the saved Temple.
		Scene.Press("New Game");
		Engine.Key(KeyCode.Escape);
		Engine.Run(0.5f);
		Scene.Press("New Game");
		Scene.Press("No");
		Scene.Press("Continue");
		Engine.Run(1f);
		Assert.Equal("Temple", Application.loadedLevelName);

		// OneProfileOnly is passed as the hook so the single-profile setting is registered for the
		// second start.
		Restart(OneProfileOnly);
		Scene.Press("New Game");
		// Confirming New Game loads Start and overwrites the saved location.
		Scene.Press("Yes");
		Engine.Run(1f);
		Assert.Equal("Start", Application.loadedLevelName);
		Assert.Contains("location\tStart", Vars("Player"));
	}
}
