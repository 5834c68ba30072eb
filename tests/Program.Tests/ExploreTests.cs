/*
 * Builds small scenes from code through engine and scene helpers and checks exploration end to
 * end. It covers nodes, moves with their sounds, close-ups, the back button, locked and skippable
 * queues, queue steps, the book's map, the node-complete badge, looks driven by meta state, hover
 * cursors and tips, and saved story variables. Each test calls Scene.Fresh, registers the init
 * prefabs through GamePrefabs and any others it needs, and registers scene builders that run when
 * a level loads. It then calls Load and drives the node with clicks, mouse moves and timed runs.
 * Cam stores the scene camera in s_cam, which later clicks use, so every builder calls Cam before
 * the test clicks.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Exploring a scene: nodes, travel, map, hotspots and sequences, meta states, close-ups, tips, story state.</summary>
public class ExploreTests
{
	/// <summary>
	/// Camera of the scene built most recently; Cam sets it inside each scene builder, and Closeup
	/// and every click read it, so it is stale for a scene that builds no camera.
	/// </summary>
	static Camera s_cam;

	// The game's init prefabs (Resources "GameInitPrefabs"): story state and input, the fader, the lockout and the skip button.
	static GameObject GamePrefabs(params StateVariable[] vars)
	{
		GameObject g = Engine.Prefab("Game");
		g.AddComponent<DontDestroyOnLoad>();
		Scene.States(g, vars);
		g.AddComponent<HybridInput>();
		Engine.RegisterResource("GameInitPrefabs/Game", g);
		GameObject fader = Engine.Prefab("Fader");
		fader.AddComponent<DontDestroyOnLoad>();
		fader.AddComponent<FullscreenFader>().renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		Engine.RegisterResource("GameInitPrefabs/Fader", fader);
		GameObject lockout = Engine.Prefab("Lockout");
		// The lockout lies on the ignore-raycast layer at z -5, with a 2000-unit box that covers
		// the whole 768-unit-high view in front of the scene's spots at z 0.
		lockout.layer = (int)Layers.IgnoreRaycast;
		lockout.transform.position = new Vector3(0, 0, -5);
		Scene.Add<BoxCollider>(lockout, "size", new Vector3(2000, 2000, 1));
		lockout.AddComponent<DontDestroyOnLoad>();
		lockout.AddComponent<SkippableLockout>();
		Engine.RegisterResource("GameInitPrefabs/Lockout", lockout);
		// The Game prefab is returned so a caller can reach its HybridInput, as the cursor test
		// does to set the default cursor.
		return g;
	}

	// A scene's camera: orthographic, one world unit a pixel, looking down +z.
	static Camera Cam()
	{
		// Size 384 gives a view 768 units tall around the origin, so y runs from -384 to 384; the
		// back button at y -330 and the book's close button at y 330 both fall inside it.
		return s_cam = Scene.CameraAt(new Vector3(0, 0, -10), "orthographicSize", 384f);
	}

	static GameObject Spot(string name, float x, float y, GameObject parent = null)
	{
		return Scene.Box(name, x, y, 100, parent);
	}

	static MetaStateInfo[] States(params StateVariableChecker[][] checks)
	{
		// State 0 has no checks, and each given check array becomes state i + 1, so States()
		// yields one state with id 0 and States(a, b) yields ids 0, 1 and 2.
		MetaStateInfo[] states = new MetaStateInfo[checks.Length + 1];
		for (int i = 0; i < states.Length; i++)
			states[i] = new MetaStateInfo(null) { id = i, checks = i == 0 ? new StateVariableChecker[0] : checks[i - 1] };
		return states;
	}

	static ActionQueue Queue(string name, params object[] fields)
	{
		ActionQueue q = Scene.Add<ActionQueue>(name, fields);
		// The queue starts with no actions, and Step appends to it one at a time.
		q.m_actions = new ActionQueueElement[0];
		return q;
	}

	static T Step<T>(ActionQueue q, params object[] fields) where T : Action
	{
		T a = Scene.Add<T>(q.gameObject, fields);
		// The array is rebuilt on each append, so steps keep the order in which they were added,
		// and that is the order the tests expect them to run in.
		List<ActionQueueElement> list = new List<ActionQueueElement>(q.m_actions) { a };
		q.m_actions = list.ToArray();
		return a;
	}

	// A hotspot that starts a queue when clicked (one meta state unless the caller gives its own).
	static ClickLauncher Launcher(GameObject spot, params ActionQueue[] perState)
	{
		// A single-state MetaState is added only when the spot has none, so a caller that set up
		// its own states first keeps them, as the gate test does with three.
		if (spot.GetComponent<MetaState>() == null)
			Scene.Add<MetaState>(spot, "m_states", States());
		LaunchInfo[] info = new LaunchInfo[perState.Length];
		for (int i = 0; i < info.Length; i++)
			info[i] = new LaunchInfo { msiID = i, actionQueue = perState[i] };
		return Scene.Add<ClickLauncher>(spot, "m_queues", info);
	}

	static void Load(string node)
	{
		Application.LoadLevel(node);
		// Two frames are run after the load, and the arrival tests assert on location, save and
		// sounds right after Load returns, with no timed run.
		Engine.Frame();
		Engine.Frame();
	}

	static string Saved(string file)
	{
		// Reads the Test profile's file as name plus .txt; the callers look for a substring,
		// because other variables' lines surround the one checked.
		return File.ReadAllText(Path.Combine(ProfileManager.ProfilesPath, "Test", file + ".txt"));
	}

	[Fact]
	public void ArrivingAtANodeSetsTheLocationSavesPlaysItsSoundPromptsAndMarksItVisited()
	{
		Scene.Fresh();
		StateBool visited = Scene.Var<StateBool>("visited Harbour");
		GamePrefabs(visited);
		AudioClip music = new AudioClip("harbour", 60f), waves = new AudioClip("waves", 60f);
		GameObject gull = null;
		// The builder runs when the level loads and fills in gull for the asserts after Load.
		Engine.RegisterScene("Harbour", () =>
		{
			Cam();
			gull = new GameObject("Gull");
			// The gull starts inactive, so its being active after Load shows that the Greeting
			// queue of the node's first responder ran on arrival.
			gull.SetActive(false);
			ActionQueue greet = Scene.ShowQueue("Greeting", gull);
			PromptableLauncher first = Scene.Add<PromptableLauncher>("Greeter", "m_queues", new[] { new LaunchInfo { actionQueue = greet } });
			Scene.Add<MetaState>(first.gameObject, "m_states", States());
			Scene.Add<Node>("Node", "m_BGM", music, "m_ambient", waves, "m_firstResponder", first);
		});
		// The game GUI is hidden first, so the assert after Load shows that arriving made it
		// visible and interactive again.
		GameGUIManager.Visible = false;
		Load("Harbour");
		Assert.Equal("Harbour", StateManager.CurrentLocationVar().Value);
		Assert.Contains("location\tHarbour\n", Saved("vars"));
		AudioSource[] sources = GameObject.Find("AudioManager").GetComponents<AudioSource>();
		// The AudioManager's first source holds the BGM and is playing, and the second holds the
		// ambient clip.
		Assert.True(sources[0].isPlaying && sources[0].clip == music && sources[1].clip == waves);
		Assert.True(GameGUIManager.Visible && GameGUIManager.Interactive);
		Assert.True(gull.activeSelf);
		Assert.True(visited.Value);
	}
	[Fact]
	public void MovingToANodeFadesThroughBlackWithItsSoundAndAnAnimationEventWhitesOutBack()
	{
		Scene.Fresh();
		GamePrefabs();
		AudioClip walk = new AudioClip("walk", 1f), ladder = new AudioClip("ladder", 1f);
		GameObject door = null, statue = null;
		Engine.RegisterScene("Harbour", () =>
		{
			Cam();
			door = Spot("ToTemple", 200, 0);
			Scene.Add<MetaState>(door, "m_states", States());
			// The move's one LinkedBool is true for its only meta state, and with LADDER the test
			// expects the second clip of TransitionSounds, the ladder, to be playing.
			Scene.Add<MoveToNode>(door, "m_nodeName", "Temple", "m_moveType", TransitionType.LADDER, "m_info", new[] { new LinkedBool { val = true } });
			Scene.Add<TransitionSounds>("Sounds", "m_sounds", new[] { walk, ladder });
			Scene.Add<Node>("Node");
		});
		Engine.RegisterScene("Temple", () =>
		{
			Cam();
			statue = new GameObject("Statue");
			statue.AddComponent<AnimationEvents>();
			Scene.Add<Node>("Node");
		});
		Load("Harbour");
		Scene.Click(s_cam, door);
		// Checked straight after the click, before any time passes: the lockout and the fader are
		// already up.
		Assert.True(SkippableLockout.Active && FullscreenFader.Visible);
		Assert.Contains(GameObject.Find("AudioManager").GetComponents<AudioSource>(), s => s.clip == ladder && s.isPlaying);
		Engine.Run(2f);
		Assert.Equal("Temple", Application.loadedLevelName);
		Assert.Equal("Temple", StateManager.CurrentLocationVar().Value);
		// Time scale is back to 1 once the move ends, because the move pauses the game while the
		// next node loads.
		Assert.Equal(1f, Time.timeScale);
		Assert.False(SkippableLockout.Active || FullscreenFader.Visible);
		// The animation event asks for a whiteout back to Harbour: the lockout is up 0.2 s in, and
		// 2.5 s later Harbour is the location and the Temple's statue has been destroyed with its
		// level, so it tests false.
		statue.SendMessage("WhiteOutToNode", "Harbour");
		Engine.Run(0.2f);
		Assert.True(SkippableLockout.Active);
		Engine.Run(2.5f);
		Assert.Equal("Harbour", StateManager.CurrentLocationVar().Value);
		Assert.False(SkippableLockout.Active || FullscreenFader.Visible || statue);
		Assert.Equal(1f, Time.timeScale);
	}

	// The move pauses the game while the next node loads; the leaving level's looping bell stops with it,
	// while rain kept across levels, paused by the load, plays on from where it was.
	[Fact]
	public void ALevelsLoopingSoundStopsWhenThePlayerLeavesItAndOnePausedByTheLoadResumes()
	{
		Scene.Fresh();
		GamePrefabs();
		AudioClip bell = new AudioClip("bell", 2f), rain = new AudioClip("rain", 60f);
		GameObject door = null;
		// Each sound object has one meta state whose LinkedBool is true, so its ambient starts
		// with the level; played as SFX, the test expects it on a looping AudioManager source.
		System.Func<AudioClip, GameObject> sound = clip =>
		{
			GameObject go = new GameObject(clip.name);
			Scene.Add<MetaState>(go, "m_states", States());
			Scene.Add<VarAmbient>(go, "m_ambient", clip, "m_playAsSFX", true, "m_info", new[] { new LinkedBool { val = true } });
			return go;
		};
		Engine.RegisterScene("Harbour", () =>
		{
			Cam();
			door = Spot("ToTemple", 200, 0);
			Scene.Add<MetaState>(door, "m_states", States());
			Scene.Add<MoveToNode>(door, "m_nodeName", "Temple", "m_info", new[] { new LinkedBool { val = true } });
			sound(bell);
			// Only the rain object survives the load, so only its source should still be playing
			// in Temple.
			sound(rain).AddComponent<DontDestroyOnLoad>();
			Scene.Add<Node>("Node");
		});
		Engine.RegisterScene("Temple", () =>
		{
			Cam();
			Scene.Add<Node>("Node");
		});
		// Gives the source that holds the clip and is playing, or null when none does, which is
		// how the bell's stop is checked.
		System.Func<AudioClip, AudioSource> playing = clip =>
			System.Array.Find(GameObject.Find("AudioManager").GetComponents<AudioSource>(), s => s.clip == clip && s.isPlaying);
		Load("Harbour");
		Assert.True(playing(bell).loop);
		AudioSource rainSource = playing(rain);
		// Rain plays for 1 s before the click and the move then takes 2 s, so a time above 2.5 s
		// shows that it carried on from where it was rather than starting over.
		Engine.Run(1f);
		Scene.Click(s_cam, door);
		Engine.Run(2f);
		Assert.Equal("Temple", Application.loadedLevelName);
		Assert.Null(playing(bell));
		Assert.Same(rainSource, playing(rain));
		Assert.True(rainSource.time > 2.5f);
	}

	static Material Mat() { return new Material(Shader.Find("Unlit/Transparent")); }

	// The game GUI prefab's back button, bottom left.
	static void GuiPrefab()
	{
		GameObject back = Engine.Prefab("Back");
		// At (-450, -330) this sits near the bottom-left of the view, and z -3 puts it in front of
		// the scene; the close-up test clicks this exact point to press back.
		back.transform.position = new Vector3(-450, -330, -3);
		back.AddComponent<MeshRenderer>().sharedMaterial = Mat();
		Scene.Add<BoxCollider>(back, "size", new Vector3(100, 100, 1));
		back.AddComponent<DontDestroyOnLoad>();
		back.AddComponent<BackButton>();
		Engine.RegisterResource("GameInitPrefabs/Back", back);
	}

	// A close-up of what sits at x = 3000, seen through a 400 x 300 window in the middle of the screen.
	static Zoomup Closeup(GameObject contents, Transform origin)
	{
		// Size 150 gives the zoom camera a view 300 units tall, the window's height, centred on x
		// 3000 where the contents sit.
		Camera zoomCam = Scene.Add<Camera>("ZoomCamera", "orthographicSize", 150f);
		zoomCam.transform.position = new Vector3(3000, 0, -10);
		zoomCam.gameObject.layer = (int)Layers.Zoomup;
		GameObject window = new GameObject("Window");
		window.transform.position = new Vector3(0, 0, -2);
		GameObject view = new GameObject("View");
		view.transform.parent = window.transform;
		view.transform.localPosition = Vector3.zero;
		// The view is a unit quad scaled to 400 x 300 at the screen centre, and its collider uses
		// the same mesh. The test's click at (50, 30) is at UV (0.625, 0.6) on it and reaches the
		// key at (3050, 30) through the zoom camera.
		view.transform.localScale = new Vector3(400, 300, 1);
		view.AddComponent<MeshRenderer>();
		Mesh quad = new Mesh();
		quad.vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) };
		quad.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
		quad.triangles = new[] { 0, 2, 1, 2, 3, 1 };
		Scene.Add<MeshCollider>(view, "sharedMesh", quad);
		Scene.Add<InputTransferrer>(view, "m_targetCamera", zoomCam);
		GameObject blocker = new GameObject("Blocker");
		// The blocker at z -1 lies behind the window (z -2) but in front of the scene, and its box
		// covers the view, so a click outside the window, such as (400, 300), lands on it and
		// closes the close-up.
		blocker.transform.position = new Vector3(0, 0, -1);
		Scene.Add<BoxCollider>(blocker, "size", new Vector3(2000, 2000, 1));
		blocker.AddComponent<ZoomupBlocker>();
		return Scene.Add<Zoomup>("Zoomup", "m_blocker", blocker, "m_root", contents, "m_zoomupCamera", zoomCam, "m_inCamera", s_cam,
			"m_window", window, "m_renderer", view, "m_origin", origin);
	}

	[Fact]
	public void ACloseupOpensTakesClicksInsideAndClosesByTheBackButtonOrAClickOutsideThenBackLeavesTheNode()
	{
		Scene.Fresh();
		GamePrefabs();
		GuiPrefab();
		GameObject drawer = null, key = null, street = null, left = null;
		Engine.RegisterScene("Study", () =>
		{
			Cam();
			GameObject contents = new GameObject("DrawerInside");
			contents.transform.position = new Vector3(3000, 0, 0);
			key = Spot("Key", 3050, 30, contents);
			ActionQueue take = Queue("TakeKey");
			Step<SetActiveAction>(take, "m_target", key, "m_active", false);
			Launcher(key, take);
			drawer = Spot("Drawer", -200, 100);
			Scene.Add<MetaState>(drawer, "m_states", States());
			Zoomup zoomup = Closeup(contents, drawer.transform);
			Scene.Add<OpenZoomup>(drawer, "m_zoomup", zoomup, "m_info", new[] { new LinkedBool { val = true } });
			left = new GameObject("Left");
			left.SetActive(false);
			street = Spot("Street", 0, -340);
			ActionQueue leave = Scene.ShowQueue("Leave", left);
			Launcher(street, leave);
			// The street's collider is the back hotspot, so the back button launches the street's
			// queue when no close-up is open.
			Scene.Add<Node>("Node", "m_backHotspot", street.collider);
		});
		Load("Study");
		Assert.Same(street.collider, BackButton.BackHotspot);
		Scene.Click(s_cam, drawer);
		Engine.Run(1f);
		Assert.NotNull(Zoomup.Current);
		Scene.Click(s_cam, new Vector3(50, 30, 0));
		Assert.False(key.activeSelf);
		// With the close-up open, back closes it instead of leaving the node, so left stays
		// inactive.
		Scene.Click(s_cam, new Vector3(-450, -330, 0));
		Engine.Run(1f);
		Assert.Null(Zoomup.Current);
		Assert.False(left.activeSelf);
		Scene.Click(s_cam, drawer);
		Engine.Run(1f);
		// (400, 300) is outside the 400 x 300 window centred on the origin, so this click hits the
		// blocker.
		Scene.Click(s_cam, new Vector3(400, 300, 0));
		Engine.Run(1f);
		Assert.Null(Zoomup.Current);
		// With no close-up open, back now launches the street's Leave queue, and one frame is
		// enough for left to show.
		Scene.Click(s_cam, new Vector3(-450, -330, 0));
		Engine.Frame();
		Assert.True(left.activeSelf);
	}
	[Fact]
	public void AHotspotRunsItsSequenceUnderLockoutCanBeSkippedAndSavesWithItsLockAtTheEnd()
	{
		Scene.Fresh();
		GamePrefabs();
		GameObject chest = null, lid = null, coin = null, skip = null;
		Engine.RegisterScene("Vault", () =>
		{
			Cam();
			lid = new GameObject("OpenLid");
			lid.SetActive(false);
			coin = new GameObject("Coin");
			coin.SetActive(false);
			// The queue sets lockout, skipping and the profile lock, and the 30 s wait between its
			// first and last steps is what the skip cuts short.
			ActionQueue open = Queue("OpenChest", "m_lockout", true, "m_skippable", true, "m_requiresProfileLock", true);
			Step<SetActiveAction>(open, "m_target", lid, "m_active", true);
			Step<WaitForSecondsAction>(open, "m_seconds", 30f);
			Step<SetActiveAction>(open, "m_target", coin, "m_active", true);
			chest = Spot("Chest", 100, 0);
			Launcher(chest, open);
			skip = Spot("Skip", 400, -300);
			// z -6 puts the skip button in front of the lockout at z -5, so it can still be
			// clicked while the lockout covers the view.
			skip.transform.position = new Vector3(400, -300, -6);
			skip.AddComponent<SkipButton>();
			Scene.Add<Node>("Node");
		});
		Load("Vault");
		// The vars file is deleted after arrival has saved, so its presence at the end shows that
		// the queue's end saved again.
		File.Delete(Path.Combine(ProfileManager.ProfilesPath, "Test", "vars.txt"));
		Scene.Click(s_cam, chest);
		Engine.Frame();
		Assert.True(lid.activeSelf && SkippableLockout.Active && ProfileLock.Locked && skip.collider.enabled);
		// A second click during the lockout; one second later the coin is still hidden, well
		// within the 30 s wait.
		Scene.Click(s_cam, chest);
		Engine.Run(1f);
		Assert.False(coin.activeSelf);
		Scene.Click(s_cam, skip);
		Engine.Run(0.1f);
		Assert.True(coin.activeSelf);
		Assert.False(SkippableLockout.Active || ProfileLock.Locked || skip.collider.enabled);
		Assert.Contains("location\tVault\n", Saved("vars"));
	}

	/// <summary>
	/// Each call makes a new sprite UV with its own atlas, so the tests tell them apart by
	/// reference.
	/// </summary>
	static SpriteUV Uv()
	{
		SpriteUV uv = ScriptableObject.CreateInstance<SpriteUV>();
		uv.atlas = ScriptableObject.CreateInstance<Atlas>();
		uv.size = new Vector2(100, 100);
		return uv;
	}

	static T Painted<T>(string name, GameObject parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.AddComponent<MeshRenderer>().sharedMaterial = Mat();
		// Reuses a component the object already has, so asking for MeshRenderer returns the one
		// added just above instead of adding a second.
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	// The popup display of the init prefabs, in front of everything.
	static void PopupPrefab()
	{
		GameObject popup = Engine.Prefab("Popup");
		// z -7 puts the popup in front of the skip button, the lockout and the scene, and its
		// view-wide box takes clicks while it is open.
		popup.transform.position = new Vector3(0, 0, -7);
		Scene.Add<BoxCollider>(popup, "size", new Vector3(2000, 2000, 1));
		popup.AddComponent<DontDestroyOnLoad>();
		Scene.Add<PopupMessageDisplay>(popup, "text", Scene.Add<OnGUITextImage>(popup, "m_rect", new Rect(262, 284, 500, 200)),
			"m_backdropSprite", popup.AddComponent<Sprite>(), "m_continueText", Painted<TextMesh>("More", popup), "m_emitters", new ParticleEmitter[0]);
		Engine.RegisterResource("GameInitPrefabs/Popup", popup);
	}

	[Fact]
	public void AQueueSetsASpriteFlashesLightningEmitsShowsAPopupWaitsForASignalAndLaunchesAnotherQueue()
	{
		Scene.Fresh();
		GamePrefabs();
		PopupPrefab();
		SpriteUV lit = Uv();
		PopupMessage rings = ScriptableObject.CreateInstance<PopupMessage>();
		// The key is the text shown, and the test finds the popup's control by it.
		rings.key = "The bell rings.";
		Sprite lamp = null;
		Lightning storm = null;
		ParticleSystem sparks = null;
		GameObject bell = null, altar = null, door = null;
		Engine.RegisterScene("Shrine", () =>
		{
			Cam();
			lamp = Scene.Add<Sprite>("Lamp");
			// Auto flash is off, so the storm's renderer stays off until the queue's flash step.
			storm = Scene.Add<Lightning>(Painted<MeshRenderer>("Storm").gameObject, "m_autoFlash", false, "m_subRenderers", new Renderer[0]);
			sparks = Scene.Add<ParticleSystem>("Sparks", "playOnAwake", false);
			door = new GameObject("OpenDoor");
			door.SetActive(false);
			ActionQueue open = Scene.ShowQueue("Open", door);
			ActionQueue ring = Queue("Ring");
			Step<SetSpriteUVAction>(ring, "m_target", lamp, "m_uv", lit);
			Step<LightningControlAction>(ring, "m_lightning", storm, "m_flashImmediate", true);
			Step<EmitParticlesAction>(ring, "Particles", sparks.gameObject);
			// With m_wait the queue holds on the popup until it is dismissed, and the next step
			// then holds until the altar's SignalOnInput fires.
			Step<ShowPopupMessageAction>(ring, "m_popupMessage", rings, "m_wait", true);
			Step<WaitForSignalAction>(ring);
			Step<LaunchActionAction>(ring, "m_actionQueueToLaunch", open);
			bell = Spot("Bell", -200, 0);
			Launcher(bell, ring);
			altar = Spot("Altar", 200, 0);
			altar.AddComponent<SignalOnInput>();
			Scene.Add<Node>("Node");
		});
		Load("Shrine");
		Assert.False(storm.renderer.enabled);
		Scene.Click(s_cam, bell);
		Engine.Run(0.5f);
		Assert.Same(lit, lamp.GetSpriteUV());
		Assert.True(storm.renderer.enabled && sparks.isPlaying && PopupMessageDisplay.IsOpen);
		Assert.NotNull(Engine.FindControl("The bell rings."));
		// A click at (100, 700), away from the text rect, closes the popup; half a second later
		// the lightning is off as well.
		Engine.Click(100, 700);
		Engine.Run(0.5f);
		Assert.False(PopupMessageDisplay.IsOpen || storm.renderer.enabled);
		// Another second passes while the queue is still waiting for its signal, so the door opens
		// only after the altar click.
		Engine.Run(1f);
		Assert.False(door.activeSelf);
		Scene.Click(s_cam, altar);
		Engine.Frame();
		Assert.True(door.activeSelf);
	}

	static GameObject Child(string name, GameObject parent, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.SetActive(active);
		return go;
	}

	// The book (one journal page) whose map tab holds the given map, with its close button top right.
	static Book BookWithMap(GameObject map)
	{
		GameObject root = new GameObject("Book");
		Book book = root.AddComponent<Book>();
		map.transform.parent = root.transform;
		// Each tab button is a painted sprite named after its tab, with an Animation added to the
		// book root as its select animation.
		BookTabButton Tab(BookTab tab) { return Scene.Add<BookTabButton>(Painted<Sprite>(tab.ToString(), root).gameObject, "m_tab", tab, "m_select", root.AddComponent<Animation>()); }
		Scene.Set(book, "m_bubbleText", Painted<PixelCorrectSpriteText>("Bubble", root), "m_mapBubble", Painted<Sprite>("MapBubble", root),
			"m_backgroundSprite", Painted<Sprite>("Background", root), "m_journalTabButton", Tab(BookTab.JOURNAL), "m_mapTabButton", Tab(BookTab.MAP),
			"m_questTabButton", Tab(BookTab.QUEST), "m_mapItems", map, "m_questItems", Child("Quest", root), "m_journalItems", Child("Journal", root),
			"m_pageLeftButton", Painted<Sprite>("Prev", root).gameObject.AddComponent<BookPageButton>(),
			"m_pageRightButton", Painted<Sprite>("Next", root).gameObject.AddComponent<BookPageButton>(),
			"m_journalPageData", new[] { new JournalPageData { m_prefab = Engine.Prefab("Page"), m_var = Scene.Var<StateBool>("page") } });
		// The close button at (450, 330) is the one the map test clicks to shut the book.
		Spot("Close", 450, 330, root).AddComponent<CloseBookButton>();
		GameObject hints = new GameObject("Hints");
		Scene.Add<HintDisplay>(hints, "m_hintElements", hints, "m_anim", hints.AddComponent<Animation>(), "m_closeAnimClip", new AnimationClip("close", 0.2f));
		return book;
	}

	static MapLocation Place(GameObject map, string node, float x, SpriteUV photo, StateBool visited)
	{
		// Each location is a spot at (x, 0) inside the map, matched by its own node name only,
		// with no prefixes and no excluded names.
		return Scene.Add<MapLocation>(Spot(node, x, 0, map), "PrettyName", node, "IncludePrefix", new string[0], "IncludeSpecific", new[] { node },
			"ExcludeSpecific", new string[0], "Photo", photo, "VisitedVar", visited);
	}

	[Fact]
	public void TheMapOpenedByAQueueShowsWhereYouAreWhereTheHintLeadsAndWhatIsVisitedUntilTheBookCloses()
	{
		Scene.Fresh();
		StateBool atHarbour = Scene.Var<StateBool>("visited Harbour"), atTemple = Scene.Var<StateBool>("visited Temple");
		GamePrefabs(atHarbour, atTemple, Scene.Var<StateBool>("bell rung"));
		SpriteUV harbourPhoto = Uv(), unexplored = Uv(), icon = Uv();
		Map map = null;
		Sprite harbourIcon = null, templeIcon = null;
		GameObject stone = null, read = null;
		Engine.RegisterScene("Harbour", () =>
		{
			Cam();
			GameObject items = new GameObject("Map");
			items.SetActive(false);
			map = Scene.Add<Map>(items, "LocationIndicator", Child("Here", items), "MapHintEffect", Child("Hint", items), "PhotoSprite", Painted<Sprite>("Photo", items),
				"UnexploredUV", unexplored, "PhotoCaption", Painted<SpriteText>("Caption", items), "ExploredColor", Color.white, "UnexploredColor", Color.gray);
			Place(items, "Harbour", -300, harbourPhoto, atHarbour);
			Place(items, "Temple", 300, Uv(), atTemple);
			harbourIcon = Scene.Add<MapSprite>(Painted<Sprite>("HarbourIcon", items).gameObject, "m_visibleVar", atHarbour, "m_visibleSprite", icon).GetComponent<Sprite>();
			templeIcon = Scene.Add<MapSprite>(Painted<Sprite>("TempleIcon", items).gameObject, "m_visibleVar", atTemple, "m_visibleSprite", icon).GetComponent<Sprite>();
			BookWithMap(items);
			read = new GameObject("Read");
			read.SetActive(false);
			ActionQueue look = Queue("Look");
			Step<OpenBookAction>(look, "m_bookTab", BookTab.MAP, "m_wait", true);
			Step<SetActiveAction>(look, "m_target", read, "m_active", true);
			stone = Spot("MapStone", 0, -200);
			Launcher(stone, look);
			Scene.Add<Node>("Node");
		});
		Load("Harbour");
		// The challenge graph is read from tab-separated text naming Temple and the bell-rung
		// variable, and the hint effect is then expected over Temple.
		ChallengeGraph.Initialize(new TextAsset("begin\tRing bell\nl\tTemple\nc\tbell rung\nend\n"));
		Scene.Click(s_cam, stone);
		Engine.Frame();
		Assert.True(Book.Open && map.gameObject.activeInHierarchy);
		// The indicator is at Harbour's x -300, where the player is, and the hint is at Temple's x
		// 300.
		Assert.Equal(new Vector3(-300, 0, -100), map.LocationIndicator.transform.position);
		Assert.Equal(new Vector3(300, 0, -101), map.MapHintEffect.transform.position);
		Assert.Equal("Harbour", map.PhotoCaption.Text);
		Assert.Same(harbourPhoto, map.PhotoSprite.GetSpriteUV());
		// Harbour is visited, so its icon shows and keeps the default layer; Temple is not, so its
		// icon has no sprite and is moved to ignore raycasts.
		Assert.True(harbourIcon.GetSpriteUV() == icon && harbourIcon.gameObject.layer == (int)Layers.Default);
		Assert.True(templeIcon.GetSpriteUV() == null && templeIcon.gameObject.layer == (int)Layers.IgnoreRaycast);
		// Temple's world point is turned into a mouse position through the camera, and two frames
		// let the hover take effect.
		Vector2 temple = Scene.MousePosition(s_cam, new Vector3(300, 0, 0));
		Engine.MouseMove(temple.x, temple.y);
		Engine.Frame();
		Engine.Frame();
		// Hovering the unvisited Temple swaps the caption, photo and caption colour for the
		// unexplored ones.
		Assert.Equal("(Unvisited)", map.PhotoCaption.Text);
		Assert.Same(unexplored, map.PhotoSprite.GetSpriteUV());
		Assert.Equal(Color.gray, map.PhotoCaption.renderer.material.color);
		Engine.Run(1f);
		// The queue waits on the open book, so Read stays off until the close button is clicked.
		Assert.False(read.activeSelf);
		Scene.Click(s_cam, new Vector3(450, 330, 0));
		Engine.Frame();
		Assert.False(Book.Open || map.gameObject.activeInHierarchy);
		Assert.True(read.activeSelf);
	}

	[Fact]
	public void TheNodeCompleteBadgeAnimatesInWhenTheNodesChecksPassAndHidesWithTheHelpButtonWhereTheSceneHasNoGUI()
	{
		Scene.Fresh();
		StateBool rung = Scene.Var<StateBool>("bell rung");
		GamePrefabs(rung);
		foreach (string name in new[] { "Badge", "Help" })
		{
			GameObject item = Engine.Prefab(name);
			item.AddComponent<DontDestroyOnLoad>();
			item.AddComponent<MeshRenderer>().sharedMaterial = Mat();
			item.AddComponent<Animation>().clip = new AnimationClip("in", 1f);
			// Both prefabs persist across loads, so the same badge and help objects are checked
			// again after moving to Vision.
			if (name == "Badge") item.AddComponent<NodeCompleteBadge>(); else item.AddComponent<PuzzleHelp>();
			Engine.RegisterResource("GameInitPrefabs/" + name, item);
		}
		Engine.RegisterScene("Shrine", () => Scene.Add<NodeComplete>(Scene.Add<Node>("Node").gameObject, "m_checks", new[] { new StateVariableChecker(rung) }));
		Engine.RegisterScene("Vision", () => Scene.Add<Node>("Node", "m_sceneHasGUI", false));
		Load("Shrine");
		Animation badge = ((NodeCompleteBadge)Object.FindObjectOfType(typeof(NodeCompleteBadge))).animation;
		Renderer help = ((PuzzleHelp)Object.FindObjectOfType(typeof(PuzzleHelp))).renderer;
		Assert.False(badge.isPlaying);
		// Setting the checked variable starts the badge animation at once, with no frame run.
		rung.Value = true;
		Assert.True(badge.isPlaying && badge.renderer.enabled && help.enabled);
		// Vision's node has no scene GUI, so the badge and help renderers are both switched off.
		Load("Vision");
		Assert.False(badge.renderer.enabled || help.enabled);
	}

	static AppearanceInfo[] Looks(params bool[] shown)
	{
		AppearanceInfo[] vis = new AppearanceInfo[shown.Length];
		// Entry i says whether the object shows in meta state i; a caller can add a new sprite to
		// an entry, as the door does.
		for (int i = 0; i < vis.Length; i++)
			vis[i] = new AppearanceInfo { msiID = i, enabled = shown[i] };
		return vis;
	}

	[Fact]
	public void AHotspotsLooksEffectsAndQueuesFollowItsMetaStateAndAnOptionHidesWhatItControls()
	{
		Scene.Fresh();
		StateBool open = Scene.Var<StateBool>("gate open");
		StateInt keys = Scene.Var<StateInt>("keys");
		GamePrefabs(open, keys);
		OptionBool extra = Scene.Var<OptionBool>("collector's edition");
		SpriteUV shut = Uv(), ajar = Uv();
		GameObject gate = null, knocked = null, entered = null;
		MeshRenderer bars = null, statue = null;
		Sprite door = null;
		Lightning storm = null;
		ParticleSystem foam = null;
		Engine.RegisterScene("Garden", () =>
		{
			Cam();
			gate = Spot("Gate", 0, 0);
			// Three meta states: 0 with no checks, 1 needing the gate open, and 2 checking keys
			// against 2; with the gate open and 2 keys the test expects state 2.
			Scene.Add<MetaState>(gate, "m_states", States(new[] { new StateVariableChecker(open) }, new[] { new StateVariableChecker(keys, 2) }));
			bars = Painted<MeshRenderer>("Bars", gate);
			Scene.Add<Appearance>(bars.gameObject, "m_vis", Looks(true, false, false));
			// Foam emitted over a triangle by the bars, at most 3 flecks at a time.
			foam = Scene.Add<ParticleSystem>(Child("Foam", bars.gameObject), "maxParticles", 3, "emissionRate", 600f, "enableEmission", false);
			Mesh tri = new Mesh { vertices = new[] { new Vector3(10, 10, 0), new Vector3(20, 10, 0), new Vector3(10, 20, 0) }, triangles = new[] { 0, 1, 2 } };
			Scene.Add<CustomMeshParticleEmitter>(foam.gameObject, "m_meshLink", Scene.Add<MeshFilter>(foam.gameObject, "sharedMesh", tri));
			door = Painted<Sprite>("Door", gate);
			Scene.Set(door, "m_spriteUV", shut);
			// The door is hidden in state 0, shows ajar in state 1 and shows its own shut UV in
			// state 2; in state 0 the test expects no sprite UV at all.
			AppearanceInfo[] doorLooks = Looks(false, true, true);
			doorLooks[1].newSprite = ajar;
			Scene.Add<Appearance>(door.gameObject, "m_vis", doorLooks);
			storm = Scene.Add<Lightning>(Painted<MeshRenderer>("Storm", gate).gameObject, "m_subRenderers", new Renderer[0],
				"m_info", new[] { new LinkedBool { msiID = 0 }, new LinkedBool { msiID = 1 }, new LinkedBool { msiID = 2, val = true } });
			GameObject extras = Child("Extras", gate);
			// The extras follow the option, not the meta state: the statue is shown in every
			// state, but only while the option is true.
			Scene.Add<OptionControlled>(extras, "m_checkers", new[] { new OptionChecker(extra) });
			statue = Painted<MeshRenderer>("Statue", extras);
			Scene.Add<Appearance>(statue.gameObject, "m_vis", Looks(true, true, true));
			knocked = Child("Knocked", gate, false);
			entered = Child("Entered", gate, false);
			ActionQueue knock = Scene.ShowQueue("Knock", knocked), enter = Scene.ShowQueue("Enter", entered);
			Launcher(gate, knock, null, enter);
			Scene.Add<Node>("Node");
		});
		Load("Garden");
		Assert.True(bars.enabled && door.GetSpriteUV() == null && !storm.Active && !statue.enabled);
		ParticleSystem.Particle[] flecks = new ParticleSystem.Particle[3];
		// Even with emission off, the test expects three particles right after load, each with x
		// inside the triangle's range of 10 to 20.
		Assert.Equal(3, foam.GetParticles(flecks));
		Assert.All(flecks, f => Assert.InRange(f.position.x, 10f, 20f));
		open.Value = true;
		// One key does not reach state 2, so state 1 applies: the bars hide, the door is ajar and
		// the storm is off.
		keys.Value = 1;
		Engine.Run(1f);
		Assert.False(bars.enabled || storm.Active);
		Assert.Same(ajar, door.GetSpriteUV());
		// State 1's queue is null, so this click launches nothing.
		Scene.Click(s_cam, gate);
		Assert.False(knocked.activeSelf || entered.activeSelf);
		keys.Value = 2;
		Engine.Run(1f);
		Assert.Same(shut, door.GetSpriteUV());
		Assert.True(storm.Active);
		Scene.Click(s_cam, gate);
		Assert.True(entered.activeSelf && !knocked.activeSelf);
		extra.Value = true;
		Assert.True(statue.enabled);
		extra.Value = false;
		Assert.False(statue.enabled);
		// With the gate shut again, the test expects state 0 even though keys is still 2, and the
		// click then launches Knock.
		open.Value = false;
		Engine.Run(1f);
		Assert.True(bars.enabled && door.GetSpriteUV() == null && !storm.Active);
		Scene.Click(s_cam, gate);
		Assert.True(knocked.activeSelf);

		// With a one-second crossfade the door fades in, is cut back halfway, then fades in again,
		// and it must end on the atlas's solid material.
		Appearance.CrossfadeTime = 1f;
		open.Value = true; // the door fades in...
		Engine.Run(0.5f);
		open.Value = false; // ...and out again before that ends
		Engine.Run(1.5f);
		open.Value = true;
		Engine.Run(1.5f);
		Assert.Same(shut.atlas.GetMaterial(SpriteMaterial.Solid), door.renderer.sharedMaterial);
	}

	static CustomCursor Pointer(string name)
	{
		CustomCursor c = Scene.Var<CustomCursor>(name);
		// Each cursor gets its own 32 x 32 texture, so the cursor asserts can tell them apart by
		// reference.
		Scene.Set(c, "m_texture", new Texture2D(32, 32));
		return c;
	}

	static void Hover(Vector3 world)
	{
		Vector2 p = Scene.MousePosition(s_cam, world);
		Engine.MouseMove(p.x, p.y);
		Engine.Run(0.2f);
	}

	// The game GUI's inventory, empty: hover tips ask it for the held item.
	static void Inventory()
	{
		GameObject parts = new GameObject("InventoryParts");
		parts.SetActive(false);
		InventoryItemList list = ScriptableObject.CreateInstance<InventoryItemList>();
		list.m_inventoryItems = new InventoryItem[0];
		Scene.Add<InventoryDisplay>("Inventory", "m_itemList", list, "m_itemSlots", new GameObject[0], "m_inventoryScrollLeft", parts.AddComponent<InventoryScrollButton>(),
			"m_inventoryScrollRight", parts.AddComponent<InventoryScrollButton>(), "m_inventoryItemCursorFollower", parts.AddComponent<CursorFollower>());
	}

	static InteractIcon[] Icons() { return System.Array.ConvertAll(Object.FindObjectsOfType(typeof(InteractIcon)), o => (InteractIcon)o); }

	[Fact]
	public void HoveringAHotspotShowsItsCustomCursorOrWithCustomCursorsOffItsTipIcon()
	{
		Scene.Fresh();
		CustomCursor arrow = Pointer("arrow"), walk = Pointer("walk"), hand = Pointer("hand");
		InputSettings input = Scene.Var<InputSettings>("InputSettings");
		Scene.Set(input, "m_allowCustomCursors", true);
		Engine.RegisterResource("InputSettings", input);
		Scene.Set(GamePrefabs().GetComponent<HybridInput>(), "m_defaultCursor", arrow);
		GameObject tips = Engine.Prefab("Tips");
		tips.AddComponent<DontDestroyOnLoad>();
		// One tip prefab for each InteractionType value from 0 to 6, named after it; MoveUp uses
		// the walk cursor, PickUp the hand and every other type the arrow.
		InteractTipInfo[] icons = new InteractTipInfo[7];
		for (int i = 0; i < icons.Length; i++)
		{
			GameObject icon = Engine.Prefab(((InteractionType)i).ToString());
			Painted<InteractIcon>("Glyph", icon);
			icons[i] = Scene.Add<InteractTipInfo>(icon, "m_cursor", i == (int)InteractionType.MoveUp ? walk : i == (int)InteractionType.PickUp ? hand : arrow);
		}
		Scene.Add<InteractTipManager>(tips, "m_interactIconPrefabs", icons);
		Engine.RegisterResource("GameInitPrefabs/Tips", tips);
		OptionBool plain = Scene.Var<OptionBool>("plain cursors");
		Engine.RegisterScene("Hall", () =>
		{
			Cam();
			Scene.Add<InteractTip>(Spot("Door", -200, 0), "m_info", new[] { new InteractTipState { type = InteractionType.MoveUp } });
			Scene.Add<InteractTip>(Spot("Key", 200, 0), "m_info", new[] { new InteractTipState { type = InteractionType.PickUp } });
			Inventory();
			// The test expects custom cursors to be held back while the plain-cursors option is
			// true.
			Scene.Add<CustomCursorSuppressor>("Suppressor", "m_checkers", new[] { new OptionChecker(plain) });
			Scene.Add<Node>("Node");
		});
		Load("Hall");
		Hover(new Vector3(-200, 0, 0));
		Assert.Same(walk.Texture, Engine.CursorTexture);
		Hover(new Vector3(200, 0, 0));
		Assert.Same(hand.Texture, Engine.CursorTexture);
		// (0, 300) is over no hotspot, so the default arrow comes back.
		Hover(new Vector3(0, 300, 0));
		Assert.Same(arrow.Texture, Engine.CursorTexture);
		plain.Value = true;
		Hover(new Vector3(-200, 0, 0));
		Assert.Same(arrow.Texture, Engine.CursorTexture);
		// While suppressed, the arrow stays on the door and no tip icon is shown either.
		Assert.Empty(Icons());
		plain.Value = false;

		CursorManager.UseCustomCursors = false; // as the settings' custom-cursor toggle does
		Assert.Null(Engine.CursorTexture);
		Hover(new Vector3(-200, 0, 0));
		// With custom cursors off there is no cursor texture, and hovering the door shows one
		// MoveUp icon instead, placed at the door with z -950.
		InteractIcon shown = Assert.Single(Icons());
		Assert.Equal("MoveUp(Clone)", shown.transform.parent.name);
		Assert.Equal(new Vector3(-200, 0, -950), shown.transform.parent.position);
		Assert.True(shown.renderer.material.color.a > 0.3f);
		// Moving to the key replaces the icon with PickUp's.
		Hover(new Vector3(200, 0, 0));
		Engine.Run(1f);
		shown = Assert.Single(Icons());
		Assert.Equal("PickUp(Clone)", shown.transform.parent.name);
		Assert.Null(Engine.CursorTexture);
		// Turning custom cursors back on shows the hand for the key still hovered, and a second
		// later the icon is gone.
		CursorManager.UseCustomCursors = true;
		Assert.Same(hand.Texture, Engine.CursorTexture);
		Engine.Run(1f);
		Assert.Empty(Icons());
	}

	[Fact]
	public void StoryStateIsSavedAsTheProfilesVarsLoadedAtTheNextStartAndListenersAreTold()
	{
		Scene.Fresh();
		StateBool open = null;
		StateInt keys = null;
		StateString boat = null;
		StateBoolArray lamps = null;
		StateBoolArrayFixed seals = null;
		MeshRenderer bars = null;
		// Launch makes new variables, prefabs and scenes and loads Garden, so a second call after
		// Scene.Fresh(true) shows what a new start reads back from the saved vars.
		void Launch()
		{
			open = Scene.Var<StateBool>("gate open");
			keys = Scene.Var<StateInt>("keys");
			boat = Scene.Var<StateString>("boat");
			lamps = Scene.Var<StateBoolArray>("lamps");
			seals = Scene.Var<StateBoolArrayFixed>("seals");
			// A fixed length of 3 matches the three seal values that are set, saved and read back.
			seals.m_length = 3;
			GamePrefabs(open, keys, boat, lamps, seals);
			Engine.RegisterScene("Garden", () =>
			{
				Cam();
				GameObject gate = Spot("Gate", 0, 0);
				Scene.Add<MetaState>(gate, "m_states", States(new[] { new StateVariableChecker(open) }));
				bars = Painted<MeshRenderer>("Bars", gate);
				Scene.Add<Appearance>(bars.gameObject, "m_vis", Looks(true, false));
				Scene.Add<Node>("Node");
			});
			Engine.RegisterScene("Temple", () => Scene.Add<Node>("Node"));
			Load("Garden");
		}
		Launch();
		Assert.True(bars.enabled);
		open.Value = true;
		Assert.False(bars.enabled);
		keys.Value = 3;
		boat.Value = "Gull\\n2\nroom";
		lamps.Value = new[] { true, false };
		seals.Value = new[] { false, true, false };
		Load("Temple");
		// Each variable is saved as name, tab, value. In values a backslash is written twice and a
		// newline as backslash-n, so boat (Gull, backslash-n, 2, newline, room) becomes
		// Gull\\n2\nroom, and arrays are written as space-separated True/False.
		Assert.Contains("gate open\tTrue\nkeys\t3\nboat\tGull\\\\n2\\nroom\nlamps\tTrue False\nseals\tFalse True False\n", Saved("vars"));

		// The test expects the second Launch, after Fresh(true), to read the saved values back.
		Scene.Fresh(true);
		Launch();
		Assert.True(open.Value && keys.Value == 3 && boat.Value == "Gull\\n2\nroom");
		Assert.Equal(new[] { true, false }, lamps.Value);
		Assert.Equal(new[] { false, true, false }, seals.Value);
		// The reloaded gate-open value puts the gate in state 1 straight away, so the bars are
		// hidden.
		Assert.False(bars.enabled);
		// Choosing a new profile resets the variables to false, 0, an empty array and a fixed
		// array of false entries, and the gate's listeners show the bars again.
		ProfileManager.CurrentProfile = ProfileManager.CreateProfile("Ann"); // as the profile menu chooses a new one
		Assert.True(bars.enabled);
		Assert.False(open.Value || keys.Value != 0 || lamps.Value.Length != 0 || seals.Value[1]);
	}
}
