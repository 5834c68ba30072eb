using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The puzzles from assembly to meddle: each built as a scene holds it, played with the player's clicks and drags.</summary>
public class AssemblyToMeddlePuzzleTests
{
	Camera m_cam;
	GameObject m_banner;
	ActionQueue m_queue;
	readonly StateBool m_solved;
	readonly List<StateVariable> m_vars = new List<StateVariable>();

	public AssemblyToMeddlePuzzleTests()
	{
		// Each test starts from a fresh scene. "solved" is registered first, so it heads the list
		// of state variables handed to Scene.States.
		Scene.Fresh();
		m_solved = Var<StateBool>("solved");
	}

	/// <summary>
	/// Make every variable before Build. Build passes this list to Scene.States only once, so a
	/// variable made later is not among the loaded states.
	/// </summary>
	T Var<T>(string name) where T : StateVariable
	{
		T v = Scene.Var<T>(name);
		m_vars.Add(v);
		return v;
	}

	// What stays loaded under every scene (camera, input, state, hints), the profile loaded, then the puzzle's scene.
	void Build(System.Action scene)
	{
		Engine.Build(() =>
		{
			// An orthographic size of 384 around y 384 puts world y 0 to 768 in view. With the
			// camera at z -1000 and a far plane of 2000, pieces at z 0 are inside the view.
			m_cam = Scene.CameraAt(new Vector3(512, 384, -1000), "orthographicSize", 384f, "farClipPlane", 2000f);
			Scene.Add<HybridInput>("Input");
			Scene.Add<HintStatus>("Hints", "m_multipliers", new HintTimeMultiplier[0]);
			Scene.Add<SkippableLockout>("Lockout");
			Scene.States(m_vars.ToArray());
		});
		ProfileManager.UseTestProfile();
		Engine.Build(() =>
		{
			m_banner = new GameObject("Solved banner");
			// The banner starts inactive, so AssertSolved's activeSelf check shows the completion
			// queue turned it on.
			m_banner.SetActive(false);
			m_queue = Scene.SolvedQueue("On completed", m_banner, m_solved);
			scene();
		});
		// One frame runs before the test acts. Assertions made right after Build therefore see the
		// puzzle after its first update, such as the hex turns already reading "01".
		Engine.Frame();
	}

	// A puzzle that marks "solved" and runs the completion queue when done.
	T Puzzle<T>(params object[] fields) where T : PuzzleBase
	{
		T p = Scene.Add<T>(typeof(T).Name, fields);
		// m_skipTime 5 is what SkipByHint's 5.1 second wait is measured against. Change one and
		// the other must follow.
		Scene.Set(p, "m_actionQueueOnCompleted", m_queue, "m_skipTime", 5f);
		return p;
	}

	static GameObject Piece(string name, float x, float y, Component parent = null)
	{
		return Scene.Box(name, x, y, 40, parent ? parent.gameObject : null);
	}

	static MetaState Meta(GameObject go, params StateBool[] steps)
	{
		// State 0 has no checks, and state i + 1 checks steps[i]. The tests expect the puzzle to
		// stay inactive until the first step's bool is set.
		MetaStateInfo[] states = new MetaStateInfo[steps.Length + 1];
		states[0] = new MetaStateInfo(null);
		for (int i = 0; i < steps.Length; i++)
			states[i + 1] = new MetaStateInfo(null) { checks = new[] { new StateVariableChecker(steps[i]) } };
		return Scene.Add<MetaState>(go, "m_states", states);
	}

	void Click(Component c, float wait = 0.1f)
	{
		Scene.Click(m_cam, c);
		Engine.Run(wait);
	}

	void Drag(Component from, Vector3 to)
	{
		Vector2 a = Scene.MousePosition(m_cam, from.transform.position), b = Scene.MousePosition(m_cam, to);
		// Press, move and release each get their own frame. Both ends are world positions turned
		// into screen positions through the test camera.
		Engine.MouseDown(a.x, a.y);
		Engine.Frame();
		Engine.MouseMove(b.x, b.y);
		Engine.Frame();
		Engine.MouseUp(b.x, b.y);
		Engine.Run(0.1f);
	}

	// The hint button, pressed once the puzzle's skip time has passed.
	void SkipByHint()
	{
		// 5.1 s is just past the puzzle's m_skipTime of 5.
		Engine.Run(5.1f);
		Assert.Equal(HintMode.SKIP, HintStatus.DetectCurrentMode());
		HintStatus.PressedHintButton();
	}

	// Marked solved, the completion queue ran (it saved the profile at its end) with the puzzle's own state in it.
	void AssertSolved(PuzzleBase p, params string[] saved)
	{
		// The extra second lets the completion queue finish. Saved variables are matched as
		// "name<TAB>value".
		Engine.Run(1f);
		Assert.True(m_solved.Value);
		Assert.True(m_banner.activeSelf);
		string vars = Scene.SavedVars();
		Assert.Contains("solved\tTrue", vars);
		foreach (string s in saved)
			Assert.Contains(s, vars);
	}

	void AssertUnsolved()
	{
		Assert.False(m_solved.Value);
		Assert.False(m_banner.activeSelf);
	}

	[Fact]
	public void AssemblyJoinsADraggedPartWithItsMateAndDropsItBackOnAMiss()
	{
		StateBool joined = Var<StateBool>("joined");
		AssemblyPart held = null, rest = null;
		AssemblyPuzzle puzzle = null;
		Build(() =>
		{
			puzzle = Puzzle<AssemblyPuzzle>();
			held = Scene.Add<AssemblyPart>(Piece("Key", 200, 200), "m_states", new PartState[0], "m_canLift", true);
			// The lock's second state needs "joined" and is marked disabled. The layer check after
			// the join shows the lock no longer takes raycasts.
			rest = Scene.Add<AssemblyPart>(Piece("Lock", 600, 400), "m_states", new[] { new PartState { m_requirements = new StateBool[0] },
				new PartState { m_requirements = new[] { joined }, m_disabled = true } });
			rest.gameObject.AddComponent<Sprite>();
			AssemblyReaction r = new AssemblyReaction { m_activatedPart = rest, m_heldPart = held, m_requirements = new StateBool[0], m_effect = joined };
			Scene.Set(puzzle, "m_parts", new[] { held, rest }, "m_reactions", new[] { r });
		});
		Assert.True(puzzle.Active);
		// (900, 700) is near neither part, so the drop misses. The key is expected back at its
		// start and on the Default layer.
		Drag(held, new Vector3(900, 700, 0));
		Assert.Equal(new Vector3(200, 200, 0), held.transform.position);
		Assert.Equal((int)Layers.Default, held.gameObject.layer);
		AssertUnsolved();
		rest.gameObject.SetActive(false); // its close-up shut and opened again
		rest.gameObject.SetActive(true);
		Drag(held, rest.transform.position);
		Assert.True(joined.Value);
		Assert.Equal((int)Layers.IgnoreRaycast, rest.gameObject.layer);
		AssertSolved(puzzle, "joined\tTrue");
	}

	[Fact]
	public void AssemblySkipSetsEveryReaction()
	{
		StateBool joined = Var<StateBool>("joined");
		AssemblyPuzzle puzzle = null;
		Build(() =>
		{
			puzzle = Puzzle<AssemblyPuzzle>("m_parts", new AssemblyPart[0]);
			Scene.Set(puzzle, "m_reactions", new[] { new AssemblyReaction { m_requirements = new StateBool[0], m_effect = joined } });
		});
		SkipByHint();
		AssertSolved(puzzle, "joined\tTrue");
	}

	[Fact]
	public void ButtonSequenceIsPressedInOrderAndAWrongButtonStartsAgain()
	{
		ButtonSequencePuzzle puzzle = null;
		ButtonSequenceButton[] b = new ButtonSequenceButton[3];
		Build(() =>
		{
			for (int i = 0; i < 3; i++)
			{
				GameObject go = Piece("Bell" + i, 200 + 200 * i, 300);
				b[i] = Scene.Add<ButtonSequenceButton>(go, "PressAnim", go.AddComponent<Animation>(), "Particles", go.AddComponent<ParticleSystem>());
			}
			// The goal order is bell 2, bell 0, bell 1. Each click waits 0.3 s, longer than
			// PressDelay 0.2.
			puzzle = Puzzle<ButtonSequencePuzzle>("GoalSequence", new[] { b[2], b[0], b[1] }, "PressDelay", 0.2f, "RequiredVars", new StateBool[0], "CompleteVar", m_solved);
		});
		Click(b[2], 0.3f);
		// This try goes wrong at the second press. The whole sequence is then entered again from
		// its start.
		Click(b[1], 0.3f);
		Click(b[0], 0.3f);
		AssertUnsolved();
		Click(b[2], 0.3f);
		Click(b[0], 0.3f);
		Click(b[1], 0.3f);
		AssertSolved(puzzle);
	}

	[Fact]
	public void ButtonSequenceSkipPlaysTheRestOfTheSequence()
	{
		ButtonSequencePuzzle puzzle = null;
		ButtonSequenceButton b = null;
		Build(() =>
		{
			GameObject go = Piece("Bell", 200, 300);
			b = Scene.Add<ButtonSequenceButton>(go, "PressAnim", go.AddComponent<Animation>(), "Particles", go.AddComponent<ParticleSystem>());
			// The same bell appears twice in the goal. Skipping must still finish the sequence.
			puzzle = Puzzle<ButtonSequencePuzzle>("GoalSequence", new[] { b, b }, "PressDelay", 0.2f, "RequiredVars", new StateBool[0], "CompleteVar", m_solved);
		});
		SkipByHint();
		AssertSolved(puzzle);
	}

	[Fact]
	public void CodeInputTakesTheCodeAndAWrongKeyStartsAgain()
	{
		CodeInputPuzzle puzzle = null;
		Dictionary<string, CodeInputButton> keys = new Dictionary<string, CodeInputButton>();
		Build(() =>
		{
			foreach (string id in new[] { "a", "b", "c" })
				keys[id] = Scene.Add<CodeInputButton>(Piece("Key " + id, 300 + 100 * keys.Count, 300), "m_id", id);
			puzzle = Puzzle<CodeInputPuzzle>("m_buttons", new List<CodeInputButton>(keys.Values), "m_solutionString", "cab");
		});
		// "c" then "b" is wrong. The next "c", "a" and the later "b" spell "cab", so the try after
		// a wrong key starts from the key after it.
		foreach (string id in new[] { "c", "b", "c", "a" })
			Click(keys[id]);
		AssertUnsolved();
		Click(keys["b"]);
		AssertSolved(puzzle);
		// A key clicked after solving must find the puzzle no longer interactive.
		Click(keys["c"]);
		Assert.False(puzzle.Interactive);
	}

	[Fact]
	public void EyeShellsAreFollowedThroughTheirSwapsLevelByLevel()
	{
		StateBool open = Var<StateBool>("shells open");
		StateInt level = Var<StateInt>("shell level");
		ActionQueue miss = null;
		EyeShellsPiece[] shells = new EyeShellsPiece[3];
		EyeShellsPuzzle puzzle = null;
		Build(() =>
		{
			puzzle = Puzzle<EyeShellsPuzzle>("LevelVar", level, "FadeTime", 0.1f, "ParticleDelay", 0.1f,
				"Levels", new[] { new EyeShellsLevel { Swaps = 2, SwapTime = 0.2f }, new EyeShellsLevel { Swaps = 3, SwapTime = 0.2f } });
			Meta(puzzle.gameObject, open);
			miss = Scene.Add<ActionQueue>("Miss", "m_actions", new ActionQueueElement[0]);
			for (int i = 0; i < 3; i++)
			{
				GameObject go = Piece("Shell" + i, 300 + 200 * i, 300, puzzle);
				shells[i] = Scene.Add<EyeShellsPiece>(go, "Puzzle", puzzle, "Particles", go.AddComponent<ParticleSystem>());
			}
			Scene.Set(puzzle, "CorrectPiece", shells[1], "OnIncorrect", miss);
		});
		Assert.False(puzzle.Active);
		open.Value = true;
		Engine.Frame();
		Assert.True(puzzle.Active);
		// The 2 s wait leaves room for the level's swaps of 0.2 s each.
		Click(shells[0], 2f);
		// The test does not rely on the correct shell still being shells[1]. It asks the puzzle
		// which shell is correct and picks one that is not.
		EyeShellsPiece wrong = shells[0] == puzzle.CorrectPiece ? shells[2] : shells[0];
		Click(wrong);
		Assert.Equal(0, level.Value);
		Assert.True(wrong.Particles.isPlaying);
		Click(puzzle.CorrectPiece, 2f);
		Assert.Equal(1, level.Value);
		AssertUnsolved();
		Click(puzzle.CorrectPiece);
		// The saved level is 2, the number of levels, once both are passed.
		AssertSolved(puzzle, "shell level\t2");
	}

	[Fact]
	public void HexBoardPiecesTurnUntilEveryTileIsLitAndTheirTurnsAreSaved()
	{
		StateString turns = Var<StateString>("hex turns");
		HexBoardgamePiece half = null, arc = null;
		HexBoardgamePuzzle puzzle = null;
		Build(() =>
		{
			Transform corner = new GameObject("Top left").transform;
			// Both pieces sit on the centre tile: one lights it and three neighbours, the other three neighbours.
			half = Scene.Add<HexBoardgamePiece>(Piece("Half", 300, 300), "Row", 1, "Column", 1, "TurnTime", 0.1f,
				"ControllingTiles", new[] { Coords(0, 0), Coords(1, 0), Coords(1, 1), Coords(0, 1) });
			arc = Scene.Add<HexBoardgamePiece>(Piece("Arc", 600, 300), "Row", 1, "Column", 1, "TurnTime", 0.1f, "StartDirection", 1,
				"ControllingTiles", new[] { Coords(1, 0), Coords(1, 1), Coords(0, 1) });
			puzzle = Puzzle<HexBoardgamePuzzle>("TopLeft", corner, "SideLength", 2, "HorizontalOffset", 50f, "VerticalOffset", 40f,
				"Pieces", new[] { half, arc }, "StateVar", turns);
		});
		// There is one digit per piece, in Pieces order. Arc's digit starts at its StartDirection
		// 1, and each click on it adds one.
		Assert.Equal("01", turns.Value);
		Click(arc, 0.3f);
		Assert.Equal("02", turns.Value);
		AssertUnsolved();
		Click(arc, 0.3f);
		AssertSolved(puzzle, "hex turns\t03");
	}

	[Fact]
	public void TileSwapSwapsTwoChosenTilesUntilEachIsInPlace()
	{
		StateString order = Var<StateString>("tile order");
		TileSwapTile[] t = new TileSwapTile[3];
		TileSwapPuzzle puzzle = null;
		Build(() =>
		{
			for (int i = 0; i < 3; i++)
				t[i] = Piece("Tile" + i, 300 + 100 * i, 300).AddComponent<TileSwapTile>();
			// DefaultPosition gives two digits per tile, in tile order, for the slot the tile
			// starts in. Slot n lies where tile n was placed, so "020100" puts tile 0 at x 500.
			puzzle = Puzzle<TileSwapPuzzle>("Tiles", t, "PositionsVar", order, "DefaultPosition", "020100", "SwapTime", 0.2f,
				"Selected", new GameObject("Frame"), "CompleteVar", m_solved, "ActiveVars", new StateBool[0]);
		});
		Assert.Equal(500, t[0].transform.position.x);
		Click(t[0]);
		// The 0.4 s wait is twice SwapTime. Tiles 0 and 1 trade slots, giving "010200".
		Click(t[1], 0.4f);
		Assert.Equal("010200", order.Value);
		AssertUnsolved();
		Click(t[0]);
		Click(t[2], 0.4f);
		// Clicking the selected tile a second time drops the selection and hides the frame.
		Click(t[1]);
		Click(t[1]);
		Assert.False(puzzle.Selected.activeSelf);
		Click(t[2]);
		Click(t[1], 0.4f);
		Assert.Equal(new Vector3(300, 300, 0), t[0].transform.position);
		AssertSolved(puzzle, "tile order\t000102");
	}

	[Fact]
	public void CluedTileSwapGivesAStoryHintUntilItsClueIsFoundThenSkips()
	{
		StateBool clue = Var<StateBool>("clue found");
		StateString order = Var<StateString>("tile order");
		CluedTileSwapPuzzle puzzle = null;
		Build(() =>
		{
			TileSwapTile[] t = { Piece("Tile0", 300, 300).AddComponent<TileSwapTile>(), Piece("Tile1", 400, 300).AddComponent<TileSwapTile>() };
			// The tiles start in each other's slots ("0100"). Only the skip puts tile 0 back at x
			// 300.
			puzzle = Puzzle<CluedTileSwapPuzzle>("Tiles", t, "PositionsVar", order, "DefaultPosition", "0100", "Selected", new GameObject("Frame"),
				"CompleteVar", m_solved, "ActiveVars", new StateBool[0], "ClueFoundVar", clue);
		});
		Engine.Run(5.1f);
		// Until the clue variable is set, the hint button gives a hint rather than a skip.
		Assert.Equal(HintMode.HINT, HintStatus.DetectCurrentMode());
		clue.Value = true;
		SkipByHint();
		AssertSolved(puzzle);
		Assert.Equal(new Vector3(300, 300, 0), puzzle.Tiles[0].transform.position);
	}

	// Pieces already on the board (no inventory item) are dragged onto their goal points.
	[Fact]
	public void JigsawPiecesDraggedOntoTheirPlacesLockAndCompleteThePicture()
	{
		StateString saved = Var<StateString>("jigsaw");
		JigsawPiece[] p = new JigsawPiece[2];
		JigsawPuzzle puzzle = null;
		Build(() =>
		{
			for (int i = 0; i < 2; i++)
				p[i] = Scene.Add<JigsawPiece>(Piece("Piece" + i, 200 + 100 * i, 200), "m_goalPoint", new Vector2(500 + 40 * i, 400));
			GameObject dragger = new GameObject("Dragger");
			// The drag is clamped to x 0 to 1024 and y 0 to 768.
			Scene.Add<Draggable>(dragger, "m_inCamera", m_cam, "m_clampTo", new Rect(0, 0, 1024, 768));
			puzzle = Puzzle<JigsawPuzzle>("m_pieces", p, "m_dragger", dragger.AddComponent<JigsawPieceDragger>(), "m_serializedState", saved, "m_absoluteAssembly", true);
		});
		Assert.True(puzzle.Active);
		Drag(p[0], new Vector3(700, 600, 0));
		// The saved state is one space-separated entry per piece. It stays "p" while the piece is
		// not placed, so a drop away from its goal changes nothing.
		Assert.Equal("p p", saved.Value);
		// The drop is 5 off the goal in x and y, yet the piece is expected to lock exactly on the
		// goal at the puzzle's locked z.
		Drag(p[0], new Vector3(505, 395, 0));
		Assert.Equal(new Vector3(500, 400, puzzle.m_lockedPieceZ), p[0].transform.position);
		Assert.Equal("0 p", saved.Value);
		AssertUnsolved();
		// (530, 410) is 10 off piece 1's goal (540, 400) in x and y, and it still counts as
		// placed.
		Drag(p[1], new Vector3(530, 410, 0));
		AssertSolved(puzzle, "jigsaw\t0 1");
	}

	[Fact]
	public void JigsawSkipPlacesThePiecesStillInTheInventory()
	{
		StateString saved = Var<StateString>("jigsaw");
		StateInt used = Var<StateInt>("piece used");
		StateBool got = Var<StateBool>("piece got");
		JigsawPuzzle puzzle = null;
		Build(() =>
		{
			InventoryItem item = ScriptableObject.CreateInstance<InventoryItem>();
			Scene.Set(item, "m_enablers", new[] { got }, "m_disablers", new StateBool[0], "m_intEnablers", new StateInt[0], "m_intDisablers", new[] { used });
			JigsawPiece piece = Scene.Add<JigsawPiece>(Piece("Piece", 200, 200), "m_item", item, "m_itemConsumedCountVar", used, "m_goalPoint", new Vector2(500, 400));
			GameObject dragger = new GameObject("Dragger");
			Scene.Add<Draggable>(dragger, "m_inCamera", m_cam);
			puzzle = Puzzle<JigsawPuzzle>("m_pieces", new[] { piece }, "m_dragger", dragger.AddComponent<JigsawPieceDragger>(), "m_serializedState", saved,
				"m_floatingAssembly", true, "m_moveToAbsoluteOnComplete", true);
		});
		// The puzzle stays inactive until its piece's item is enabled through "piece got".
		Assert.False(puzzle.Active);
		got.Value = true;
		Engine.Frame();
		Assert.True(puzzle.Active);
		SkipByHint();
		Engine.Run(1f); // the finished picture flies to its place first
		// "piece used 1" shows the skip counted the item as consumed.
		AssertSolved(puzzle, "jigsaw\t0", "piece used\t1");
		Assert.Equal(new Vector2(500, 400), (Vector2)puzzle.m_pieces[0].transform.position);
	}

	[Fact]
	public void LeverSimonRepeatsTheShownSequencesAndAWrongLeverShowsItAgain()
	{
		StateBool open = Var<StateBool>("levers open");
		LeverSimonLever[] l = new LeverSimonLever[3];
		LeverSimonPuzzle puzzle = null;
		Build(() =>
		{
			puzzle = Puzzle<LeverSimonPuzzle>("SequenceShowTime", 0.5f, "ErrorDelay", 0.3f, "SequenceDelay", 0.3f, "CorrectSounds", new AudioClip[0]);
			Meta(puzzle.gameObject, open);
			SpriteSequence pull = ScriptableObject.CreateInstance<SpriteSequence>();
			// Two frames at 0.1 s each make a 0.2 s pull, the wait used between correct pulls.
			pull.sprites = new SpriteUV[2];
			for (int i = 0; i < 3; i++)
			{
				GameObject go = Piece("Lever" + i, 300 + 150 * i, 300, puzzle);
				Scene.Add<SpriteAnimation>(go, "m_sequence", pull, "m_secondsPerFrame", 0.1f);
				l[i] = Scene.Add<LeverSimonLever>(go, "Puzzle", puzzle);
			}
			Scene.Set(puzzle, "GoalSequences", new[] {
				new LeverSimonSequence { GoalSprite = new GameObject("Show1").AddComponent<Sprite>(), Levers = new[] { l[2], l[0] } },
				new LeverSimonSequence { GoalSprite = new GameObject("Show2").AddComponent<Sprite>(), Levers = new[] { l[1] } } });
		});
		open.Value = true;
		Engine.Frame();
		Click(l[1], 1f);
		Assert.True(puzzle.WaitingForInput);
		// l[0] is wrong for the first sequence (l[2], l[0]). The puzzle stops waiting for input
		// while it shows the sequence again.
		Click(l[0], 0.5f);
		Assert.False(puzzle.WaitingForInput);
		Engine.Run(1f);
		foreach (LeverSimonLever lever in new[] { l[2], l[0] })
			Click(lever, 0.2f);
		Click(l[2]); // pulled while the next sequence is on its way: not taken
		Engine.Run(1f);
		AssertUnsolved();
		Click(l[1], 0.5f);
		AssertSolved(puzzle);
	}

	[Fact]
	public void LightsOutTogglesNeighboursUntilAllAreLitAndSavesTheBoard()
	{
		StateBool open = Var<StateBool>("lights open");
		StateString board = Var<StateString>("lights");
		LightsOutButton[] b = new LightsOutButton[3];
		LightsOutPuzzle puzzle = null;
		Build(() =>
		{
			for (int i = 0; i < 3; i++)
				b[i] = Piece("Light" + i, 300 + 100 * i, 300).AddComponent<LightsOutButton>();
			for (int i = 0; i < 3; i++)
				b[i].ConnectedButtons = System.Array.FindAll(b, x => System.Math.Abs(System.Array.IndexOf(b, x) - i) == 1);
			puzzle = Puzzle<LightsOutPuzzle>("Buttons", b, "StateVar", board);
			Meta(puzzle.gameObject, open);
		});
		// Before "lights open" is set, a click must leave the button off.
		Click(b[1]);
		Assert.False(b[1].On);
		open.Value = true;
		Engine.Frame();
		Click(b[0]);
		// Clicking button 0 toggles itself and button 1. The board string has one digit per
		// button, in Buttons order.
		Assert.Equal("110", board.Value);
		AssertUnsolved();
		// This turns 0 and 1 off again, and button 1 then lights all three.
		Click(b[0]);
		Click(b[1]);
		AssertSolved(puzzle, "lights\t111");
	}

	[Fact]
	public void LightsOutComesBackAsSavedAndSkipLightsEverything()
	{
		StateBool open = Var<StateBool>("lights open");
		StateString board = Var<StateString>("lights");
		LightsOutButton[] b = new LightsOutButton[2];
		LightsOutPuzzle puzzle = null;
		Build(() =>
		{
			for (int i = 0; i < 2; i++)
				b[i] = Piece("Light" + i, 300 + 100 * i, 300).AddComponent<LightsOutButton>();
			b[0].ConnectedButtons = b[1].ConnectedButtons = new LightsOutButton[0];
			puzzle = Puzzle<LightsOutPuzzle>("Buttons", b, "StateVar", board);
			Meta(puzzle.gameObject, open);
		});
		// The board is set before opening, so the buttons are expected to come up as saved.
		board.Value = "01";
		open.Value = true;
		Engine.Frame();
		Assert.True(b[1].On && !b[0].On);
		SkipByHint();
		AssertSolved(puzzle, "lights\t11");
	}

	[Fact]
	public void LinearComboOpensOnTheGoalSymbolsAndAWrongTryScramblesTheDials()
	{
		LinearComboDial dial = null;
		LinearComboDialButton up = null;
		LinearComboActivator open = null;
		LinearComboPuzzle puzzle = null;
		Build(() =>
		{
			GameObject strip = new GameObject("Strip");
			strip.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			dial = Scene.Add<LinearComboDial>(strip, "m_symbolCount", 4, "m_goalSymbol", 2);
			puzzle = Puzzle<LinearComboPuzzle>("m_dials", new[] { dial });
			up = Scene.Add<LinearComboDialButton>(Piece("Up", 300, 300), "m_dial", dial, "m_adjustment", 1);
			open = Scene.Add<LinearComboActivator>(Piece("Open", 500, 300), "m_puzzle", puzzle);
		});
		Click(up, 0.5f);
		Assert.Equal(1, dial.m_symbol);
		Click(open, 2f);
		AssertUnsolved();
		// A wrong try may scramble the dial. The test therefore steps it until it shows goal
		// symbol 2 rather than counting clicks.
		while (dial.m_symbol != 2)
			Click(up, 0.5f);
		Click(open);
		AssertSolved(puzzle);
	}

	[Fact]
	public void MeddleTurnsAPartWithItsLinkedPartsUntilAllPointAtTheirGoals()
	{
		StateBool open = Var<StateBool>("meddle open");
		MeddlePart a = null, b = null;
		MeddlePuzzle puzzle = null;
		Build(() =>
		{
			puzzle = Puzzle<MeddlePuzzle>();
			// The second step is "solved", so the puzzle object moves on to state 2 once it is
			// solved.
			Meta(puzzle.gameObject, open, m_solved);
			b = Scene.Add<MeddlePart>(Piece("B", 500, 300, puzzle), "m_numStates", 4, "m_goalState", 2, "m_meddlesWith", new MeddlePart[0]);
			a = Scene.Add<MeddlePart>(Piece("A", 300, 300, puzzle), "m_numStates", 4, "m_goalState", 1, "m_meddlesWith", new[] { b });
			Scene.Set(puzzle, "m_meddles", new[] { a, b });
		});
		// The puzzle is closed here, so the click must leave b at state 0.
		Click(b);
		Assert.Equal(0, b.State);
		open.Value = true;
		Engine.Frame();
		Click(b);
		Assert.Equal(1, b.State);
		AssertUnsolved();
		// Turning a also turns b, the part it meddles with. a reaches goal 1 and b reaches goal 2.
		Click(a);
		AssertSolved(puzzle);
		// Four states give 90 degrees each, so state 2 is 180 about z. Assert.Equal uses
		// Quaternion.Equals, which compares the fields exactly.
		Assert.Equal(Quaternion.Euler(0, 0, 180), b.transform.localRotation);
	}

	[Fact]
	public void MeddleSkipTurnsEveryPartToItsGoal()
	{
		MeddlePart a = null;
		MeddlePuzzle puzzle = null;
		Build(() =>
		{
			puzzle = Puzzle<MeddlePuzzle>();
			// With no m_numStates set, the skip is still expected to put the part in goal state 3.
			a = Scene.Add<MeddlePart>(Piece("A", 300, 300, puzzle), "m_goalState", 3, "m_meddlesWith", new MeddlePart[0]);
			Scene.Set(puzzle, "m_meddles", new[] { a });
		});
		SkipByHint();
		AssertSolved(puzzle);
		Assert.Equal(3, a.State);
	}

	static ControlCoordinates Coords(int outward, int ccw)
	{
		return new ControlCoordinates { Out = outward, CCW = ccw };
	}
}
