/*
 * Builds in code the scenes and kept-across-load objects the game expects, then starts it.
 * Register reads the challenge graph, makes the shared state variables and GUI skin, registers a
 * builder for each scene name and creates the prefabs, each registered as a resource under its
 * path. Start calls Register before loading Boot. Add and Module set fields by name through
 * Engine.Set from alternating name and value arguments, and Box, Cam and Prefab place objects on
 * one 1024 by 768 layout.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// The host's part of the start: the scenes and init prefabs that Unity would load from the build, made in code
/// from the game's own classes and registered with the stand-in engine.
/// </summary>
public static class TitleScene
{
	/// <summary>
	/// Used both to register scenes and as field values naming a scene to load, so the two stay
	/// equal.
	/// </summary>
	public const string kTitle = "Title", kStart = "Start", kRatingTeaser = "RatingTeaser";

	/// <summary>Registers the boot, logo, title and start scenes and the init prefabs Node instantiates.</summary>
	public static void Register()
	{
		// One instance of each variable is shared: PlayButton and StateManager get the same
		// location, and StateManager lists both in m_allVars.
		StateString location = Var<StateString>("location");
		StateInt seed = Var<StateInt>("hoSeed");
		// The file is read once, here, and the Title builder captures this TextAsset; a missing
		// file throws before any scene is registered.
		TextAsset graph = new TextAsset(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "ChallengeGraph.txt")));

		InputSettings input = ScriptableObject.CreateInstance<InputSettings>();
		Engine.Set(input, "m_allowCustomCursors", true);
		Engine.RegisterResource("InputSettings", input);

		// Scenes chain through m_nextScene fields: Boot's LocalText names Logos, and the
		// DynamicLogoParade in Logos names the title scene.
		Engine.RegisterScene("Boot", () => { TitleNode(); Add<LocalText>(new GameObject("Boot"), "m_nextScene", "Logos"); });
		Engine.RegisterScene("Logos", () =>
		{
			TitleNode();
			GameObject logo = Box("Logo", 0f, typeof(MeshRenderer));
			logo.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			Animation anim = logo.AddComponent<Animation>();
			anim.clip = new AnimationClip("LogoFade", 3f);
			Add<DynamicLogoParade>(logo, "m_animation", anim, "m_renderer", logo.GetComponent<MeshRenderer>(), "m_nextScene", kTitle);
		});
		Engine.RegisterScene(kTitle, () =>
		{
			Cam("Main Camera");
			TitleNode();
			Add<StaticInit>(new GameObject("StaticInit"), "m_challengeGraph", graph);
			Add<TitleScreenLauncher>(new GameObject("TitleScreen"), "m_delayBeforeMenuAppears", 0.5f);
		});
		// The rating teaser's scene: what the teaser draws over it, and its "Not Now" hotspot below the box.
		Engine.RegisterScene(kRatingTeaser, () =>
		{
			Cam("Main Camera");
			TitleNode();
			GameObject notNow = new GameObject("RatingTeaserCancel", typeof(RatingTeaserCancel));
			// The hotspot is a 200 by 60 box centred 200 units below the origin, spanning -230 to
			// -170 vertically, inside the camera's 384-unit half-height.
			notNow.transform.position = new Vector3(0f, -200f, 0f);
			notNow.AddComponent<BoxCollider>().size = new Vector3(200f, 60f, 0.1f);
		});
		// The first level is content that is not written: its scene holds only its Node.
		Engine.RegisterScene(kStart, () => { Cam("Main Camera"); Add<Node>(new GameObject("Node")); });

		GameObject gui = Prefab("EngineTitleInitPrefabs/SystemGUI");
		GUISkin skin = ScriptableObject.CreateInstance<GUISkin>();
		// These names match the style names WelcomeBox is given below, WelcomeWindow and
		// WelcomeText.
		skin.customStyles = new[] { Style("DeleteButton"), Style("BusinessLabel"), Style("WelcomeWindow"), Style("WelcomeText") };
		GameObject blocker = Box("InputBlocker", 5f);
		blocker.transform.parent = gui.transform;
		Add<SystemGUI>(gui, "m_titleSceneName", kTitle, "m_guiSkin", skin, "m_guiTransitionDuration", 0.2f, "m_inputBlocker", blocker.GetComponent<Collider>());
		SystemGUIMenu main = Module<SystemGUIMenu>(gui, "Main Menu", "m_menuName", "main", "m_area", R(387f, 330f, 250f, 300f));
		SystemGUIMenu ingame = Module<SystemGUIMenu>(gui, "In-game Menu", "m_menuName", "ingame", "m_area", R(387f, 250f, 250f, 300f));
		// drawOrder places each button in its menu; the main menu reads Play 0, Profiles 1,
		// Settings 2, the added buttons 2.1 to 2.7, Quit 3.
		Add<PlayButton>(main.gameObject, "m_menu", On(main, 0f), "m_startScene", kStart, "m_profileLocationVar", location);
		Add<StateChangeButton>(main.gameObject, "m_menu", On(main, 1f), "m_buttonLabel", Text("Profiles"), "m_statePushed", "profiles");
		Add<QuitButton>(main.gameObject, "m_menu", On(main, 3f));
		// The Big Fish buttons, between Options and Exit; "UNLOCK NOW!" draws nothing, its Button being empty.
		System.Type[] bigFish = { typeof(RatingButton), typeof(SupportButton), typeof(TermsOfUseButton), typeof(TellFriendButton),
			typeof(PrivacyPolicyButton), typeof(FreeGamesButton), typeof(PurchaseButton) };
		for (int i = 0; i < bigFish.Length; i++)
			Engine.Set(main.gameObject.AddComponent(bigFish[i]), "m_menu", On(main, 2.1f + i * 0.1f));
		Engine.Set(main.gameObject.GetComponent<PurchaseButton>(), "m_fullVersionOption", ScriptableObject.CreateInstance<OptionBool>());
		Add<ResumeButton>(ingame.gameObject, "m_menu", On(ingame, 0f));
		Add<ToTitleButton>(ingame.gameObject, "m_menu", On(ingame, 2f));
		Add<QuitButton>(ingame.gameObject, "m_menu", On(ingame, 3f));
		// Settings signs up in both menus: at 2 on the main menu, and at 1 in game, between Resume
		// at 0 and To Title at 2.
		Module<SettingsMenu>(gui, "Settings", "m_width", 500f, "m_versionRect", R(0f, 0f, 200f, 40f), "m_menus", new[] { On(main, 2f), On(ingame, 1f) },
			"m_voiceVolumeFeedback", new AudioClip[0], "m_SFXVolumeFeedback", new AudioClip[0]);
		Module<WelcomeBox>(gui, "Welcome", "m_welcomeWindowStyle", "WelcomeWindow", "m_welcomeTextStyle", "WelcomeText", "m_area", R(20f, 20f, 250f, 150f));
		Module<ProfileMenu>(gui, "Profiles", "m_profilesWidth", 400f, "m_maxProfiles", 6);
		Module<ProfileCreateWindow>(gui, "New Profile", "m_newProfileWidth", 400f, "m_maxNameLength", 16);
		Module<ProfileDeleteWindow>(gui, "Delete Profile", "m_width", 400f);
		Module<ConfirmNewGameWindow>(gui, "New Game", "m_width", 400f);
		Module<CorruptProfileWindow>(gui, "Corrupt Profile", "m_width", 400f);
		Module<UnavailableContentWindow>(gui, "Unavailable Content", "m_width", 400f);

		Add<HybridInput>(Prefab("EngineTitleInitPrefabs/HybridInput"));
		// CameraManager.InputCameras sorts by descending depth, so depth 1 lists this camera ahead
		// of cameras at lower depth.
		Cam("EngineTitleInitPrefabs/InputCamera").depth = 1f;
		Add<FullscreenFader>(Prefab("EngineTitleInitPrefabs/FullscreenFader")).renderer.sharedMaterial = new Material((Shader)null);
		GameObject lockout = Box("EngineTitleInitPrefabs/SkippableLockout", 8f);
		lockout.layer = (int)Layers.IgnoreRaycast;
		Add<SkippableLockout>(lockout);

		GameObject popup = Box("EngineTitleInitPrefabs/PopupMessageDisplay", 7f);
		GameObject more = new GameObject("ContinueText", typeof(TextMesh), typeof(MeshRenderer));
		more.transform.parent = popup.transform;
		// The OnGUITextImage is made first, as an argument, so the text field holds it; its rect
		// is centred across 1024 pixels, 262 + 500 + 262.
		Add<PopupMessageDisplay>(popup, "text", Add<OnGUITextImage>(popup, "m_rect", new Rect(262f, 284f, 500f, 200f)),
			"m_backdropSprite", popup.AddComponent<Sprite>(), "m_continueText", more.GetComponent<TextMesh>(), "m_emitters", new ParticleEmitter[0]);

		// The doubled backslash leaves a literal backslash and n in the text, not a line break;
		// the box, 312 + 400 + 312, is centred across 1024 and uses the GUI skin.
		Add<RatingTeaser>(Prefab("TitleInitPrefabs/RatingTeaser"), "m_teaserText", Text("Enjoying Empress of the Deep 3?\\nPlease rate it!"),
			"m_skin", skin, "m_boxRect", new Rect(312f, 200f, 400f, 250f), "m_teaserScene", kRatingTeaser);
		Add<SaveGameSettingsOnExit>(Prefab("PlatformTitleInitPrefabs/SaveGameSettingsOnExit"));
		Add<StateManager>(Prefab("TitleInitPrefabs/StateManager"), "m_allVars", new StateVariable[] { location, seed },
			"m_profileLocationVar", location, "m_profileHOSeedVar", seed);

		// The in-game menu's button, top right on the game GUI.
		GameObject menuButton = Prefab("GameInitPrefabs/MenuButton");
		// At 472, 344 with an 80 by 80 box, the button spans x 432 to 512 and y 304 to 384, the
		// top right of a 1024 by 768 view centred on the origin.
		menuButton.transform.position = new Vector3(472f, 344f, -1f);
		menuButton.AddComponent<BoxCollider>().size = new Vector3(80f, 80f, 0.1f);
		menuButton.AddComponent<Button3D>();
		menuButton.AddComponent<MenuButton>();
	}

	/// <summary>Starts the game at its boot scene, as the player's build would; it goes on through the logos to the title.</summary>
	public static void Start()
	{
		// Register must come first, since Boot is only known once its builder is registered.
		Register();
		Application.LoadLevel("Boot");
		Engine.Frame();
	}

	static void TitleNode()
	{
		Add<Node>(new GameObject("Node"), "m_titleInitOnly", true, "m_saveOnArrival", false, "m_sceneHasGUI", false);
	}

	static T Add<T>(GameObject go, params object[] fields) where T : Component
	{
		T c = go.AddComponent<T>();
		// Fields are name, value pairs: ("m_width", 400f) sets m_width to 400; an odd count makes
		// fields[i + 1] throw IndexOutOfRangeException.
		for (int i = 0; i < fields.Length; i += 2)
			Engine.Set(c, (string)fields[i], fields[i + 1]);
		return c;
	}

	static T Module<T>(GameObject gui, string name, params object[] fields) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = gui.transform;
		return Add<T>(go, fields);
	}

	// A prefab kept across loads, registered under its Resources path.
	static GameObject Prefab(string path)
	{
		// The object is named after the text following the first slash:
		// "EngineTitleInitPrefabs/HybridInput" gives HybridInput, and with no slash IndexOf gives
		// -1, so the whole path is kept.
		GameObject go = Engine.Prefab(path.Substring(path.IndexOf('/') + 1));
		go.AddComponent<DontDestroyOnLoad>();
		Engine.RegisterResource(path, go);
		return go;
	}

	static Camera Cam(string name)
	{
		GameObject go = name.Contains("/") ? Prefab(name) : new GameObject(name);
		go.transform.position = new Vector3(0f, 0f, -10f);
		Camera cam = go.AddComponent<Camera>();
		cam.orthographicSize = 384f;
		return cam;
	}

	// A screen-sized collider at the given distance in front of the scene (cameras stand at z = -10).
	static GameObject Box(string name, float front, params System.Type[] parts)
	{
		// For a plain name the constructor already adds parts; the loop adds only the ones a
		// prefab lacks.
		GameObject go = name.Contains("/") ? Prefab(name) : new GameObject(name, parts);
		foreach (System.Type t in parts)
			if (go.GetComponent(t) == null)
				go.AddComponent(t);
		// front counts toward the cameras at z = -10: the blocker at 5 sits at z = -5, the popup
		// at -7, the lockout at -8, the logo at 0.
		go.transform.position = new Vector3(0f, 0f, -front);
		go.AddComponent<BoxCollider>().size = new Vector3(1024f, 768f, 0.1f);
		return go;
	}

	static T Var<T>(string name) where T : StateVariable
	{
		T v = ScriptableObject.CreateInstance<T>();
		v.name = name;
		return v;
	}

	static GUIStyle Style(string name)
	{
		return new GUIStyle { name = name };
	}

	static ScriptableRect R(float x, float y, float w, float h)
	{
		ScriptableRect r = ScriptableObject.CreateInstance<ScriptableRect>();
		r.x = x; r.y = y; r.width = w; r.height = h;
		return r;
	}

	static TaggedText Text(string text)
	{
		TaggedText t = ScriptableObject.CreateInstance<TaggedText>();
		t.text = text;
		return t;
	}

	static SystemGUIMenuSignup On(SystemGUIMenu menu, float order)
	{
		return new SystemGUIMenuSignup { menu = menu, drawOrder = order };
	}
}
