/*
 * Exercises the game's extras end to end through a scripted engine: the Valrilia gem minigame with
 * its adversary, trophies and saved scores, the high-score menu, the credits roll, the concept-art
 * gallery and the cheat console. World builds the persistent title-screen objects each test starts
 * from. Scene builders such as ValriliaScene only register a builder that Node.LoadNode runs
 * later, and a callback lets a test change fields before play. Tests click world points, objects
 * or GUI labels, advance time with Engine.Run, Engine.Frame or RunUntil, and check state, drawn
 * labels and files under Paths.GameAppDataPath. The static fields are shared, so World must run
 * first in each test.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Valrilia, its high scores, the credits, the concept-art gallery and the cheat console.</summary>
public class ExtrasTests
{
	/// <summary>
	/// The main orthographic camera that World creates. Every Scene.Click in these tests is cast
	/// through it.
	/// </summary>
	static Camera s_cam;
	/// <summary>
	/// The SystemGUI built by World. Menu and Child hang each menu and button under its GameObject,
	/// so World must set it before they are called.
	/// </summary>
	static SystemGUI s_gui;

	// What the title init prefabs leave standing (kept across loads): a camera with HybridInput, the state manager,
	// the lockout, the fader, a minimal SystemGUI with the menus these tests use, and a chosen profile; and a title node.
	static void World(params string[] bools)
	{
		// Starts from an empty scene so no objects from an earlier test survive into this one.
		Scene.Fresh();
		Engine.Build(() =>
		{
			// An orthographic size of 384 gives a view 768 units tall, centred on the origin. The
			// click points used later, such as (450, 330) and (0, -200), fall inside it.
			s_cam = Scene.CameraAt(new Vector3(0, 0, -500), "orthographicSize", 384f);
			s_cam.gameObject.AddComponent<DontDestroyOnLoad>();
			s_cam.gameObject.AddComponent<HybridInput>();
			// Each name passed to World becomes a StateBool registered with the state manager.
			// Bool later finds it by the same name, so a test can only read flags it listed here.
			Scene.States(Kept("State"), bools.Select(Scene.Var<StateBool>).ToArray());
			GameObject lockout = Kept("Lockout");
			lockout.AddComponent<SkippableLockout>();
			// The lockout gets the same screen-covering collider as the GUI's input blocker.
			Blocker(lockout);
			Rend(Kept("Fader")).gameObject.AddComponent<FullscreenFader>();
			// The input blocker is a Blocker collider, and the next line parents it under the GUI
			// object.
			s_gui = Scene.Add<SystemGUI>(Kept("SystemGUI"), "m_guiSkin", new GUISkin(), "m_inputBlocker", Blocker(new GameObject("Blocker")));
			s_gui.m_inputBlocker.transform.parent = s_gui.transform;
			// Only the main menu's "High Scores" button pushes a state ("valrilia"). The other
			// buttons pass an empty push string.
			Button(Menu("main"), "High Scores", "valrilia");
			Button(Menu("valriliaChoice"), "Play", "");
			SystemGUIMenu ingame = Menu("ingame");
			Button(ingame, "Resume", "");
			// The exit button joins the same ingame menu as Resume, with drawOrder 1.
			// ClickControl("Quit Valrilia") in the first test reaches it through that menu.
			Scene.Add<ExitValriliaButton>(Child(s_gui.gameObject, "Quit Valrilia"), "m_menu", new SystemGUIMenuSignup { menu = ingame, drawOrder = 1 });
			Button(Menu("ingamePostValrilia"), "Continue", "");
			// The high-score display is told the Valrilia node's name, which the high-score test's
			// "Play Valrilia 2" click ends up loading.
			Scene.Add<ValriliaHighScoreDisplay>(Child(s_gui.gameObject, "High scores"), "m_area", Area(), "m_valriliaNodeName", "Valrilia");
			Scene.Add<Node>("Title", "m_titleInitOnly", true, "m_sceneHasGUI", false);
		});
		// The profile is created and made current after the build. Profile saves and loads in the
		// trophy test, and the name written to the score file, come from it.
		ProfileManager.CurrentProfile = ProfileManager.CreateProfile("Ann");
	}

	/// <summary>
	/// Creates a named object with a DontDestroyOnLoad component, so it outlives Node.LoadNode. The
	/// camera, state, lockout, fader, GUI and cheat console all need this.
	/// </summary>
	static GameObject Kept(string name)
	{
		GameObject g = new GameObject(name);
		g.AddComponent<DontDestroyOnLoad>();
		return g;
	}

	/// <summary>
	/// Moves g onto the IgnoreRaycast layer at z -100 and gives it a 4000 by 4000 box collider.
	/// That is far wider than the 768-unit-tall view. Returns the collider so the caller can hand
	/// it straight to a field.
	/// </summary>
	static Collider Blocker(GameObject g)
	{
		g.layer = (int)Layers.IgnoreRaycast;
		g.transform.position = new Vector3(0, 0, -100);
		BoxCollider c = g.AddComponent<BoxCollider>();
		c.size = new Vector3(4000, 4000, 1);
		return c;
	}

	/// <summary>
	/// Gives g a MeshRenderer with a material of its own. The tests later read that material's
	/// colour and texture, as on the fader and the gallery thumbnails.
	/// </summary>
	static Renderer Rend(GameObject g)
	{
		Renderer r = g.AddComponent<MeshRenderer>();
		r.material = new Material((Shader)null);
		return r;
	}

	/// <summary>
	/// Each menu gets a fresh rect asset 400 wide and 600 tall, with its left edge at 312 and its
	/// top at 100.
	/// </summary>
	static ScriptableRect Area()
	{
		ScriptableRect r = ScriptableObject.CreateInstance<ScriptableRect>();
		r.x = 312; r.y = 100; r.width = 400; r.height = 600;
		return r;
	}

	/// <summary>
	/// Adds a menu object under the GUI, named after its mode. The same string is stored as
	/// m_menuName.
	/// </summary>
	static SystemGUIMenu Menu(string mode)
	{
		return Scene.Add<SystemGUIMenu>(Child(s_gui.gameObject, mode), "m_menuName", mode, "m_area", Area());
	}

	/// <summary>
	/// Hangs a StateChangeButton under the menu, labelled with tagged text for label. The button
	/// signs up to that menu.
	/// </summary>
	static void Button(SystemGUIMenu menu, string label, string push)
	{
		Scene.Add<StateChangeButton>(Child(menu.gameObject, label), "m_buttonLabel", Scene.TaggedText(label), "m_statePushed", push,
			"m_menu", new SystemGUIMenuSignup { menu = menu });
	}

	/// <summary>
	/// Looks up a variable by name and casts it. The name must be one of the StateBools passed to
	/// World or Scene.Var, or the cast fails.
	/// </summary>
	static StateBool Bool(string name)
	{
		return (StateBool)StateManager.FindVariable(name);
	}

	/// <summary>
	/// Creates a named object under parent at local (x, y, 0). Callers that need a depth set the
	/// position themselves afterwards.
	/// </summary>
	static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent.transform;
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}

	/// <summary>
	/// True when the engine's GUI found a control with exactly this text in the last drawn frame.
	/// </summary>
	static bool Drawn(string text)
	{
		return Engine.FindControl(text) != null;
	}

	// ---- Valrilia ----

	static ValriliaToast Toast(string name)
	{
		// A toast with a background renderer, no text renderers, and a one-second colour cycle.
		// The tests read its Show flag.
		GameObject g = new GameObject(name);
		return Scene.Add<ValriliaToast>(g, "m_background", Rend(g), "m_text", new Renderer[0], "m_textColor", new Gradient(), "m_textColorPeriod", 1f);
	}

	static Number3D Digits(string name)
	{
		// Each digit display clones its own "Digit" placard prefab, and starts with an empty
		// display string.
		GameObject plackard = Engine.Prefab("Digit");
		Rend(plackard);
		return Scene.Add<Number3D>(name, "plackardMesh", plackard.transform, "initialDisplay", "");
	}

	static GameObject Fx(string name)
	{
		// An effect prefab with a renderer, a one-second "show" clip and an empty particle group.
		// The game spawns clones named "<name>(Clone)", which the tests find with GameObject.Find.
		GameObject g = Engine.Prefab(name);
		Rend(g);
		g.AddComponent<Animation>().clip = new AnimationClip("show", 1f);
		Scene.Add<ParticleSystemGroup>(g, "m_systems", new ParticleSystem[0]);
		return g;
	}

	static Gem GemPrefab(int type)
	{
		// Builds gem prefab number `type`, with a 20-unit click collider, a mover, and normal and
		// burnt children. The burn test toggles those two children.
		GameObject g = Engine.Prefab("Gem " + type);
		g.AddComponent<SphereCollider>().radius = 20;
		g.AddComponent<Mover>();
		GameObject fx = Child(g, "Sparkle");
		fx.AddComponent<ParticleEmitter>();
		fx.AddComponent<ParticleRenderer>();
		// Gems burn for 6 seconds, and every type is matchable. Of the five types built in
		// ValriliaScene (0 to 4), only 4 is kept out of normal spawning.
		return Scene.Add<Gem>(g, "type", type, "m_normalRenderer", Child(g, "Normal"), "m_burntRenderer", Child(g, "Burnt"), "m_burnTime", 6f,
			"m_fireParticles", Child(g, "Fire").AddComponent<ParticleSystem>(), "m_pureParticles", new ParticleSystem[0], "m_matchable", true, "m_normalSpawn", type != 4);
	}

	static Bucket MakeBucket(string name, float x)
	{
		// Makes a bucket as a 150-unit box at (x, 0). The gems it holds are parented under its
		// "Gems" child.
		GameObject b = Scene.Box(name, x, 0, 150);
		GameObject ice = Child(b, "Ice");
		Sprite iceSprite = ice.AddComponent<Sprite>();
		// The ice stays hidden until the bucket is frozen, and the adversary test checks the
		// renderer turning on.
		iceSprite.renderer.enabled = false;
		// Two crack stages are named so the adversary test can read which one the ice shows:
		// "Whole" when first frozen, "Cracked" after clicks.
		SpriteUV[] cracks = { UV(150, 150), UV(150, 150) };
		cracks[0].name = "Cracked";
		cracks[1].name = "Whole";
		return Scene.Add<Bucket>(b, "m_gemParent", Child(b, "Gems").transform, "m_fireParticles", new[] { Child(b, "Fire").AddComponent<ParticleSystem>() },
			"m_frozenSprite", iceSprite, "m_frozenSpriteUVs", cracks);
	}

	/// <summary>
	/// Set each time the Valrilia scene is built, and read by every Valrilia helper and test after
	/// Node.LoadNode("Valrilia").
	/// </summary>
	static ValriliaManager s_valrilia;
	static ValriliaTutorial s_tutorial;

	// The Valrilia scene as its file holds it: a node, the table with a central bucket and two outer ones, the gem prefabs,
	// indicator, mojo meter, clock, toasts, trophy presenter, tutorial pages, the adversary's claws and bomb,
	// and the menu button. The adversary wakes at m_adversaryWakeScore and each hazard from its own score.
	static void ValriliaScene(System.Action<ValriliaManager> more = null)
	{
		// Only registers the builder. Nothing below runs until Node.LoadNode("Valrilia"), so
		// s_valrilia and s_tutorial are null before then.
		Engine.RegisterScene("Valrilia", () =>
		{
			Scene.Add<Node>("Valrilia", "m_sceneHasGUI", false);
			Scene.Add<SpecialFX>("SpecialFX", "bannerDisplay", Banner());
			GameObject indicator = new GameObject("Indicator");
			GameObject bar = new GameObject("Mojo add");
			Rend(bar);
			GameObject page1 = new GameObject("Page 1"), page2 = new GameObject("Page 2");
			GameObject tutorial = new GameObject("Tutorial");
			// Each page holds one button. TutorialButton finds the tutorial through the page's
			// parent, so the pages are parented here before those calls.
			s_tutorial = Scene.Add<ValriliaTutorial>(tutorial, "m_pages", new[] { page1, page2 });
			page1.transform.parent = page2.transform.parent = tutorial.transform;
			TutorialButton(page1, "Next", "m_nextPage");
			TutorialButton(page2, "Play", "m_endTutorial");
			// The tutorial starts inactive, and the first test checks that the game turns it on
			// after "Play".
			tutorial.SetActive(false);
			// One empty action queue stands in for the wake-up, freeze, ignite and bomb deploy
			// sequences set below.
			ActionQueue adversary = Scene.Add<ActionQueue>("Adversary", "m_actions", new ActionQueueElement[0]);
			Scene.Add<Subtitles>("Subtitles", "m_subtitleBacking", Rend(new GameObject("Backing")).gameObject, "m_portraitSprite", SpriteAt("Portrait", 0, -900, 0, UV(50, 50)),
				"m_characters", new SubtitleCharacter[0], "guiskin", new GUISkin(), "m_subtitleTransitionTime", 0.1f);
			GameObject menuButton = Scene.Box("Menu button", 450, 330, 60);
			Rend(menuButton);
			menuButton.AddComponent<MenuButton>();
			menuButton.AddComponent<FadingButton3DValriliaOverride>();
			// Every adversary threshold defaults to 1000000, which keeps the adversary asleep in a
			// game scoring a few hundred. Tests lower the thresholds through the `more` callback.
			// The exit node "Harbour" is where quitting or running out of time leads.
			s_valrilia = Scene.Add<ValriliaManager>("Valrilia", "m_centralBucket", MakeBucket("Centre", 0),
				"m_buckets", new[] { MakeBucket("West", -250), MakeBucket("East", 250) },
				"m_gemPrefabs", Enumerable.Range(0, 5).Select(GemPrefab).ToArray(), "m_initialGems", 3,
				"m_indicator", Scene.Add<Indicator>(indicator, "arrowGraphic", Child(indicator, "Arrow"), "bucketGlow", Child(indicator, "Glow"),
					"bigBucketGlow", Child(indicator, "Big glow"), "pipGlow", Child(indicator, "Pip")),
				"m_mojoMeter", Scene.Add<MojoMeterDisplay>("Mojo meter", "m_fullBar", new GameObject("Mojo full"), "m_addBar", bar, "m_addColor", new Gradient(),
					"m_normalParticlePrefab", Fx("Mojo normal").GetComponent<ParticleSystemGroup>(), "m_pureParticlePrefab", Fx("Mojo pure").GetComponent<ParticleSystemGroup>(),
					"m_superParticlePrefab", Fx("Mojo super").GetComponent<ParticleSystemGroup>(), "m_superPureParticlePrefab", Fx("Mojo super pure").GetComponent<ParticleSystemGroup>()),
				"m_mojoModeEffect", Scene.Add<MojoModeEffect>("Mojo effect", "m_animations", new Animation[0]),
				"m_mojoSelectorPrefab", Fx("Selector"), "m_mojoSelectionSfx", new AudioClip[3], "m_mojoActiveTime", 10f, "m_mojoDecayMin", 0f, "m_mojoDecayMax", 0f, "m_mojoDecayMaxRound", 1,
				"m_normalMojoBonus", 0.1f, "m_superMojoBonus", 0.2f, "m_pureMojoMultiplier", 2f, "m_pointsPerGem", 100f, "m_pointsPerSuperGem", 300f,
				"m_pureScoreMultiplier", 2f, "m_flamingScoreMultiplier", 2f, "m_timeLimit", 100f, "m_timeGainedPerLevel", 30f, "m_speedBonuses", new TimeBonus[0],
				"m_speedBonusToast", Toast("Speed toast"), "m_speedBonusText", new GameObject("Speed").AddComponent<SpriteText>(),
				"m_timeDisplay", Digits("Clock"), "m_timeLowSounds", new AudioClip[4], "m_timeAddedToast", Toast("Time toast"),
				"m_timeAddedText", new GameObject("Time added").AddComponent<SpriteText>(), "m_levelClearToast", Toast("Clear toast"),
				"m_levelClearText", new GameObject("Level clear").AddComponent<LevelClearText>(), "m_roundEndCollectTime", 0.1f,
				"m_pureMatchPrefab", Fx("Pure match"), "m_superMatchPrefab", Fx("Super match"),
				"m_trophyPresenter", Presenter(),
				"m_tutorial", s_tutorial, "m_showedTutorialVar", Bool("showedTutorial"), "m_showedMojoTutorialVar", Bool("showedMojo"),
				"m_mojoTutorial", Scene.Add<ActionQueue>("Mojo tutorial", "m_actions", new ActionQueueElement[0]),
				"m_adversaryWakeScore", 1000000, "m_canFreezeScore", 1000000, "m_canIgniteScore", 1000000, "m_canBombScore", 1000000,
				"m_adversaryWakeUp", adversary, "m_freezeDeploy", adversary, "m_igniteDeploy", adversary, "m_bombDeploy", adversary,
				"m_showedFreezeTutorialVar", Bool("showedFreeze"), "m_showedIgniteTutorialVar", Bool("showedIgnite"), "m_showedBombTutorialVar", Bool("showedBomb"),
				"m_aggroPerSecond", 1f, "m_aggroFreezeCost", 1f, "m_aggroIgniteCost", 3f, "m_aggroBombCost", 1f, "m_aggroInterval", 1f, "m_freezeTime", 10f, "m_aggroRampUpRounds", 5f, "m_aggroRampUpMax", 2f,
				"m_freezer", Claw("Freezer"), "m_flamer", Claw("Flamer"), "m_bomb", Bomb(), "m_gears", new GameObject[0],
				"m_table", Scene.Add<MojoGraphics>(SpriteAt("Table", 0, 0, 10, UV(600, 600)).gameObject, "m_altSpriteUV", UV(600, 600)).gameObject,
				"m_tableAccelerationCurve", new AnimationCurve(), "m_tableRotateSpeedMaxRounds", 1, "m_exitNode", "Harbour");
			// The score display lives on the manager's own object.
			Number3D total = Digits("Score");
			ValriliaToast unlock = Toast("Unlock toast");
			// The unlock toast plays a 3-second "show" clip.
			unlock.gameObject.AddComponent<Animation>().clip = new AnimationClip("show", 3f);
			// m_trophyScores is empty by default, so no trophy can be won unless a test fills it.
			// The presenter is found by type because Presenter() already built it inside this same
			// builder.
			Scene.Set(s_valrilia.GetComponent<ScoreDisplay>(), "totalDisplay", total, "prizePrefab", Chunk("Prize"), "penaltyPrefab", Chunk("Penalty"),
				"countSpeed", 10f, "m_trophyScores", new int[0], "m_gotTrophyVars", new StateBool[0], "m_trophyPresenter", Object.FindObjectOfType(typeof(ValriliaTrophyPresenter)),
				"m_trophyUnlockToast", unlock, "m_trophyUnlockSprite", new GameObject("Unlock trophy").AddComponent<Sprite>());
			// Runs last, after every field is set, so a test's overrides win over the defaults
			// above.
			if (more != null)
				more(s_valrilia);
		});
	}

	// The banner over the table: a sprite and its additive copy under one animation, with a texture and clip for each moment.
	static BannerDisplay Banner()
	{
		// Builds the banner as a sprite and its additive copy under one Animation.
		GameObject g = new GameObject("Banner");
		Sprite normal = Child(g, "Banner normal").AddComponent<Sprite>();
		// The normal sprite starts hidden. BannerShown reads that as "no banner".
		normal.renderer.enabled = false;
		BannerDisplay banner = Scene.Add<BannerDisplay>(g, "m_animationRoot", g.AddComponent<Animation>(), "m_normalVersion", normal,
			"m_additiveVersion", Child(g, "Banner add").AddComponent<Sprite>());
		// For each of the four moments, the normal UV is named after the moment, so BannerShown
		// returns "ready", "go", "levelUp" or "timesUp". Each moment also gets its own 2-second
		// clip.
		foreach (string moment in new[] { "ready", "go", "levelUp", "timesUp" })
		{
			SpriteUV uv = UV(400, 100);
			uv.name = moment;
			Scene.Set(banner, moment + "Texture", uv, moment + "AddTexture", UV(400, 100), moment + "Anim", new AnimationClip(moment, 2f));
		}
		return banner;
	}

	static string BannerShown()
	{
		// Reads the normal banner sprite: the name of its current UV while it renders, or null
		// while it is hidden.
		Sprite banner = GameObject.Find("Banner normal").GetComponent<Sprite>();
		return banner.renderer.enabled ? banner.m_spriteUV.name : null;
	}

	static Sprite Animated(GameObject g, float clip)
	{
		// The clip is named after the object, with the length given.
		g.AddComponent<Animation>().clip = new AnimationClip(g.name, clip);
		return Scene.Add<Sprite>(g, "m_spriteUV", UV(50, 50));
	}

	static SpriteAnimation Sequence(GameObject g)
	{
		// A two-frame sequence at 0.2 seconds a frame. Its clip is also 0.2 seconds long.
		SpriteSequence seq = ScriptableObject.CreateInstance<SpriteSequence>();
		seq.sprites = new[] { UV(50, 50), UV(50, 50) };
		return Scene.Add<SpriteAnimation>(Animated(g, 0.2f).gameObject, "m_sequence", seq, "m_secondsPerFrame", 0.2f);
	}

	static ParticleSystem Spray(GameObject g)
	{
		ParticleSystem p = g.AddComponent<ParticleSystem>();
		// The spray's duration is one second.
		p.duration = 1f;
		return p;
	}

	// The adversary's claw: a warning light, a cover, and the spray at its tip (no joints: it stays where it is).
	static RobotClaw Claw(string name)
	{
		GameObject g = new GameObject(name);
		// With an empty m_joints array, deploying reduces to the two 0.3-second stages, the spray
		// and the cover animation.
		return Scene.Add<RobotClaw>(g, "m_joints", new RobotClawJoint[0], "m_tip", Child(g, name + " tip"), "m_deployTimeStage1", 0.3f, "m_deployTimeStage2", 0.3f,
			"m_particles", Spray(Child(g, name + " spray")), "m_covering", Sequence(Child(g, name + " cover")), "m_warningSprite", Animated(Child(g, name + " warning"), 0.5f));
	}

	static Bomb Bomb()
	{
		// Places the bomb at (0, 300).
		GameObject g = Scene.Box("Bomb", 0, 300, 10);
		Sprite warn = Animated(Child(g, "Bomb warning"), 0.3f);
		// The bomb's countdown uses its own digit display named "Countdown". With m_detTime 3, the
		// mojo test waits for that display to read "2" and then empty before looking for the
		// "Blast" clone.
		return Scene.Add<Bomb>(g, "m_detTime", 3f, "m_minTriples", 1, "m_rollout", Sequence(Child(g, "Rollout")), "m_cover", Sequence(Child(g, "Bomb cover")),
			"m_warnAnimation", warn.animation, "m_extendAnimation", g.AddComponent<Animation>(), "m_extendClip", new AnimationClip("out", 0.3f), "m_retractClip", new AnimationClip("in", 0.3f),
			"m_fuseSystem", Spray(Child(g, "Fuse")), "m_detEffectPrefab", Fx("Blast"), "m_detEffectSpawnPoint", g, "m_countdownDisplay", Digits("Countdown"), "m_sfxChime", new AudioClip("chime", 1f));
	}

	// The trophy presenter in its close-up (a zoomup shown through a window quad that passes clicks on), with one trophy
	// and its case on the shelf.
	static ValriliaTrophyPresenter Presenter()
	{
		// The trophy room sits at y 3000, far outside the main camera's view, so only the trophy
		// camera sees it.
		GameObject root = new GameObject("Trophy room"), window = new GameObject("Trophy window"), quad = Child(window, "Trophy view", 0, 0);
		root.transform.position = new Vector3(0, 3000, 0);
		window.transform.position = new Vector3(0, 0, -300);
		// The 512 by 384 quad matches the trophy camera's view. With orthographic size 192, that
		// view is 384 units tall.
		quad.transform.localScale = new Vector3(512, 384, 1);
		quad.AddComponent<BoxCollider>();
		Rend(quad);
		Camera cam = Scene.Add<Camera>(Child(root, "Trophy camera", 0, 0), "orthographicSize", 192f);
		cam.transform.position = new Vector3(0, 3000, -500);
		// Clicks on the quad are passed to the trophy camera. The trophy test's click at (0, 0,
		// -300) therefore reaches the "Continue" box at y 3000.
		quad.AddComponent<InputTransferrer>().m_targetCamera = cam;
		Scene.Add<Zoomup>("Trophy zoomup", "m_blocker", Blocker(new GameObject("Trophy blocker")).gameObject, "m_root", root, "m_zoomupCamera", cam, "m_inCamera", s_cam,
			"m_window", window, "m_renderer", quad, "m_origin", window.transform);
		// The continue collider sits at y 3000 under the room, so it can only be hit through the
		// transferred click.
		GameObject cont = Scene.Box("Continue", 0, 3000, 1000, root);
		SubtitledAudio well = ScriptableObject.CreateInstance<SubtitledAudio>();
		well.lines = new[] { new SubtitleLine { speaker = "Zem", endTime = 2f, text = "Well played!" } };
		// One entry each for the award, progress and unlock texts. The trophy test waits for these
		// strings in this order: award, then unlock, then progress.
		TaggedText[] award = { Scene.Var<TaggedText>("") }, progress = { Scene.Var<TaggedText>("") }, unlocked = { Scene.Var<TaggedText>("") };
		award[0].text = "The Gold Gem";
		progress[0].text = "Top trophy won";
		unlocked[0].text = "Concept art unlocked";
		// The shelf case at (400, 300) is hidden while the close-up plays. The trophy test checks
		// that it reappears after the click.
		Sprite onShelf = SpriteAt("Trophy case", 400, 300, 0, UV(40, 40));
		ValriliaTrophyPresenter presenter = Scene.Add<ValriliaTrophyPresenter>("Trophies", "m_zoomup", GameObject.Find("Trophy zoomup").GetComponent<Zoomup>(),
			"m_toast", Toast("Trophy toast"), "m_textDisplay", new GameObject("Trophy text").AddComponent<SpriteText>(), "m_awardText", award, "m_progressText", progress,
			"m_conceptUnlockedText", unlocked[0], "m_trophySprite", Child(root, "Trophy").AddComponent<Sprite>(), "m_trophyCaseSprites", new[] { onShelf }, "m_trophyUVs", new[] { UV(200, 200) },
			"m_particleGroups", new[] { Scene.Add<ParticleSystemGroup>("Trophy sparkle", "m_systems", new ParticleSystem[0]) }, "m_continueCollider", cont, "m_rewardSubtitle", well);
		// The continuer on the continue box is what turns off the presenter's Wait flag when that
		// box is clicked.
		Scene.Add<ValriliaTrophyPresenterContinuer>(cont, "m_presenter", presenter);
		return presenter;
	}

	static ScoreChunk Chunk(string name)
	{
		// A prize or penalty chunk is an effect prefab that carries its own digit display.
		GameObject g = Fx(name);
		return Scene.Add<ScoreChunk>(g, "m_number3D", Digits(name + " digits"));
	}

	static void TutorialButton(GameObject page, string name, string kind)
	{
		// The button is a 100-unit box at y -200, pulled forward to z -60. The first test clicks
		// (0, -200, -60) once for "Next" on page 1 and again for "Play" on page 2.
		GameObject b = Scene.Box(name, 0, -200, 100, page);
		b.transform.position = new Vector3(0, -200, -60);
		// `kind` is the field name to set to true, so one helper makes both the next-page and
		// end-tutorial buttons. The page must already be parented under the tutorial.
		Scene.Add<ValriliaTutorialButton>(b, kind, true, "m_tutorial", page.transform.parent.GetComponent<ValriliaTutorial>(), "m_sprite", b.AddComponent<Sprite>());
	}

	[Fact]
	public void ValriliaIsPlayedByClicksAndItsFinalScoreIsSavedAndShown()
	{
		// The tutorial flags are registered but left false, so the tutorial pages appear before
		// the banner.
		World("showedTutorial", "showedMojo");
		ValriliaScene();
		// Registers the exit node so quitting has a scene to load.
		Harbour();
		Node.LoadNode("Valrilia");
		// Under the title node, "Play" is drawn only after the scene has had a second to open its
		// menu.
		Engine.Run(1f);
		Assert.True(Drawn("Play"));
		Engine.ClickControl("Play");
		Engine.Run(1f);
		Assert.True(s_tutorial.gameObject.activeSelf);
		Scene.Click(s_cam, new Vector3(0, -200, -60));
		Scene.Click(s_cam, new Vector3(0, -200, -60));
		Assert.False(s_tutorial.gameObject.activeSelf);
		Assert.True(Bool("showedTutorial").Value);
		// Clicking "Play" on the last tutorial page ends the tutorial, and the game opens on the
		// "ready" banner before "go" three seconds later.
		Assert.Equal("ready", BannerShown());
		Engine.Run(3f);
		Assert.Equal("go", BannerShown());
		Assert.Equal(ValriliaGameState.SelectBucket, s_valrilia.GameState);

		// Three gems of one kind lie two in one bucket, one in the other. Clicking the pair pours it into the centre;
		// each gem clicked there goes to the bucket the indicator points at, round the table.
		Bucket centre = s_valrilia.CentralBucket, pair = Outer().First(b => b.Gems.Count == 2), single = pair.nextBucket;
		Scene.Click(s_cam, pair);
		Engine.Run(1f);
		Assert.Equal(2, centre.Gems.Count);
		Assert.Equal(ValriliaGameState.SelectGem, s_valrilia.GameState);
		Assert.Same(single, ((Indicator)Object.FindObjectOfType(typeof(Indicator))).CurrentBucket);
		Scene.Click(s_cam, centre.Gems[0]);
		Engine.Run(1f);
		// The first gem taken from the centre goes to the bucket holding the single gem, which now
		// has two.
		Assert.Equal(2, single.Gems.Count);
		// The indicator has moved on round the table, so the second centre gem goes back to the
		// pair's bucket. That leaves one gem there, as asserted below.
		Scene.Click(s_cam, centre.Gems[0]);
		Engine.Run(1f);
		Assert.Equal(ValriliaGameState.SelectBucket, s_valrilia.GameState);
		Assert.Single(pair.Gems);
		// A lone gem clicked moves on to the next bucket: three alike there make a pure match, scored and replaced by a super gem.
		Scene.Click(s_cam, pair);
		Engine.Run(2.5f);
		// 600 is what this one pure match scores under the scene's settings. Later tests reuse the
		// same number for the saved and shown score.
		Assert.Equal("600", s_valrilia.GetComponent<ScoreDisplay>().totalDisplay.display);
		Assert.NotNull(GameObject.Find("Pure match(Clone)"));

		// The board is cleared, time is added and the next round is laid out; the clock stands while the menu is open.
		Engine.Run(12f);
		// The next round is laid out with m_initialGems, which is 3 here.
		Assert.Equal(3, s_valrilia.TotalGemCount);
		Assert.Equal(ValriliaGameState.SelectBucket, s_valrilia.GameState);
		// The click hits the menu button at (450, 330) and opens the ingame menu.
		Scene.Click(s_cam, new Vector3(450, 330, 0));
		Engine.Run(1f);
		Number3D clock = GameObject.Find("Clock").GetComponent<Number3D>();
		string shown = clock.display;
		Engine.Run(3f);
		Assert.Equal(shown, clock.display);

		// "Quit Valrilia" saves the score and leaves for the exit node, where the final score is shown until the menu is closed.
		Engine.ClickControl("Quit Valrilia");
		Engine.Run(2f);
		Assert.Equal("Harbour", Application.loadedLevelName);
		// The score file holds one line per entry, the profile name and score separated by a tab.
		Assert.Equal(new[] { "Ann\t600" }, File.ReadAllLines(Paths.GameAppDataPath + "zemscore.txt"));
		Assert.Equal("600", GameObject.Find("Final").GetComponent<SpriteText>().Text);
		Assert.True(GameObject.Find("Final toast").GetComponent<ValriliaToast>().Show);
		Engine.ClickControl("Continue");
		Engine.Run(1f);
		Assert.False(GameObject.Find("Final toast").GetComponent<ValriliaToast>().Show);
	}

	/// <summary>
	/// Registers the exit node with a final-score toast that shows the score carried over from the
	/// game.
	/// </summary>
	static void Harbour()
	{
		Engine.RegisterScene("Harbour", () =>
		{
			Scene.Add<Node>("Harbour");
			Scene.Add<FinalScoreToast>("Final score", "m_toast", Toast("Final toast"), "m_scoreText", new GameObject("Final").AddComponent<SpriteText>());
		});
	}

	static Bucket[] Outer()
	{
		// Every bucket except the centre, which in ValriliaScene means the west and east buckets.
		return Object.FindObjectsOfType(typeof(Bucket)).Cast<Bucket>().Where(b => b != s_valrilia.CentralBucket).ToArray();
	}

	static void RunUntil(System.Func<bool> done)
	{
		// Steps at most 1800 frames, stopping as soon as the condition holds. The assert after the
		// loop fails the test if the frame budget ran out first.
		for (int i = 0; i < 1800 && !done(); i++)
			Engine.Frame();
		Assert.True(done());
	}

	// Starts a game (tutorials seen) and plays as a player would until a match is made: a lone gem is sent on to where
	// two of its kind lie; else the smallest heap is poured out, each gem going where two of its kind lie if it can.
	static void PlayToMatch(System.Action<ValriliaManager> scene)
	{
		// "trophy" is registered only for the trophy test's gotTrophy variable. The flags are also
		// saved on the profile before the scene loads, so every tutorial is skipped.
		World("showedTutorial", "showedMojo", "showedFreeze", "showedIgnite", "showedBomb", "trophy");
		foreach (string v in new[] { "showedTutorial", "showedMojo", "showedFreeze", "showedIgnite", "showedBomb" })
			Bool(v).Value = true;
		ProfileManager.CurrentProfile.Save();
		ValriliaScene(scene);
		Node.LoadNode("Valrilia");
		Engine.Run(1f);
		Engine.ClickControl("Play");
		// 3.5 seconds covers the "ready" banner and the switch to bucket selection.
		Engine.Run(3.5f);
		Bucket centre = s_valrilia.CentralBucket;
		int before = s_valrilia.TotalGemCount;
		// A match removes gems, so the loop ends once the total falls below its count at the
		// start. It gives up after 12 one-second clicks.
		for (int i = 0; i < 12 && s_valrilia.TotalGemCount >= before; i++)
		{
			if (s_valrilia.GameState == ValriliaGameState.SelectGem)
			{
				Bucket to = ((Indicator)Object.FindObjectOfType(typeof(Indicator))).CurrentBucket;
				// In gem selection, picks the centre gem whose type already has two in the bucket
				// the indicator points at. Otherwise it takes the first gem.
				Scene.Click(s_cam, (centre.Gems.FirstOrDefault(g => to.GemsOfType(g.type).Count == 2) ?? centre.Gems[0]).transform.position);
			}
			else
				Scene.Click(s_cam, (Outer().FirstOrDefault(b => b.Gems.Count == 1 && b.nextBucket.GemsOfType(b.Gems[0].type).Count == 2)
					?? Outer().Where(b => b.Gems.Count > 1).OrderBy(b => b.Gems.Count).First()).transform.position);
			Engine.Run(1f);
		}
		Assert.True(s_valrilia.TotalGemCount < before);
	}

	[Fact]
	public void TheAdversarysClawsFreezeAndIgniteBucketsTheIceIsSmashedByClicksAndFlamingGemsBurn()
	{
		// Past 500 the adversary wakes when the round ends; it can freeze from the start and ignite from 500 on.
		PlayToMatch(v => Scene.Set(v, "m_adversaryWakeScore", 500, "m_canIgniteScore", 500));
		// 500 is below the 600 the first match scores, so the adversary wakes once that round
		// ends.
		RunUntil(() => Outer().Any(b => b.Frozen));
		Bucket frozen = Outer().First(b => b.Frozen);
		Sprite ice = frozen.transform.Find("Ice").GetComponent<Sprite>();
		Assert.True(ice.renderer.enabled);
		Assert.Equal("Whole", ice.m_spriteUV.name);
		Assert.True(GameObject.Find("Freezer spray").GetComponent<ParticleSystem>().isPlaying);
		// Six clicks only crack the ice. The loop below clicks at most ten more times until the
		// bucket thaws.
		for (int i = 0; i < 6; i++)
			Scene.Click(s_cam, frozen);
		Assert.Equal("Cracked", ice.m_spriteUV.name);
		for (int i = 0; i < 10 && frozen.Frozen; i++)
			Scene.Click(s_cam, frozen);
		Assert.False(frozen.Frozen || ice.renderer.enabled);

		// The flamer sets a bucket alight: the bucket and each gem in it burn, and when their time is out the gems are burnt
		// and can no longer be matched, which ends the round.
		RunUntil(() => Outer().Any(b => b.Flaming));
		Bucket alight = Outer().First(b => b.Flaming);
		// The first gem in the burning bucket is watched until it burns.
		Gem gem = alight.Gems[0];
		Assert.True(alight.transform.Find("Fire").GetComponent<ParticleSystem>().isPlaying);
		Assert.True(gem.transform.Find("Fire").GetComponent<ParticleSystem>().isPlaying);
		RunUntil(() => gem.Burnt);
		Assert.True(gem.transform.Find("Burnt").gameObject.activeSelf);
		Assert.False(gem.transform.Find("Normal").gameObject.activeSelf);
		// One frame after the burn, the game has seen that no match is left and stopped taking
		// clicks.
		Engine.Frame();
		Assert.Equal(ValriliaGameState.NoClick, s_valrilia.GameState);
	}

	[Fact]
	public void MojoModeTakesAnyThreeAlikeAndTheAdversarysBombDropsMoreGems()
	{
		// Three gems at 0.4 fill the mojo meter while gems are left: the table shows its mojo face and any three alike may be picked;
		// the selectors that appear then show their mojo face too.
		SpriteUV mojo = null;
		// Six initial gems leave some on the table after a match, which the mojo meter needs. A
		// threshold of 1 wakes the adversary and lets it bomb after the very first round. The
		// replacement selector prefab's mojo UV is captured in `mojo` so it can be checked later.
		PlayToMatch(v => Scene.Set(v, "m_initialGems", 6, "m_normalMojoBonus", 0.4f, "m_adversaryWakeScore", 1, "m_canBombScore", 1,
			"m_mojoSelectorPrefab", Scene.Add<MojoGraphics>(Scene.Add<Sprite>(Engine.Prefab("Selector"), "m_spriteUV", UV(50, 50)).gameObject, "m_altSpriteUV", mojo = UV(50, 50)).gameObject));
		Sprite table = GameObject.Find("Table").GetComponent<Sprite>();
		SpriteUV plain = table.m_spriteUV;
		RunUntil(() => s_valrilia.GameState == ValriliaGameState.MojoMode);
		Engine.Run(0.5f);
		Assert.NotSame(plain, table.m_spriteUV);
		// Gems still on the table that are not super gems. The assert expects exactly three of
		// them.
		Gem[] three = Object.FindObjectsOfType(typeof(Gem)).Cast<Gem>().Where(g => !g.inFinale && g.type != Gem.superType).ToArray();
		Assert.Equal(3, three.Length);
		Scene.Click(s_cam, three[0]);
		Scene.Click(s_cam, three[1]);
		Assert.NotNull(three[1].transform.Find("Selector(Clone)"));
		Assert.Same(mojo, three[1].transform.Find("Selector(Clone)").GetComponent<Sprite>().m_spriteUV);
		Scene.Click(s_cam, three[2]);
		Engine.Run(1.5f);
		// Destroyed Unity objects convert to false, so this holds once all three picked gems are
		// gone.
		Assert.True(three.All(g => !g));
		Assert.Same(plain, table.m_spriteUV);

		// The round is over; the adversary wakes, and after its first freeze it drops the bomb: a countdown, then a blast of new gems.
		Number3D countdown = GameObject.Find("Countdown").GetComponent<Number3D>();
		// With a 3-second fuse, "2" is shown partway through the countdown. The gem count taken
		// there is compared with the count after the blast.
		RunUntil(() => countdown.display == "2");
		int gems = s_valrilia.TotalGemCount;
		RunUntil(() => countdown.display == "");
		Assert.NotNull(GameObject.Find("Blast(Clone)"));
		Assert.True(s_valrilia.TotalGemCount > gems);
	}

	[Fact]
	public void ATrophyWonIsPresentedAfterTheRoundAndWhenTimeRunsOutTheScoreIsSavedAndShown()
	{
		PlayToMatch(v =>
		{
			// Fifteen seconds to start, plus fifteen per level, keeps the time-out within
			// RunUntil's frame budget.
			Scene.Set(v, "m_timeLimit", 15f, "m_timeGainedPerLevel", 15f);
			// One trophy at 500, which the 600 from the first match passes. Its flag is the
			// "trophy" variable that World registered.
			Scene.Set(v.GetComponent<ScoreDisplay>(), "m_trophyScores", new[] { 500 }, "m_gotTrophyVars", new[] { Bool("trophy") });
		});
		// Registered only after the match, but before time runs out and the game leaves for the
		// exit node.
		Harbour();
		Engine.Run(1f);
		Assert.True(Bool("trophy").Value);
		Assert.True(GameObject.Find("Unlock toast").GetComponent<ValriliaToast>().Show);

		// At the round's end the trophy is shown close up with its award and a spoken line until the player clicks on;
		// it then goes to its case on the shelf, and the unlocked art and the progress are told.
		ValriliaTrophyPresenter presenter = (ValriliaTrophyPresenter)Object.FindObjectOfType(typeof(ValriliaTrophyPresenter));
		SpriteText text = GameObject.Find("Trophy text").GetComponent<SpriteText>();
		GameObject shelf = GameObject.Find("Trophy case");
		RunUntil(() => presenter.Wait);
		Assert.Equal("The Gold Gem", text.Text);
		Assert.True(GameObject.Find("Trophy toast").GetComponent<ValriliaToast>().Show && Drawn("Well played!"));
		Assert.False(shelf.activeSelf);
		// The point (0, 0, -300) lies on the trophy window quad, and the click is passed through
		// to the continue box.
		Scene.Click(s_cam, new Vector3(0, 0, -300));
		Assert.False(presenter.Wait);
		RunUntil(() => text.Text == "Concept art unlocked");
		Assert.True(shelf.activeSelf);
		RunUntil(() => text.Text == "Top trophy won");
		// The presenter hands play back to bucket selection once it has finished.
		RunUntil(() => s_valrilia.GameState == ValriliaGameState.SelectBucket);

		// Nothing more is played: the clock runs out, the score is saved and shown where the player leaves for.
		Number3D clock = GameObject.Find("Clock").GetComponent<Number3D>();
		RunUntil(() => clock.display == "0:00");
		RunUntil(() => BannerShown() == "timesUp");
		RunUntil(() => Application.loadedLevelName == "Harbour");
		Engine.Run(1f);
		Assert.Equal(new[] { "Ann\t600" }, File.ReadAllLines(Paths.GameAppDataPath + "zemscore.txt"));
		Assert.Equal("600", GameObject.Find("Final").GetComponent<SpriteText>().Text);
		// Clearing the flag in memory and reloading the profile shows that the trophy was written
		// to the saved profile.
		Bool("trophy").Value = false;
		ProfileManager.CurrentProfile.Load();
		Assert.True(Bool("trophy").Value);
	}

	// ---- high scores ----

	[Fact]
	public void HighScoresShowTheTopTenAndTheProfilesBestThenPlayOrGoBack()
	{
		World();
		string[] others = { "Bo", "Cy", "Di", "Ed", "Flo", "Gus", "Hal", "Ida", "Jo", "Kit" };
		// The ten other entries score from 1000 down to 190, falling by 90 each. The current
		// profile's 50 is eleventh and a 10 is twelfth. The assertions expect the top ten and the
		// profile's own line drawn in yellow, and the twelfth left out.
		File.WriteAllLines(Paths.GameAppDataPath + "zemscore.txt", others.Select((n, i) => n + "\t" + (1000 - 90 * i)).Concat(new[] { "Ann\t50", "Zed\t10" }));
		// A bare Valrilia node is enough, because this test only checks that "Play Valrilia 2"
		// loads it.
		Engine.RegisterScene("Valrilia", () => Scene.Add<Node>("Valrilia node"));
		// One frame lets the persistent objects start before the main menu is opened.
		Engine.Frame();
		SystemGUI.StartMainMenu();
		Engine.Run(1f);
		Engine.ClickControl("High Scores");
		Engine.Run(1f);
		Assert.True(others.All(Drawn));
		Assert.Equal(Color.yellow, Engine.FindControl("Ann").Color);
		Assert.Equal(Color.yellow, Engine.FindControl("50").Color);
		Assert.Equal(Color.white, Engine.FindControl("Bo").Color);
		Assert.False(Drawn("Zed"));
		Engine.ClickControl("Back");
		Engine.Run(1f);
		Assert.Equal("main", SystemGUI.GetCurrentMode());
		Engine.ClickControl("High Scores");
		Engine.Run(1f);
		Engine.ClickControl("Play Valrilia 2");
		Engine.Run(2f);
		Assert.Equal("Valrilia", Application.loadedLevelName);
		// Loading Valrilia from the high-score screen closes the system menu.
		Assert.False(SystemGUI.IsOpen);
	}

	// ---- credits ----

	[Fact]
	public void CreditsRollWithTheCollectorsLineByOptionThenLeaveThroughWhite()
	{
		World("spoilers");
		// The collector's-line option is registered here. The test switches it on while the
		// credits roll.
		OptionBool ce = Scene.Var<OptionBool>("ce");
		// The credits leave for "Title" at the end. The spoiler flag is the "spoilers" bool from
		// World, left false.
		Engine.RegisterScene("Credits", () => Scene.Add<Credits>("Credits", "m_exitToLevel", "Title", "m_skin", new GUISkin(), "m_fadeTime", 0.2f,
			"m_baseDelay", 0.5f, "m_perNameDelay", 0.1f, "m_betweenEntryDelay", 0.1f, "m_initialWait", 0.5f, "m_showSpoilerCreditsVar", Bool("spoilers"), "m_showCESubtitleVar", ce));
		Engine.RegisterScene("Title", () => Scene.Add<Node>("Title node", "m_titleInitOnly", true));
		Node.LoadNode("Credits");
		Engine.Run(1f);
		Assert.True(Drawn("Empress of the Deep 3") && Drawn("Legacy of the Phoenix"));
		Assert.False(Drawn("Collector's Edition"));
		// The option is set through its field. One frame later the collector's line is drawn.
		Engine.Set(ce, "m_value", true);
		Engine.Frame();
		Assert.True(Drawn("Collector's Edition"));
		Engine.Run(1f);
		Assert.True(Drawn("Northgate Studio"));
		Assert.False(Drawn("Empress of the Deep 3"));
		bool white = false, thanks = false;
		// Steps up to 1200 frames until the title loads, noting whether the closing thanks line
		// was ever drawn, and whether the fader was ever visible in white.
		for (int i = 0; i < 30 * 40 && Application.loadedLevelName != "Title"; i++)
		{
			Engine.Frame();
			thanks |= Drawn("Mr. Pickering (for the coffee)");
			white |= FullscreenFader.Visible && GameObject.Find("Fader").renderer.material.color == Color.white;
		}
		Assert.True(thanks && white);
		Assert.Equal("Title", Application.loadedLevelName);
	}

	// ---- concept-art gallery ----

	static SpriteUV UV(float w, float h)
	{
		Atlas atlas = ScriptableObject.CreateInstance<Atlas>();
		atlas.texture = new Texture2D((int)w, (int)h);
		SpriteUV uv = ScriptableObject.CreateInstance<SpriteUV>();
		uv.atlas = atlas;
		uv.size = new Vector2(w, h);
		return uv;
	}

	static Sprite SpriteAt(string name, float x, float y, float z = 0, SpriteUV uv = null)
	{
		GameObject g = Scene.Box(name, x, y, 80);
		g.transform.position = new Vector3(x, y, z);
		return Scene.Add<Sprite>(g, "m_spriteUV", uv);
	}

	static Sprite PageButton(string name, float x, float y, ArtGalleryButtonMode mode)
	{
		Sprite s = SpriteAt(name, x, y, -20);
		Scene.Add<ArtGalleryButton>(s.gameObject, "m_mode", mode);
		return s;
	}

	[Fact]
	public void TheGalleryShowsUnlockedArtLargeAndPagesAndGivesTheHintForALockedTrophy()
	{
		// Trophy 1 is won and trophy 2 is not, so the first gallery page is open and the next is
		// locked.
		World("trophy 1", "trophy 2");
		Bool("trophy 1").Value = true;
		// Textures are registered under the resource paths the gallery loads by index. The test
		// asserts only on concepts 1 and 2.
		foreach (int i in new[] { 1, 2, 7, 8 })
			Engine.RegisterResource("Concept Art/ce concept " + i, new Texture2D(800, 600) { name = "concept " + i });
		ActionQueue open = null;
		GameObject large = null;
		ArtGalleryThumbnail[] thumbs = null;
		ValriliaToast toast = null;
		Engine.Build(() =>
		{
			// Two thumbnails at x -150 and 150, with indexes 0 and 1. Each has a mesh filter for
			// its rounded-rect mesh maker.
			thumbs = new[] { -150f, 150f }.Select((x, i) =>
			{
				GameObject t = Scene.Box("Thumb " + i, x, 0, 100);
				t.AddComponent<MeshFilter>();
				return Scene.Add<ArtGalleryThumbnail>(t, "m_graphic", Rend(t), "m_index", i, "m_meshMaker", t.AddComponent<RoundRectMeshMaker>(), "m_auxRenderers", new Renderer[0]);
			}).ToArray();
			large = new GameObject("Large view");
			GameObject mesh = Child(large, "Large mesh");
			Rend(mesh);
			// The large view starts hidden, and clicking a thumbnail opens it.
			large.SetActive(false);
			// Both trophies share this hint text, which is shown when a locked page is reached.
			TaggedText hint = Scene.TaggedText("Score 5000 in Valrilia to unlock");
			ArtGallery gallery = Scene.Add<ArtGallery>("Gallery", "m_largeTrophySprite", SpriteAt("Large trophy", 0, 200, 0), "m_largeTrophyUVs", new[] { UV(200, 200), UV(200, 200) },
				"m_smallTrophies", new[] { SpriteAt("Small 1", -300, -300, 0, UV(50, 50)), SpriteAt("Small 2", 300, -300, 0, UV(50, 50)) },
				"m_trophyVars", new[] { Bool("trophy 1"), Bool("trophy 2") }, "m_black", Rend(new GameObject("Black")).gameObject,
				"m_projectorSfx", new GameObject("Projector").AddComponent<AudioSource>(), "m_projectorGlow", Rend(new GameObject("Glow")),
				"m_thumbnails", thumbs, "m_largeView", large, "m_largeViewMesh", mesh,
				"m_pageLeftButton", PageButton("Left", -400, -100, ArtGalleryButtonMode.Prev), "m_pageRightButton", PageButton("Right", 400, -100, ArtGalleryButtonMode.Next),
				"m_pageDownButton", PageButton("Down", 0, -250, ArtGalleryButtonMode.Back), "m_largePageLeftButton", PageButton("Large left", -400, 250, ArtGalleryButtonMode.Prev),
				"m_largePageRightButton", PageButton("Large right", 400, 250, ArtGalleryButtonMode.Next), "m_largePageDownButton", PageButton("Large down", 0, 320, ArtGalleryButtonMode.Back),
				"m_pageLeftUV", UV(40, 40), "m_pageRightUV", UV(40, 40), "m_pageDownUV", UV(40, 40),
				"m_unlockToast", toast = Toast("Unlock toast"), "m_unlockToastText", new GameObject("Unlock text").AddComponent<SpriteText>(), "m_unlockText", new[] { hint, hint });
			GameObject q = new GameObject("Open gallery");
			// The queue plays a single action that opens gallery page 0.
			open = Scene.Add<ActionQueue>(q, "m_actions", new ActionQueueElement[] { Scene.Add<ArtGalleryAction>(q, "m_galleryIndex", 0) });
		});
		Engine.Frame();
		open.Play();    // as the trophy case's click launcher does
		Engine.Run(1.5f);
		Assert.True(thumbs.All(t => t.GetComponent<Renderer>().enabled));
		Assert.Equal("concept 1", thumbs[0].GetComponent<Renderer>().material.mainTexture.name);
		Assert.Equal("concept 2", thumbs[1].Texture.name);

		// Clicks the first thumbnail to open concept 1 in the large view.
		Scene.Click(s_cam, new Vector3(-150, 0, 0));
		Engine.Frame();
		Renderer view = large.transform.GetChild(0).renderer;
		Assert.True(large.activeSelf);
		Assert.Equal("concept 1", view.material.mainTexture.name);
		// The large mesh is scaled to the texture's 800 by 600 pixels.
		Assert.Equal(new Vector3(800, 600, 1), view.transform.localScale);
		// (400, 250) and (-400, 250) are the large view's next and previous buttons. (0, 320) is
		// its back button.
		Scene.Click(s_cam, new Vector3(400, 250, 0));
		Assert.Equal("concept 2", view.material.mainTexture.name);
		Scene.Click(s_cam, new Vector3(-400, 250, 0));
		Assert.Equal("concept 1", view.material.mainTexture.name);
		Scene.Click(s_cam, new Vector3(0, 320, 0));
		Assert.False(large.activeSelf);

		// The next trophy is locked: the gallery puts the art away and shows how to unlock it.
		Scene.Click(s_cam, new Vector3(400, -100, 0));
		Engine.Run(2.5f);
		Assert.True(toast.Show);
		Assert.Equal("Score 5000 in Valrilia to unlock", GameObject.Find("Unlock text").GetComponent<SpriteText>().Text);
		Assert.True(thumbs.All(t => !t.GetComponent<Renderer>().enabled));
		// (0, -250) is the page-down button, which closes the hint and leaves the gallery.
		Scene.Click(s_cam, new Vector3(0, -250, 0));
		Engine.Run(1.5f);
		Assert.False(toast.Show);
		Assert.False(GameObject.Find("Black").renderer.enabled);
	}

	// ---- cheat console ----

	static void Keys(string word)
	{
		// KeyCode names its letter keys A to Z, so each letter, after upper-casing, parses to its
		// key. A digit or any other character would make Enum.Parse throw.
		foreach (char c in word.ToUpper())
			Engine.Key((KeyCode)System.Enum.Parse(typeof(KeyCode), c.ToString()));
	}

	static void TypeInto(int textField, string text)
	{
		// Picks the n-th TextField among the controls drawn last frame. It presses 2 units inside
		// its corner to focus it, waits a frame, types the text, and waits a frame so the GUI
		// takes the text.
		Engine.Control field = Engine.Controls.Where(c => c.Kind == "TextField").ElementAt(textField);
		Engine.MouseDown(field.Rect.x + 2, field.Rect.y + 2);
		Engine.Frame();
		Engine.Type(text);
		Engine.Frame();
	}

	static void ClickBefore(string label)
	{
		// The state editor draws each flag's toggle just before the flag's label. This clicks the
		// control directly before the one whose text matches.
		int i = Engine.Controls.ToList().FindIndex(c => c.Text == label);
		Engine.Control c = Engine.Controls[i - 1];
		Engine.Click(c.Rect.x + 2, c.Rect.y + 2);
	}

	[Fact]
	public void TheCheatConsoleEditsSavesAndLoadsStateTeleportsCompletesChallengesAndFastForwards()
	{
		World("door open", "epilogue seen");
		// The console is kept across loads so it stays open after each teleport. Its fast-forward
		// rate of 2.5 becomes Time.timeScale below.
		Engine.Build(() => Scene.Add<Cheats>(Kept("Cheats"), "m_cheatSkin", new GUISkin(), "m_fastForwardRate", 2.5f));
		foreach (string node in new[] { "Harbour", "Beach" })
			Engine.RegisterScene(node, () => Scene.Add<Node>(node + " node"));
		// Three challenges in a chain. Of the two given locations, only "Beach", which belongs to
		// Epilogue, contains an "e". Typing "e" into the filter below therefore leaves Epilogue
		// alone.
		ChallengeGraph.Initialize(new TextAsset("begin\tStart\nend\nbegin\tOpen door\nr\tStart\nl\tHarbour\nc\tdoor open\nend\nbegin\tEpilogue\nr\tOpen door\nl\tBeach\nc\tepilogue seen\nend\n"));
		HintStatus.Fullness = 0;
		// A misspelt word followed by Alpha2 leaves the hint meter empty. Only the exact word,
		// then Alpha2, fills it to 1.
		Keys("chet");
		Engine.Key(KeyCode.Alpha2);
		Assert.Equal(0f, HintStatus.Fullness);
		Keys("cheat");
		Engine.Key(KeyCode.Alpha2);
		Assert.Equal(1f, HintStatus.Fullness);
		// The back-quote key opens the console, and the lockout is on while it is open.
		Engine.Key(KeyCode.BackQuote);
		Assert.True(Drawn("State Editor") && SkippableLockout.Active);

		// The teleporter loads a node by name; the state editor's toggle sets a story flag; a dump saved there
		// and loaded elsewhere brings back its state and place.
		Engine.ClickControl("Teleporter");
		TypeInto(0, "Harbour");
		Engine.ClickControl("Load Node");
		Engine.Run(1f);
		Assert.Equal("Harbour", Application.loadedLevelName);
		Engine.ClickControl("State Editor");
		ClickBefore("door open");
		Assert.True(Bool("door open").Value);
		Engine.ClickControl("State Loader");
		// Saved as "docks.dmp" under the app data path, which the next lines check.
		TypeInto(0, "docks");
		Engine.ClickControl("Save");
		string dump = Paths.GameAppDataPath + "docks.dmp";
		Assert.True(File.Exists(dump));
		Engine.ClickControl("Teleporter");
		TypeInto(0, "Beach");
		Engine.ClickControl("Load Node");
		Engine.Run(1f);
		// The flag is cleared after leaving for the beach, so loading the dump must bring back
		// both the flag and the harbour.
		Bool("door open").Value = false;
		Engine.ClickControl("State Loader");
		Engine.ClickControl("docks.dmp");
		Engine.Run(1f);
		Assert.True(Bool("door open").Value);
		Assert.Equal("Harbour", Application.loadedLevelName);
		Engine.ClickControl("Del");
		Assert.False(File.Exists(dump));
		Assert.False(Drawn("docks.dmp"));

		// The challenge-graph master lists every challenge, narrows by location, and completes one whose prerequisites are done.
		Engine.ClickControl("DAGMaster");
		Assert.True(Drawn("Start") && Drawn("Open door") && Drawn("Epilogue"));
		// The third text field on the DAG master panel is the one that filters by location.
		TypeInto(2, "e");
		Assert.True(Drawn("Epilogue") && !Drawn("Start") && !Drawn("Open door"));
		// Epilogue's prerequisite, "Open door", is done through the harbour flag set earlier.
		// Completing it sets "epilogue seen".
		Engine.ClickControl("Epilogue");
		Assert.True(Bool("epilogue seen").Value);

		Engine.ClickControl("Reload Translations");
		// Reloading translations must not log an empty-dictionary message.
		Assert.DoesNotContain(Engine.Log, l => l.Contains("dictionary is empty"));
		Engine.ClickControl("Fast Forward");
		Assert.Equal(2.5f, Time.timeScale);
		Assert.Equal(Color.yellow, Engine.FindControl("Return to Normal Speed").Color);
		Engine.ClickControl("Return to Normal Speed");
		Assert.Equal(1f, Time.timeScale);
		Engine.ClickControl("Close Panel");
		Assert.False(Drawn("State Editor") || SkippableLockout.Active);
	}

	[Fact]
	public void WithCheatsDisabledOnlyTheLongWordOpensTheConsole()
	{
		World();
		CheatSettings settings = ScriptableObject.CreateInstance<CheatSettings>();
		// Cheats are switched off through a settings asset registered under the resource name
		// "CheatSettings". The console built next reads it.
		Engine.Set(settings, "m_disableCheats", true);
		Engine.RegisterResource("CheatSettings", settings);
		Engine.Build(() => Scene.Add<Cheats>("Cheats", "m_cheatSkin", new GUISkin()));
		Keys("cheat");
		Engine.Key(KeyCode.BackQuote);
		Assert.False(Drawn("State Editor"));
		// With cheats off, the long word followed by back-quote still opens the state editor.
		Keys("welcometonewyork");
		Engine.Key(KeyCode.BackQuote);
		Assert.True(Drawn("State Editor"));
	}
}
