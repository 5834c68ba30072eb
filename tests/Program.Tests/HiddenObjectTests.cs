/*
 * Exercises the hidden-object, morphing-object and detail-placement activities and the hint meter
 * through whole scenes driven frame by frame. Each test first calls Scene.Fresh, then World to
 * register its state variables and build the shared camera, lockout and fader, and then builds its
 * activity inside Engine.Build from the helper factories. Input is simulated as clicks and drags
 * at world points through the shared camera, and results are read back from saved variables,
 * object positions and activity flags. The helpers depend on s_cam, so World must run before any
 * scene factory, Drag or Scene.Click.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Hidden-object, morphing-object and detail-placement scenes, and the hint button.</summary>
public class HiddenObjectTests
{
	/// <summary>
	/// Set by World and read by every scene factory, Drag and click; each new World call replaces
	/// it.
	/// </summary>
	static Camera s_cam;

	// What every activity scene stands on (after Scene.Fresh): a camera with HybridInput, the state manager holding the
	// scene's variables, the input lockout, the fader, and a chosen profile.
	static void World(params StateVariable[] vars)
	{
		Engine.Build(() =>
		{
			// At z -2500 with a far clip of 5000, the camera still sees objects placed up to z
			// 2500. The orthographic size of 384 makes the view 768 units tall, which matches the
			// detail clamp rectangle's height.
			s_cam = Scene.CameraAt(new Vector3(0, 0, -2500), "orthographicSize", 384f, "farClipPlane", 5000f);
			s_cam.gameObject.AddComponent<HybridInput>();
			Scene.States(vars);
			GameObject lockout = new GameObject("Lockout");
			// The lockout's 2000 by 2000 box goes on the IgnoreRaycast layer.
			lockout.layer = (int)Layers.IgnoreRaycast;
			lockout.AddComponent<SkippableLockout>();
			lockout.AddComponent<BoxCollider>().size = new Vector3(2000, 2000, 1);
			Painted(new GameObject("Fader")).AddComponent<FullscreenFader>();
		});
		// Set after the build, so a profile exists before any test reads or writes saved
		// variables.
		ProfileManager.CurrentProfile = ProfileManager.CreateProfile("Ann");
	}

	// A drawn object, as a scene holds it: a renderer with its material.
	static GameObject Painted(GameObject g)
	{
		g.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		return g;
	}

	// A variable as the profile saved it.
	static string Saved(string var)
	{
		// Finds the first saved line that starts with the variable name and a tab, and returns the
		// field after that tab. For example, "hoFound\tFalse True" gives "False True". First
		// throws if the variable was never saved.
		return Scene.SavedVars().Split('\n').First(l => l.StartsWith(var + "\t")).Split('\t')[1];
	}

	// The hidden-object hint: a diamond of particles drawn around where to look.
	static GameObject RingPrefab()
	{
		GameObject ring = Engine.Prefab("HO Hint");
		ring.AddComponent<ParticleEmitter>();
		// Side length 30, slash time 0.3 and particle spacing 5; the hint test only checks that
		// more than 10 particles exist after one second.
		Scene.Set(ring.AddComponent<HOHintRing>(), "m_sideLength", 30f, "m_slashTime", 0.3f, "m_particleSpacing", 5f);
		return ring;
	}

	// The game GUI's hint meter: the status that fills it, and the button that shows it and gives the hint.
	static HintButton HintMeter(float secondsToFill)
	{
		// The fill time comes from the caller. With 10 seconds, three seconds of play leave the
		// meter near 0.3, and with 1 second it is full within a second.
		Scene.Add<HintStatus>("Hint status", "m_secondsToFill", secondsToFill, "m_multipliers", new HintTimeMultiplier[0]);
		GameObject meter = new GameObject("Meter");
		meter.AddComponent<Animation>().clip = new AnimationClip("fill", 1f);
		SpriteText label = Scene.Add<SpriteText>(Painted(new GameObject("Hint label")), "m_text", "");
		GameObject button = Painted(Scene.Box("Hint button", 400, -300, 60));
		// Placed at z -100, in front of the scene objects, so clicks at (400, -300) reach the
		// button.
		button.transform.position = new Vector3(400, -300, -100);
		return Scene.Add<HintButton>(button, "m_paramAnimation", meter.AddComponent<ParamAnimation>(), "m_label", new[] { label },
			"m_hintText", Scene.TaggedText("Hint"), "m_skipText", Scene.TaggedText("Skip"), "m_skipChargingText", Scene.TaggedText("Charging"));
	}

	/// <summary>
	/// Starts inactive so tests can tell from activeSelf whether the queue that shows it has run.
	/// </summary>
	static GameObject Hidden(string name)
	{
		GameObject g = new GameObject(name);
		g.SetActive(false);
		return g;
	}

	static HiddenObject HO(string name, float x, float y)
	{
		// A 40-unit box at the given point, so a click at exactly (x, y) lands on it. The "found"
		// clip lasts half a second.
		HiddenObject ho = Scene.Add<HiddenObject>(Scene.Box(name, x, y, 40), "m_name", name);
		ho.animation.clip = new AnimationClip("found", 0.5f);
		return ho;
	}

	// A hidden-object scene: two objects to find, their labels, the fanfare and the follow-up queue.
	static HiddenObjectScene HOScene(StateBoolArray found, GameObject fanfare, GameObject followUp, Collider clickyPants = null)
	{
		HiddenObjectLabel[] labels = { Scene.Add<HiddenObjectLabel>(Painted(new GameObject("Label 1"))), Scene.Add<HiddenObjectLabel>(Painted(new GameObject("Label 2"))) };
		HiddenObjectLabelList list = Scene.Add<HiddenObjectLabelList>("Labels", "m_labels", labels, "m_strikethroughPrefab", Engine.Prefab("Strike"));
		GameObject go = new GameObject("HO Scene");
		go.AddComponent<PinchZoom>().m_targetCamera = s_cam;
		// The vase at (-100, 0) and the key at (100, 50) are the only required objects. Their
		// order decides the index of each flag in the found variable.
		return Scene.Add<HiddenObjectScene>(go, "m_normalLabelList", list, "m_requiredObjects", new[] { HO("vase", -100, 0), HO("key", 100, 50) },
			"m_optionalObjects", new HiddenObject[0], "m_objectsFoundVar", found, "m_hoFindingSounds", new AudioClip[0],
			"m_fanfareActionQueue", Scene.ShowQueue("Fanfare", fanfare), "m_actionQueue", Scene.ShowQueue("Follow-up", followUp), "m_hintPrefab", RingPrefab(), "m_clickyPants", clickyPants);
	}

	[Fact]
	public void FindingEveryListedObjectSavesTheFlagsThenRunsTheFanfareParadeAndFollowUp()
	{
		Scene.Fresh();
		StateBoolArray found = Scene.Var<StateBoolArray>("hoFound");
		World(found);
		GameObject fanfare = null, followUp = null, parade = null;
		HiddenObjectScene ho = null;
		HiddenObjectOnFound skit = null;
		Engine.Build(() =>
		{
			fanfare = Hidden("Fanfare");
			followUp = Hidden("Follow-up shown");
			parade = Hidden("Parade scroll");
			ho = HOScene(found, fanfare, followUp);
			// Tied to the key, the second required object, so finding the key plays this skit.
			skit = Scene.Add<HiddenObjectOnFound>("Key skit", "m_hiddenObject", ho.m_requiredObjects[1]);
			GameObject p = new GameObject("Parade");
			p.AddComponent<Animation>().clip = new AnimationClip("appear", 1f);
			Scene.Add<ItemParade>(p, "m_children", new[] { parade }, "m_items", new ItemParadePair[0], "m_setToTrueWhenDone", new StateBool[0],
				"m_appearSFX", new AudioClip[0], "m_exitNode", "Harbour");
		});
		Engine.Frame();
		// Deactivating and then reactivating the skit after the first frame sends it through
		// Unity's OnDisable and OnEnable.
		skit.gameObject.SetActive(false);
		skit.gameObject.SetActive(true);
		HiddenObjectLabel vaseLabel = System.Array.Find(ho.m_normalLabelList.Labels, l => l.Name == "vase");
		Assert.Equal("vase", vaseLabel.GetComponent<SpriteText>().Text);

		// A click on the vase alone; three seconds later, only one of the two flags is saved as
		// True.
		Scene.Click(s_cam, new Vector3(-100, 0));
		Engine.Run(3f);
		// The flags are sorted before comparing, so the check holds whichever index the vase's
		// flag has.
		Assert.Equal(new[] { "False", "True" }, Saved("hoFound").Split(' ').OrderBy(x => x));
		// The label list was given a strikethrough prefab, and the vase's label gains one child.
		Assert.Equal(1, vaseLabel.transform.childCount);
		Assert.False(GameObject.Find("vase").renderer.enabled);
		Assert.False(fanfare.activeSelf);

		Scene.Click(s_cam, new Vector3(100, 50));
		// Called while the key's find is still running.
		HiddenObjectScene.GetAllObjects();
		Engine.Run(1f);
		// The key, still being found, is not taken twice; its skit replaces the fly-down.
		Assert.Equal(0.5f, System.Array.Find(ho.m_normalLabelList.Labels, l => l.Name == "key").renderer.material.color.a);
		// The key stays at y 50 instead of moving away.
		Assert.Equal(50f, GameObject.Find("key").transform.position.y);
		Engine.Run(2f);
		Assert.Equal("True True", Saved("hoFound"));
		Assert.True(fanfare.activeSelf);
		Assert.True(parade.activeSelf);
		Assert.True(followUp.activeSelf);
		Engine.Run(8f);
		// Eight more seconds run the parade to its "Harbour" exit node.
		Assert.Equal("Harbour", Application.loadedLevelName);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TooManyMissesBlockFindingForAWhileUnlessTheOptionTurnsThePenaltyOff(bool noPenalty)
	{
		Scene.Fresh();
		StateBoolArray found = Scene.Var<StateBoolArray>("hoFound");
		World(found);
		OptionBool option = ScriptableObject.CreateInstance<OptionBool>();
		option.Value = noPenalty;
		HiddenObjectClickAbsorber absorber = null;
		Engine.Build(() =>
		{
			// A 2000-unit box at z 10, behind the objects, that catches clicks that miss them. Its
			// collider is passed to the scene as clickyPants.
			GameObject back = Scene.Box("Click absorber", 0, 0, 2000);
			back.transform.position = new Vector3(0, 0, 10);
			GameObject sparks = new GameObject("Sparks");
			sparks.AddComponent<ParticleSystem>();
			absorber = Scene.Add<HiddenObjectClickAbsorber>(back, "emitter", sparks.GetComponent<ParticleSystem>(),
				"clickypantsCursor", new GameObject("No-click cursor").AddComponent<Sprite>(), "m_noClickypantsPenaltyOption", option);
			HOScene(found, Hidden("Fanfare"), Hidden("Follow-up"), back.collider);
		});
		Engine.Frame();
		// Three clicks at (300, -200) hit no object and land on the absorber.
		for (int i = 0; i < 3; i++)
			Scene.Click(s_cam, new Vector3(300, -200));
		Scene.Click(s_cam, new Vector3(-100, 0));
		Engine.Run(1f);
		// With the penalty on, the no-click cursor shows and the vase click right after the misses
		// finds nothing. With the option set, the cursor stays hidden and the vase is found.
		Assert.Equal(!noPenalty, absorber.clickypantsCursor.renderer.enabled);
		Assert.Equal(noPenalty, found.Value.Contains(true));
		// Five seconds after the misses the cursor is gone in both cases, and the vase can be
		// found.
		Engine.Run(4f);
		Assert.False(absorber.clickypantsCursor.renderer.enabled);
		Scene.Click(s_cam, new Vector3(-100, 0));
		Engine.Run(1f);
		Assert.Contains(true, found.Value);
	}

	static SpriteUV Look()
	{
		// Each look gets its own atlas instance, so two looks never compare equal.
		SpriteUV look = ScriptableObject.CreateInstance<SpriteUV>();
		look.atlas = ScriptableObject.CreateInstance<Atlas>();
		return look;
	}

	static MorphingObject Morpher(string name, float x, float y, SpriteUV first, SpriteUV second)
	{
		// Each morpher switches between the two looks about once a second, going by
		// AverageChangeTime.
		return Scene.Add<MorphingObject>(Scene.Box(name, x, y, 40), "FirstSprite", first, "SecondSprite", second, "AverageChangeTime", 1f, "ClickedSounds", new AudioClip[0]);
	}

	// A morphing-objects scene: two objects that keep changing between two looks.
	static MorphingObjectScene MOScene(StateBoolArrayFixed found, StateBool solved, GameObject fanfare, GameObject done, SpriteUV first, SpriteUV second)
	{
		GameObject go = new GameObject("MO Scene");
		return Scene.Add<MorphingObjectScene>(go, "m_morphingObjects", new[] { Morpher("clock", -100, 0, first, second), Morpher("mask", 150, 100, first, second) },
			"m_foundObjects", found, "m_stateVar", solved, "m_fanfareActionQueue", Scene.ShowQueue("Fanfare", fanfare), "m_completionActionQueue", Scene.ShowQueue("Done", done),
			"m_pinchZoom", Scene.Add<PinchZoom>(go, "m_targetCamera", s_cam), "m_hintEffect", Engine.Prefab("Hint"), "m_quantitySpriteUVs", new SpriteUV[0]);
	}

	[Fact]
	public void ClickingEachChangingObjectFindsItAndTheLastRunsTheFanfareAndCompletionQueue()
	{
		Scene.Fresh();
		StateBoolArrayFixed found = Scene.Var<StateBoolArrayFixed>("moFound");
		// Fixed at two entries, one for each morphing object.
		found.m_length = 2;
		StateBool solved = Scene.Var<StateBool>("moSolved");
		World(found, solved);
		SpriteUV first = Look(), second = Look();
		GameObject fanfare = null, done = null;
		MorphingObjectScene mo = null;
		Engine.Build(() => mo = MOScene(found, solved, fanfare = Hidden("Fanfare"), done = Hidden("Done"), first, second));
		// Set after Build, on the clock only, so the sparkle appears only when the clock is found.
		mo.m_morphingObjects[0].CollectionEffect = Engine.Prefab("Sparkle");
		Sprite clock = mo.m_morphingObjects[0].GetComponent<Sprite>();
		var looks = new System.Collections.Generic.List<SpriteUV>();
		// Records each change of the clock's look over 75 frames. The first three distinct looks
		// must alternate, starting from the first look.
		for (int i = 0; i < 75; i++)
		{
			Engine.Frame();
			if (looks.Count == 0 || looks[looks.Count - 1] != clock.GetSpriteUV())
				looks.Add(clock.GetSpriteUV());
		}
		Assert.Equal(new[] { first, second, first }, looks.Take(3));

		Scene.Click(s_cam, new Vector3(-100, 0));
		// The sparkle clone spawns at the clock's position.
		Assert.Equal("(-100.00, 0.00, 0.00)", GameObject.Find("Sparkle(Clone)").transform.position.ToString("F2"));
		Assert.Equal(new[] { true, false }, found.Value);
		// A found morpher is left with no sprite look.
		Assert.Null(clock.GetSpriteUV());
		Assert.False(fanfare.activeSelf);
		// The mask is the last object, so finding it runs the fanfare, sets the solved flag and
		// then the completion queue.
		Scene.Click(s_cam, new Vector3(150, 100));
		Engine.Run(1f);
		Assert.True(fanfare.activeSelf);
		Assert.True(solved.Value);
		Assert.True(done.activeSelf);
	}

	// Presses at one world point, drags to another and lets go there.
	static void Drag(Vector3 from, float x, float y)
	{
		// Both points are turned into screen positions through the shared camera.
		Vector2 a = Scene.MousePosition(s_cam, new Vector3(from.x, from.y)), b = Scene.MousePosition(s_cam, new Vector3(x, y));
		Engine.MouseDown(a.x, a.y);
		Engine.Frame();
		// The pointer passes through the midpoint in its own frame before reaching the target. The
		// press, the midpoint and the target each take one frame.
		Engine.MouseMove((a.x + b.x) / 2, (a.y + b.y) / 2);
		Engine.Frame();
		Engine.MouseMove(b.x, b.y);
		Engine.Frame();
		Engine.MouseUp(b.x, b.y);
		// One second runs after the release, before the caller checks the result.
		Engine.Run(1f);
	}

	static Detail MakeDetail(Transform picture, string name, float goalX, float goalY)
	{
		// The box is created at its goal, so its starting position is the goal point.
		GameObject g = Scene.Box(name, goalX, goalY, 40);
		g.transform.parent = picture;
		// The clamp spans x from -512 to 512 and y from -384 to 384.
		g.AddComponent<Draggable>().m_clampTo = new Rect(-512, -384, 1024, 768);
		return Scene.Add<Detail>(g, "m_goalPoint", new Vector2(goalX, goalY));
	}

	// A detail-placement scene: a picture with two details in place, and a tray with one slot to hold them.
	static DetailPlacementScene DPScene(StateBoolArray placed, StateBool done, GameObject fanfare)
	{
		GameObject picture = new GameObject("Picture");
		// Two identical trays, one for each screen size. Each has a single slot at (0, -300, -10),
		// so only one detail is offered at a time.
		DetailTray[] trays = new DetailTray[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject slot = Painted(new GameObject("Slot"));
			slot.transform.position = new Vector3(0, -300, -10);
			trays[i] = Scene.Add<DetailTray>("Tray", "m_inCamera", s_cam, "m_slots", new[] { slot });
		}
		return Scene.Add<DetailPlacementScene>(picture, "m_details", new[] { MakeDetail(picture.transform, "urn", -200, 100), MakeDetail(picture.transform, "bird", 200, -50) },
			"m_detailsPlacedVar", placed, "m_stateVar", done, "m_ejectionNode", "Harbour", "m_fanfareActionQueue", Scene.ShowQueue("Fanfare", fanfare),
			"m_placementSFX", new[] { new AudioClip("click", 0.2f) }, "m_largeScreenTray", trays[0], "m_smallScreenTray", trays[1],
			"m_pinchZoom", Scene.Add<PinchZoom>("Zoom", "m_targetCamera", s_cam), "m_hintEffect", Engine.Prefab("Hint"));
	}

	[Fact]
	public void DraggingEachDetailFromTheTrayToItsPlaceSavesProgressAndTheLastLoadsTheNextNode()
	{
		Scene.Fresh();
		StateBoolArray placed = Scene.Var<StateBoolArray>("dpsPlaced");
		StateBool done = Scene.Var<StateBool>("dpsDone");
		World(placed, done);
		GameObject fanfare = null;
		DetailPlacementScene dps = null;
		Engine.Build(() => dps = DPScene(placed, done, fanfare = Hidden("Fanfare")));
		bool arrived = false;
		Engine.RegisterScene("Harbour", () => arrived = true);
		Engine.Frame();
		Detail urn = dps.m_details[0], bird = dps.m_details[1];
		// After the first frame, the urn has been moved from its goal into the tray slot, and the
		// bird waits inactive.
		Assert.Equal(new Vector2(0, -300), (Vector2)urn.transform.position);
		Assert.False(bird.gameObject.activeSelf);

		// A drop 5 units off the urn's goal on each axis still snaps it to (-200, 100).
		Drag(urn.transform.position, -195, 95);
		Assert.Equal(new Vector2(-200, 100), (Vector2)urn.transform.position);
		Assert.Equal("True False", Saved("dpsPlaced"));
		// Once the urn is placed, the bird takes the freed slot.
		Assert.Equal(new Vector2(0, -300), (Vector2)bird.transform.position);

		// Dropping the bird away from its goal sends it back to the slot.
		Drag(bird.transform.position, 0, 200);
		Assert.Equal(new Vector2(0, -300), (Vector2)bird.transform.position);
		Drag(bird.transform.position, 200, -50);
		Assert.Equal("True True", Saved("dpsPlaced"));
		Assert.True(fanfare.activeSelf);
		Assert.True(done.Value);
		// The ejection node "Harbour" is loaded after the fanfare. The callback registered for
		// that scene sets arrived.
		Engine.Run(1f);
		Assert.True(arrived);
		Assert.Equal("Harbour", Application.loadedLevelName);
	}

	[Fact]
	public void TheHintMeterFillsOverTimeAndAFullMeterRingsAnObjectStillToFind()
	{
		Scene.Fresh();
		StateBoolArray found = Scene.Var<StateBoolArray>("hoFound");
		World(found);
		HintButton button = null;
		Engine.Build(() =>
		{
			button = HintMeter(10f);
			HOScene(found, Hidden("Fanfare"), Hidden("Follow-up"));
		});
		ParamAnimation meter = GameObject.Find("Meter").GetComponent<ParamAnimation>();
		SpriteText label = GameObject.Find("Hint label").GetComponent<SpriteText>();
		Engine.Frame();
		// The vase is found first, so the hint ring can only go to the key.
		Scene.Click(s_cam, new Vector3(-100, 0));
		Engine.Run(3f);
		// After about 3 of the 10 seconds, the meter reads about 0.3, between 0.25 and 0.4.
		// Pressing the button then makes no ring.
		Scene.Click(s_cam, new Vector3(400, -300));
		Assert.Null(GameObject.Find("HO Hint(Clone)"));
		Assert.InRange(meter.Position, 0.25f, 0.4f);
		Assert.True(string.IsNullOrEmpty(label.Text));

		// A total of about 10.5 seconds passes the 10-second fill, so the meter is full and the
		// label reads "Hint".
		Engine.Run(7.5f);
		Assert.Equal(1f, meter.Position);
		Assert.Equal("Hint", label.Text);
		Scene.Click(s_cam, new Vector3(400, -300));
		GameObject ring = GameObject.Find("HO Hint(Clone)");
		// The ring is centred on the key at (100, 50), at z -900.
		Assert.Equal(new Vector3(100, 50, -900), ring.transform.position);
		Engine.Run(1f);
		Assert.True(ring.GetComponent<ParticleEmitter>().particleCount > 10);
		// Giving the hint empties the meter and clears the label.
		Assert.InRange(meter.Position, 0f, 0.2f);
		Assert.True(string.IsNullOrEmpty(label.Text));
	}

	[Fact]
	public void TheHintLabelFadesOutAndBackInJustOnceWhenItChanges()
	{
		Scene.Fresh();
		World();
		Engine.Build(() => HintMeter(1f));
		SpriteText label = GameObject.Find("Hint label").GetComponent<SpriteText>();
		// Steps one frame at a time until the label first reads "Hint", so the alpha check falls
		// on the frame of the change.
		while (label.Text != "Hint")
			Engine.Frame();
		// Checked to one decimal place: at the change, the label is almost fully transparent.
		Assert.Equal(0f, label.renderer.material.color.a, 1);
		Engine.Run(0.4f);
		// After 0.4 seconds the label is fully opaque again.
		Assert.Equal(1f, label.renderer.material.color.a);
	}

	[Theory]
	[InlineData("detail")]
	[InlineData("morphing")]
	[InlineData("close-up")]
	public void AFullMeterPointsTheActivitysHintAtWhatIsStillToDo(string activity)
	{
		Scene.Fresh();
		// All three sets of variables are registered whatever the case, so World sees the same
		// variables in every case.
		StateBoolArray hoFound = Scene.Var<StateBoolArray>("hoFound"), placed = Scene.Var<StateBoolArray>("dpsPlaced");
		StateBoolArrayFixed moFound = Scene.Var<StateBoolArrayFixed>("moFound");
		moFound.m_length = 2;
		World(hoFound, placed, moFound, Scene.Var<StateBool>("done"));
		// Built before Engine.Build, at (300, 200), 80 units wide.
		GameObject hotspot = Scene.Box("Cabinet", 300, 200, 80);
		Engine.Build(() =>
		{
			HintMeter(1f);
			if (activity == "detail")
				DPScene(placed, null, Hidden("Fanfare"));
			else if (activity == "morphing")
				MOScene(moFound, null, Hidden("Fanfare"), Hidden("Done"), Look(), Look());
			else
			{
				// The key lies in a shut close-up: its hint goes to the hotspot that opens the close-up.
				HOScene(hoFound, Hidden("Fanfare"), Hidden("Follow-up"));
				GameObject closeUp = new GameObject("Cabinet close-up");
				closeUp.AddComponent<MetaState>().States = new[] { new MetaStateInfo(null) };
				GameObject key = GameObject.Find("key");
				key.transform.parent = closeUp.transform;
				// The key is moved under the close-up and onto the InactiveZoomup layer, and it
				// gets a ZoomupHintDirector that points to the cabinet hotspot.
				key.layer = (int)Layers.InactiveZoomup;
				key.GetComponent<HiddenObject>().m_info = new[] { new LinkedBool { val = true } };
				Scene.Add<ZoomupHintDirector>(key, "m_zoomupHotspots", new[] { new LinkedGameObject { GameObject = hotspot } });
			}
		});
		Engine.Frame();
		// One item is completed first: the urn is placed in the detail case, and a click at (-100,
		// 0) finds the vase or the clock in the others. The hint then has one target left.
		if (activity == "detail")
			Drag(GameObject.Find("urn").transform.position, -200, 100);
		else
			Scene.Click(s_cam, new Vector3(-100, 0));
		// Waits 1.5 seconds, more than the 1-second fill, so the meter is full before the button
		// press.
		Engine.Run(1.5f);
		Scene.Click(s_cam, new Vector3(400, -300));
		GameObject hint = GameObject.Find(activity == "close-up" ? "HO Hint(Clone)" : "Hint(Clone)");
		// The expected target is the bird's goal for details, the mask for morphing objects, and
		// the cabinet hotspot for the close-up. In each case the hint sits at z -900.
		Vector2 expected = activity == "detail" ? new Vector2(200, -50) : activity == "morphing" ? new Vector2(150, 100) : new Vector2(300, 200);
		Assert.Equal(expected, (Vector2)hint.transform.position);
		Assert.Equal(-900f, hint.transform.position.z);
	}

	// The challenge graph (loaded at start by StaticInit) with one challenge here in the harbour, and the hint display.
	static SpriteText StoryHints()
	{
		// The location is set to "Harbour" so the one challenge in the graph, placed in the
		// harbour, is the one shown.
		StateManager.CurrentLocationVar().Value = "Harbour";
		Scene.Add<StaticInit>("Init", "m_challengeGraph", new TextAsset("begin\tboat\nl\tHarbour\nh\tLook under the boat.\nend\n"));
		GameObject display = new GameObject("Hint display");
		Animation anim = display.AddComponent<Animation>();
		anim.AddClip(new AnimationClip("new", 0.5f), "new");
		SpriteText text = Scene.Add<PixelCorrectSpriteText>(Painted(new GameObject("Hint text")), "m_text", "");
		// The "new" clip comes from the display's own Animation, so the HintDisplay plays a clip
		// that belongs to it.
		Scene.Add<HintDisplay>(display, "m_hintElements", text.gameObject, "m_hintText", text, "m_anim", anim, "m_newAnimClip", anim.GetClip("new"));
		return text;
	}

	[Fact]
	public void OutsideAnActivityAFullMeterShowsTheStoryHintForHere()
	{
		Scene.Fresh();
		World();
		SpriteText text = null;
		Engine.Build(() =>
		{
			HintMeter(1f);
			text = StoryHints();
		});
		Engine.Run(0.5f);
		// At 0.5 seconds into the 1-second fill, pressing the button shows no story hint.
		Scene.Click(s_cam, new Vector3(400, -300));
		Assert.False(text.gameObject.activeSelf);
		Engine.Run(1f);
		Scene.Click(s_cam, new Vector3(400, -300));
		Assert.True(text.gameObject.activeSelf);
		Assert.Equal("Look under the boat.", text.Text);
		// Showing the story hint empties the meter; checked to one decimal place.
		Assert.Equal(0f, HintStatus.Fullness, 1);
	}

	[Fact]
	public void AQueuesGiveDagHintShowsTheStoryHintWithoutEmptyingTheMeter()
	{
		Scene.Fresh();
		StateBoolArray found = Scene.Var<StateBoolArray>("hoFound");
		World(found);
		SpriteText text = null;
		Engine.Build(() =>
		{
			HintMeter(100f);
			text = StoryHints();
			GameObject followUp = new GameObject("Follow-up");
			// The follow-up passed to HOScene is null, and the action queue is then replaced by
			// one that holds only a GiveDagHintAction.
			Scene.Set(HOScene(found, Hidden("Fanfare"), null), "m_actionQueue", Scene.Add<ActionQueue>(followUp, "m_actions", new[] { followUp.AddComponent<GiveDagHintAction>() }));
		});
		Engine.Frame();
		Scene.Click(s_cam, new Vector3(-100, 0));
		Scene.Click(s_cam, new Vector3(100, 50));
		Engine.Run(3f);
		Assert.True(text.gameObject.activeSelf);
		Assert.Equal("Look under the boat.", text.Text);
		// About three seconds into a 100-second fill, the meter reads about 0.03. Staying in that
		// range shows the action left the meter as it was.
		Assert.InRange(HintStatus.Fullness, 0.03f, 0.05f);
	}

	[Theory]
	[InlineData("hidden objects")]
	[InlineData("details")]
	public void ReenteringAHalfDoneActivityRestoresWhatWasDoneAndTheRestFinishesIt(string activity)
	{
		Scene.Fresh();
		StateBoolArray found = Scene.Var<StateBoolArray>("hoFound"), placed = Scene.Var<StateBoolArray>("dpsPlaced");
		World(found, placed);
		// Writes a profile vars file in which the key is found but not the vase, and the urn is
		// placed but not the bird.
		File.WriteAllText(ProfileManager.CurrentProfile.Folder + "vars.txt", "2\nhoFound\tFalse True\ndpsPlaced\tTrue False\n");
		// Reassigns the current profile to itself before the scene is built. The test relies on
		// this step so the scene starts from the file just written.
		ProfileManager.CurrentProfile = ProfileManager.CurrentProfile;
		// Made outside Engine.Build so that either branch can use it.
		GameObject fanfare = Hidden("Fanfare");
		Engine.Build(() =>
		{
			if (activity == "details")
				DPScene(placed, null, fanfare);
			else
				HOScene(found, fanfare, Hidden("Follow-up"));
		});
		Engine.Frame();
		if (activity == "details")
		{
			// The urn restored as placed stays at its goal instead of the tray slot. The bird is
			// the one left to place.
			Assert.Equal(new Vector2(-200, 100), (Vector2)GameObject.Find("urn").transform.position);
			Drag(GameObject.Find("bird").transform.position, 200, -50);
		}
		else
		{
			// Keeps only the objects whose renderer is still on; exactly one is left to find.
			HiddenObject[] left = System.Array.FindAll(new[] { "vase", "key" }.Select(n => GameObject.Find(n).GetComponent<HiddenObject>()).ToArray(), h => h.renderer.enabled);
			Assert.Single(left);
			Scene.Click(s_cam, new Vector3(left[0].transform.position.x, left[0].transform.position.y));
			Engine.Run(3f);
		}
		// Completing the one remaining item runs the fanfare in both cases.
		Assert.True(fanfare.activeSelf);
	}
}
