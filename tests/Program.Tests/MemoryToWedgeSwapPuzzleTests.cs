using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The puzzles from memory to wedge swap, the code console, the telescope, the lenses and the help button: each built as its scene holds it and solved by the player's clicks and drags.</summary>
public class MemoryToWedgeSwapPuzzleTests
{
	// The scene around a puzzle: camera, HybridInput, HintStatus, the state variables in a StateManager, a "Test"
	// profile, the puzzle's root under a MetaState (closed, open and unsolved, then solved once `solved` is set) and its completion queue.
	class Rig
	{
		public Camera cam;
		public StateBool solved;
		public GameObject root, shown;
		public ActionQueue queue;
	}

	static Rig Stage(params StateVariable[] vars)
	{
		Rig r = new Rig();
		r.cam = Scene.CameraAt(new Vector3(0, 0, -10));
		Scene.Add<HybridInput>("Input");
		Scene.Add<SkippableLockout>("Lockout");
		Scene.Add<HintStatus>("Hints", "m_multipliers", new HintTimeMultiplier[0]);
		r.solved = Scene.Var<StateBool>("solved");
		// solved is put first, before the puzzle's own variables.
		Scene.States(vars.Prepend(r.solved).ToArray());
		r.root = new GameObject("Puzzle");
		MetaState meta = r.root.AddComponent<MetaState>();
		// These are state ids 0, 1 and 2; only the last checks solved.
		MetaStateInfo closed = new MetaStateInfo(meta), unsolved = new MetaStateInfo(meta), done = new MetaStateInfo(meta);
		unsolved.id = 1;
		done.id = 2;
		done.checks = new[] { new StateVariableChecker(r.solved) };
		meta.States = new[] { closed, unsolved, done };
		r.shown = new GameObject("Solved view");
		// The solved view stays hidden until the completion queue shows it.
		r.shown.SetActive(false);
		r.queue = Scene.SolvedQueue("On solved", r.shown, r.solved);
		return r;
	}

	static T Puzzle<T>(Rig r, params object[] fields) where T : PuzzleBase
	{
		T p = Scene.Add<T>(r.root, fields);
		// Every puzzle gets the rig's completion queue.
		Scene.Set(p, "m_actionQueueOnCompleted", r.queue);
		return p;
	}

	// A clickable piece under the puzzle at x, y.
	static T Piece<T>(Rig r, string name, float x, float y, params object[] fields) where T : Component
	{
		return Scene.Add<T>(Scene.Box(name, x, y, 1, r.root), fields);
	}

	static SpriteUV UV(string name)
	{
		SpriteUV uv = Scene.Var<SpriteUV>(name);
		uv.atlas = ScriptableObject.CreateInstance<Atlas>();
		return uv;
	}

	// The profile is loaded (which resets the variables) before the scene's first frame; `saved` is what it held.
	static void Begin(Rig r, StateString saved = null, string value = null)
	{
		ProfileManager.UseTestProfile();
		// Set only after the profile load, which would otherwise reset it.
		if (saved != null)
			saved.Value = value;
		Engine.Frame();
	}

	static void AssertSolvedAndSaved(Rig r, PuzzleBase p)
	{
		// One frame lets the completion queue run before the checks.
		Engine.Frame();
		Assert.True(r.solved.Value);
		Assert.True(r.shown.activeSelf);
		Assert.False(p.Active);
		Assert.Contains("solved\tTrue", Scene.SavedVars());
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
	}

	// The completion queue ran once (it saves the profile at its end) and marked the puzzle solved.
	static void AssertSolvedOnce(Rig r)
	{
		Assert.True(r.solved.Value);
		Assert.Single(Engine.Log, l => l.StartsWith("On solved Processor finished"));
		Assert.Contains("solved\tTrue", Scene.SavedVars());
	}

	[Fact]
	public void MemoryPairsTurnedUpByClicksSolveThePuzzleAndAMismatchTurnsBack()
	{
		Scene.Fresh();
		Rig r = null; MemoryPuzzle p = null; MemoryCard[] c = new MemoryCard[4];
		SpriteUV back = UV("back");
		Engine.Build(() =>
		{
			r = Stage();
			for (int i = 0; i < 4; i++)
			{
				// Cards sit at x -3, -1, 1 and 3. The first two are a sun pair, the last two a
				// moon pair.
				c[i] = Piece<MemoryCard>(r, "card" + i, i * 2 - 3, 0, "id", i < 2 ? "sun" : "moon", "m_faceDown", back);
				c[i].gameObject.AddComponent<Sprite>().m_spriteUV = UV("face" + i);
			}
			p = Puzzle<MemoryPuzzle>(r, "m_cards", c);
		});
		Begin(r);
		Assert.True(p.Active);
		// A sun and a moon are a mismatch, turned back within 1 s.
		Scene.Click(r.cam, c[0]);
		Scene.Click(r.cam, c[2]);
		Assert.Equal("face2", c[2].GetComponent<Sprite>().GetSpriteUV().name);
		Engine.Run(1f);
		Assert.Same(back, c[0].GetComponent<Sprite>().GetSpriteUV());
		Assert.False(c[0].IsClear);
		// Both pairs are matched.
		Scene.Click(r.cam, c[0]); Scene.Click(r.cam, c[1]); Engine.Run(1f);
		Scene.Click(r.cam, c[3]); Scene.Click(r.cam, c[2]); Engine.Run(1f);
		Assert.True(c[2].IsClear);
		Assert.Equal("face0", c[0].GetComponent<Sprite>().GetSpriteUV().name);
		AssertSolvedAndSaved(r, p);
	}

	// The hint button beside the puzzle: its meter, label and texts as the game GUI holds them.
	static HintButton HintButtonAt(float x, float y)
	{
		GameObject meter = new GameObject("Hint meter");
		meter.AddComponent<Animation>().clip = new AnimationClip("fill", 1f);
		ParamAnimation fill = meter.AddComponent<ParamAnimation>();
		SpriteText label = Scene.Add<SpriteText>("Hint label");
		label.renderer.sharedMaterial = new Material(Shader.Find("Text"));
		GameObject go = new GameObject("Hint button");
		go.transform.position = new Vector3(x, y, 0);
		go.AddComponent<BoxCollider>();
		return Scene.Add<HintButton>(go, "m_paramAnimation", fill, "m_label", new[] { label },
			"m_hintText", Scene.TaggedText("Hint"), "m_skipText", Scene.TaggedText("Skip"), "m_skipChargingText", Scene.TaggedText("Charging"));
	}

	[Fact]
	public void PegsJumpIntoPlaceAndTheResetButtonSetsThemBack()
	{
		Scene.Fresh();
		Rig r = null; PegJumpPuzzle p = null; PegJumpPeg[] g = new PegJumpPeg[3]; PegJumpResetButton reset = null;
		// The goal mirrors the start: Alpha, Off, Beta becomes Beta, Off, Alpha.
		PegState[] start = { PegState.Alpha, PegState.Off, PegState.Beta };
		Engine.Build(() =>
		{
			r = Stage();
			for (int i = 0; i < 3; i++)
			{
				g[i] = Piece<PegJumpPeg>(r, "peg" + i, i * 2 - 2, 0, "m_startState", start[i], "m_goalState", start[2 - i]);
				g[i].gameObject.AddComponent<Sprite>();
			}
			p = Puzzle<PegJumpPuzzle>(r, "m_pegs", g);
			reset = Piece<PegJumpResetButton>(r, "reset", 0, -3, "m_puzzle", p);
		});
		Begin(r);
		// Peg 2 jumps into the empty middle hole.
		Scene.Click(r.cam, g[2]);
		Assert.Equal(PegState.Beta, g[1].State);
		Scene.Click(r.cam, reset);
		Assert.Equal(PegState.Off, g[1].State);
		// Clicking 0, 2, 1 swaps the ends through the middle hole.
		Scene.Click(r.cam, g[0]); Scene.Click(r.cam, g[2]); Scene.Click(r.cam, g[1]);
		Assert.Equal(PegState.Beta, g[0].State);
		Engine.Frame();
		AssertSolvedAndSaved(r, p);
	}

	// One straight pipe between the inflow (side 1) and a goal (side 3): it must be turned a quarter to join them.
	static PipeRotationPuzzle Pipe(Rig r, StateString saved, out PipeRotationTile tile, out PipeRotationGoal goal)
	{
		SpriteSequence frames = ScriptableObject.CreateInstance<SpriteSequence>();
		// One frame per quarter turn.
		frames.sprites = new[] { UV("0"), UV("1"), UV("2"), UV("3") };
		goal = Piece<PipeRotationGoal>(r, "goal", 3, 0, "Bubbles", new ParticleSystem[0]);
		goal.Spin = goal.gameObject.AddComponent<Animation>();
		PipeRotationTileDirection[] sides = new PipeRotationTileDirection[4];
		for (int i = 0; i < 4; i++)
			sides[i] = new PipeRotationTileDirection { Connected = i % 2 == 0, Bubbles = new ParticleSystem[0] };
		tile = Piece<PipeRotationTile>(r, "pipe", 0, 0, "Directions", sides, "Frames", frames, "TurnTime", 0.2f,
			"Neighbours", new PipeRotationPiece[] { null, null, null, goal });
		Scene.Set(tile, "Visual", tile.gameObject.AddComponent<Sprite>(), "RotateObject", tile.transform);
		PipeRotationPuzzle p = Puzzle<PipeRotationPuzzle>(r, "Goals", new[] { goal }, "Tiles", new[] { tile }, "First", tile, "FirstDirection", 1, "StateVar", saved);
		tile.Puzzle = goal.Puzzle = p;
		return p;
	}

	[Fact]
	public void TurningThePipeToTheGoalSolvesItAndATurnedPipeIsSavedAndRestored()
	{
		Scene.Fresh();
		Rig r = null; PipeRotationPuzzle p = null; PipeRotationTile tile = null; PipeRotationGoal goal = null;
		StateString saved = Scene.Var<StateString>("pipes");
		Engine.Build(() => { r = Stage(saved); p = Pipe(r, saved, out tile, out goal); });
		Begin(r);
		// The untouched pipe saves turn 0, and one click saves 1.
		Assert.Equal("0", saved.Value);
		Assert.False(goal.On);
		Scene.Click(r.cam, tile);
		Engine.Run(0.5f);
		Assert.True(goal.On);
		Assert.Equal("1", saved.Value);
		AssertSolvedAndSaved(r, p);

		// Coming back to a pipe left turned the right way but never checked: the puzzle completes on arrival.
		Scene.Fresh();
		saved = Scene.Var<StateString>("pipes");
		Engine.Build(() => { r = Stage(saved); p = Pipe(r, saved, out tile, out goal); });
		// Saved turn 1 is restored as Position 1 and completes without a click.
		Begin(r, saved, "1");
		Engine.Frame();
		Assert.Equal(1, tile.Position);
		Assert.True(r.solved.Value);
	}

	[Fact]
	public void SimonIsRepeatedButtonByButtonAndAWrongButtonReplaysTheSequence()
	{
		Scene.Fresh();
		Rig r = null; SimonPuzzle p = null; SimonButton[] b = new SimonButton[2];
		SpriteUV lit = UV("lit");
		Engine.Build(() =>
		{
			r = Stage();
			// Every time is 0.1 s so the sequence plays quickly. RepeatPreviousSequences plays the
			// earlier goals before each new one.
			p = Puzzle<SimonPuzzle>(r, "ButtonOnTime", 0.1f, "ButtonOffTime", 0.1f, "ErrorDelay", 0.1f, "SequenceDelay", 0.1f,
				"StartDelay", 0.1f, "RepeatPreviousSequences", true);
			for (int i = 0; i < 2; i++)
			{
				b[i] = Piece<SimonButton>(r, "simon" + i, i * 2 - 1, 0, "Puzzle", p);
				b[i].GetComponent<Sprite>().m_spriteUV = lit;
			}
			p.GoalSequences = new[] { new SimonSequence { Buttons = new[] { b[0] } }, new SimonSequence { Buttons = new[] { b[1] } } };
		});
		Begin(r);
		// The first goal lights button 0 after StartDelay.
		Engine.Run(0.1f);
		Assert.Same(lit, b[0].GetComponent<Sprite>().GetSpriteUV());
		Engine.Run(1f);
		Assert.Null(b[0].GetComponent<Sprite>().GetSpriteUV());
		// Button 1 is wrong, and 0.17 s later the sequence is replaying button 0.
		Scene.Click(r.cam, b[1]);
		Engine.Run(0.17f);
		Assert.Same(lit, b[0].GetComponent<Sprite>().GetSpriteUV());
		Engine.Run(1f);
		// Then comes button 0, and after the replay of both goals, button 0 and button 1.
		Scene.Click(r.cam, b[0]);
		Engine.Run(2f);
		Scene.Click(r.cam, b[0]); Engine.Run(0.5f);
		Scene.Click(r.cam, b[1]); Engine.Run(0.5f);
		AssertSolvedAndSaved(r, p);
	}

	[Fact]
	public void SpheresTurnedToTheirSymbolsSolveThePuzzleFromTheirSavedTurn()
	{
		Scene.Fresh();
		Rig r = null; SphereSymbolPuzzle p = null; SphereSymbolSphere sphere = null; SphereSymbolButton turn = null, flip = null;
		StateString saved = Scene.Var<StateString>("spheres");
		Engine.Build(() =>
		{
			r = Stage(saved);
			// The goal is z 90.
			sphere = Piece<SphereSymbolSphere>(r, "sphere", 0, 0, "MoveTime", 0.2f, "GoalPositions", new[] { new Vector3(0, 0, 90) });
			turn = Piece<SphereSymbolButton>(r, "turn", 3, 0, "Sphere", sphere, "Axis", Vector3.forward, "Amount", 90f);
			flip = Piece<SphereSymbolButton>(r, "flip", -3, 0, "Sphere", sphere, "Axis", Vector3.right, "Amount", 90f);
			p = Puzzle<SphereSymbolPuzzle>(r, "Spheres", new[] { sphere }, "StateVar", saved);
			sphere.Puzzle = p;
		});
		// Angles are saved as x y z. 270 turned by 90 gives 360, which is 0 and not yet the goal;
		// after the four flips a second turn gives 90.
		Begin(r, saved, "0 0 270");
		Assert.Equal(270f, sphere.transform.eulerAngles.z, 1);
		Scene.Click(r.cam, turn);
		Engine.Run(0.5f);
		Assert.False(r.solved.Value);
		for (int i = 0; i < 4; i++) // flipped full circle: back where it was
		{
			Scene.Click(r.cam, flip);
			Engine.Run(0.5f);
		}
		Scene.Click(r.cam, turn);
		Engine.Run(0.5f);
		// The saved third angle is the goal, 90.
		Assert.Equal(90f, float.Parse(saved.Value.Split(' ')[2]), 1);
		AssertSolvedAndSaved(r, p);
	}

	static TriangleSpinPuzzle Triangles(Rig r, StateString saved, out TriangleSpinPiece[] t)
	{
		t = new TriangleSpinPiece[2];
		for (int i = 0; i < 2; i++)
			t[i] = Piece<TriangleSpinPiece>(r, "triangle" + i, i * 3 - 1.5f, 0, "Column", i, "Right", i == 1);
		return Puzzle<TriangleSpinPuzzle>(r, "TurnTime", 0.2f, "Scale", 1f, "Columns", 2, "Rows", 1, "CompleteVar", r.solved,
			"StateVar", saved, "Pieces", t);
	}

	[Fact]
	public void TrianglesSpunUprightSolveThePuzzleAndEachTurnIsSaved()
	{
		Scene.Fresh();
		Rig r = null; TriangleSpinPuzzle p = null; TriangleSpinPiece[] t = null;
		StateString saved = Scene.Var<StateString>("triangles");
		Engine.Build(() => { r = Stage(saved); p = Triangles(r, saved, out t); });
		// There is one digit per piece, and 2 means 240°, two thirds of a turn.
		Begin(r, saved, "20");
		Assert.Equal(240f, t[0].transform.eulerAngles.z, 1);
		Scene.Click(r.cam, t[1]); Engine.Run(0.3f);
		// Each click steps the piece's digit by one, wrapping at 3. Piece 1 goes 0, 1, 2, 0, and
		// piece 0 goes from 2 to 0.
		Assert.Equal("21", saved.Value);
		Scene.Click(r.cam, t[1]); Engine.Run(0.3f);
		Scene.Click(r.cam, t[1]); Engine.Run(0.3f);
		Scene.Click(r.cam, t[0]); Engine.Run(0.3f);
		Assert.Equal("00", saved.Value);
		Assert.Equal(0f, t[0].transform.eulerAngles.z, 1);
		AssertSolvedAndSaved(r, p);
	}

	// Three wedges whose places are kept as two digits each; the default order is 1, 2, 0.
	static WedgeSwapPuzzle Wedges(Rig r, StateString saved, out WedgeSwapWedge[] w)
	{
		w = new WedgeSwapWedge[3];
		for (int i = 0; i < 3; i++)
		{
			w[i] = Piece<WedgeSwapWedge>(r, "wedge" + i, i * 3 - 3, 0);
			w[i].gameObject.AddComponent<Animation>().clip = new AnimationClip("lift", 0.1f);
		}
		// DefaultPosition holds places 01, 02, 00.
		return Puzzle<WedgeSwapPuzzle>(r, "Tiles", w, "PositionsVar", saved, "CompleteVar", r.solved, "ActiveVars", new StateBool[0],
			"DefaultPosition", "010200", "SwapTime", 0.2f);
	}

	[Fact]
	public void WedgesSwappedIntoOrderSolveThePuzzleAndTheirOrderIsSaved()
	{
		Scene.Fresh();
		Rig r = null; WedgeSwapPuzzle p = null; WedgeSwapWedge[] w = null;
		StateString saved = Scene.Var<StateString>("wedges");
		Engine.Build(() => { r = Stage(saved); p = Wedges(r, saved, out w); });
		// An empty saved string falls back to DefaultPosition.
		Begin(r, saved, "");
		Assert.Equal("010200", saved.Value);
		// Swapping wedges 0 and 1 exchanges the first two pairs: 01 02 00 becomes 02 01 00.
		Scene.Click(r.cam, w[0]); Scene.Click(r.cam, w[1]); Engine.Run(0.5f);
		Assert.Equal("020100", saved.Value);
		Assert.Equal(240f, w[0].transform.eulerAngles.z, 1);
		Assert.False(r.solved.Value);
		// Swapping wedges 0 and 2 then gives 00 01 02, the solved order.
		Scene.Click(r.cam, w[0]); Scene.Click(r.cam, w[2]); Engine.Run(0.5f);
		Assert.Equal("000102", saved.Value);
		AssertSolvedAndSaved(r, p);
	}

	[Fact]
	public void TheConsoleRunsTheCodeWhoseSwitchesAreExactlyOn()
	{
		Scene.Fresh();
		Rig r = null; ToggleButton[] b = new ToggleButton[3]; GameObject later = null;
		StateInt stage = Scene.Var<StateInt>("console stage");
		Engine.Build(() =>
		{
			r = Stage(stage);
			for (int i = 0; i < 3; i++)
			{
				b[i] = Piece<ToggleButton>(r, "switch" + i, i * 2 - 2, 0, "OnParticles", new GameObject("sparks").AddComponent<ParticleSystem>());
				b[i].GetComponent<Sprite>().m_spriteUV = UV("on");
			}
			later = new GameObject("Later view");
			later.SetActive(false);
			// This code is live only while console stage is 1, which it never is here, so switch 0
			// alone shows nothing.
			ToggleCode next = new ToggleCode { ActiveVar = stage, ActiveValue = 1, Buttons = new[] { b[0] }, OnEntered = Scene.ShowQueue("Later", later) };
			// With no ActiveVar this code is live from the start; it needs exactly switches 0 and
			// 2.
			ToggleCode code = new ToggleCode { Buttons = new[] { b[0], b[2] }, OnEntered = r.queue, CompleteVar = r.solved };
			Scene.Add<ToggleConsole>(r.root, "Buttons", b, "Codes", new[] { next, code });
		});
		Begin(r);
		Scene.Click(r.cam, b[0]);
		Assert.Equal("on", b[0].GetComponent<Sprite>().GetSpriteUV().name);
		Assert.False(later.activeSelf);
		Scene.Click(r.cam, b[1]); Scene.Click(r.cam, b[2]);
		// All three on is not the code, because the switches must be exactly the code's.
		Assert.False(r.shown.activeSelf);
		Scene.Click(r.cam, b[1]);
		Assert.Null(b[1].GetComponent<Sprite>().GetSpriteUV());
		// The completion queue runs on the next frame.
		Engine.Frame();
		Assert.True(r.shown.activeSelf);
		// A switch turned off and on again does not solve the console twice.
		Scene.Click(r.cam, b[0]); Scene.Click(r.cam, b[0]);
		AssertSolvedOnce(r);
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
	}

	// A telescope aperture: its slider is dragged across `range` pixels to open it.
	static TelescopeAperture Aperture(Rig r, float x, out DragslideAnimation slider)
	{
		// The range is 100 pixels, so the 120-pixel drag below goes past it and stops at position
		// 1.
		slider = Piece<DragslideAnimation>(r, "slider", x, -2, "m_rangeInPixels", 100f);
		slider.gameObject.AddComponent<Animation>().clip = new AnimationClip("slide", 1f);
		Scene.Set(slider, "m_paramAnimation", slider.gameObject.AddComponent<ParamAnimation>());
		GameObject go = new GameObject("aperture");
		go.AddComponent<Animation>().clip = new AnimationClip("open", 1f);
		return Scene.Add<TelescopeAperture>(go, "m_slider", slider);
	}

	[Fact]
	public void DraggingBothAperturesOpenRunsTheTelescopeQueueAndASolvedTelescopeOpensThem()
	{
		Scene.Fresh();
		Rig r = null; DragslideAnimation[] s = new DragslideAnimation[2]; TelescopeAperture[] a = new TelescopeAperture[2];
		System.Action build = () =>
		{
			r = Stage();
			for (int i = 0; i < 2; i++) a[i] = Aperture(r, i * 3 - 3, out s[i]);
			Scene.Add<Telescope>(r.root, "m_apertures", a, "m_threshold", 0.9f, "m_actionQueue", r.queue, "m_completeVar", r.solved);
		};
		Engine.Build(build);
		Begin(r);
		foreach (DragslideAnimation slider in s)
		{
			Vector2 p = Scene.MousePosition(r.cam, slider.transform.position);
			Engine.MouseDown(p.x, p.y); Engine.Frame();
			Engine.MouseMove(p.x + 50, p.y); Engine.Frame();
			Engine.MouseMove(p.x + 120, p.y); Engine.Frame();
			Engine.MouseUp(p.x + 120, p.y); Engine.Frame();
			Assert.Equal(1f, slider.Position);
			// Only when the second aperture is open too, past m_threshold 0.9, does the queue show
			// the solved view.
			Assert.Equal(slider == s[1], r.shown.activeSelf);
		}
		Assert.Equal(1f, a[1].Position);
		Engine.Frame();
		AssertSolvedOnce(r);

		// Back at the telescope when the game is started again: the saved solved state opens its apertures and runs nothing.
		Scene.Fresh(true);
		Engine.Build(build);
		Begin(r);
		// The saved solved state opens the apertures, and the completion queue does not run.
		Engine.Run(0.2f);
		Assert.True(r.solved.Value);
		Assert.Equal(1f, s[0].Position);
		Assert.False(r.shown.activeSelf);
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
	}

	[Fact]
	public void LensesDraggedOrHeldOntoTheirGoalFocusAndCompleteAfterAWhile()
	{
		Scene.Fresh();
		Rig r = null; DragMover drag = null; HoldMover hold = null; GameObject focus = null, held = null;
		System.Action build = () =>
		{
			// The dragged lens plays while "lens open" is set (by the story before); its completion queue clears it.
			StateBool open = Scene.Var<StateBool>("lens open");
			r = Stage(open);
			Scene.SetFirst(r.queue, new StateVariableSetter(open) { m_boolMode = SetBoolMode.SetFalse });
			focus = new GameObject("In focus");
			focus.SetActive(false);
			held = new GameObject("Held lens done");
			held.SetActive(false);
			drag = Piece<DragMover>(r, "drag lens", 0, 0, "StartOffset", 0.5f, "GoalOffset", 0.25f, "GoalRadius", 0.05f, "GoalActivateTime", 0.5f,
				"OnGoalEntered", Scene.ShowQueue("Focus", focus), "OnComplete", r.queue, "Scrollers", new ScrollerData[0], "Movers", new Transform[0],
				"ProximityAnimations", new Animation[0], "ActiveVar", open);
			hold = Piece<HoldMover>(r, "hold lens", 0, -3, "StartOffset", 0.5f, "GoalOffset", 0.75f, "GoalRadius", 0.05f, "GoalActivateTime", 0.5f,
				"SpeedFactor", 0.25f, "OnComplete", Scene.ShowQueue("Held", held), "Scrollers", new ScrollerData[0], "Movers", new Transform[0],
				"ProximityAnimations", new Animation[0]);
			// Scaled to 4 units wide so that a press at x -1 lands on the lens.
			drag.transform.localScale = hold.transform.localScale = new Vector3(4, 1, 1);
		};
		// The dragged lens moved a unit left, then three right: from 0.5 onto its goal, 0.25.
		System.Action dragOntoGoal = () =>
		{
			Vector2 from = Scene.MousePosition(r.cam, new Vector3(-1, 0, 0));
			// Screen pixels per world unit.
			float px = r.cam.WorldToScreenPoint(Vector3.right).x - r.cam.WorldToScreenPoint(Vector3.zero).x;
			Engine.MouseDown(from.x, from.y); Engine.Frame();
			Engine.MouseMove(from.x - px, from.y); Engine.Frame();
			Engine.MouseMove(from.x + 2 * px, from.y); Engine.Frame();
			Engine.MouseUp(from.x + 2 * px, from.y); Engine.Frame();
		};
		Engine.Build(build);
		Begin(r);
		// Set after Begin, whose profile load resets variables.
		drag.ActiveVar.Value = true;
		dragOntoGoal();
		Assert.Equal(0.25f, drag.Offset, 3);
		// Entering the goal shows the focus view at once; completion follows GoalActivateTime 0.5
		// s later.
		Assert.True(focus.activeSelf);
		Assert.False(r.shown.activeSelf);
		Engine.Run(0.6f);
		Assert.True(r.shown.activeSelf);
		AssertSolvedOnce(r);

		Vector2 p = Scene.MousePosition(r.cam, new Vector3(1, -3, 0));
		Engine.MouseDown(p.x, p.y);
		// Held for 1 s at SpeedFactor 0.25, the lens moves from 0.5 to about its goal, 0.75.
		Engine.Run(1f);
		Engine.MouseUp(p.x, p.y); Engine.Frame();
		Assert.InRange(hold.Offset, 0.7f, 0.8f);
		Engine.Run(0.6f);
		Assert.True(held.activeSelf);
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));

		// The game started again: the solved lens, dragged onto its goal, runs nothing.
		Scene.Fresh(true);
		Engine.Build(build);
		Begin(r);
		// The solved state survives the restart, and the completion queue does not run again.
		dragOntoGoal();
		Engine.Run(0.6f);
		Assert.True(r.solved.Value);
		Assert.False(r.shown.activeSelf);
		Assert.DoesNotContain(Engine.Log, l => l.StartsWith("On solved Processor finished"));
	}

	[Fact]
	public void TheHelpButtonShowsTheActivePuzzlesHelpAndTheHintButtonSkipsItOnceItsTimeHasPassed()
	{
		Scene.Fresh();
		Rig r = null; WedgeSwapPuzzle p = null; WedgeSwapWedge[] w = null; PuzzleHelp help = null; HintButton hint = null; PopupMessageDisplay popup = null;
		PopupMessage how = ScriptableObject.CreateInstance<PopupMessage>();
		how.key = "Put the wedges in order.";
		StateString saved = Scene.Var<StateString>("wedges");
		Engine.Build(() =>
		{
			r = Stage(saved);
			GameObject box = new GameObject("Popup");
			box.transform.position = new Vector3(0, 0, -5);
			box.AddComponent<BoxCollider>().size = new Vector3(4, 4, 1);
			TextMesh cont = new GameObject("Continue").AddComponent<TextMesh>();
			cont.gameObject.AddComponent<MeshRenderer>();
			popup = Scene.Add<PopupMessageDisplay>(box, "text", box.AddComponent<OnGUITextImage>(), "m_backdropSprite", box.AddComponent<Sprite>(),
				"m_continueText", cont, "m_emitters", new ParticleEmitter[0]);
			p = Wedges(r, saved, out w);
			// The hint button can skip the puzzle once m_skipTime, 2 s, has passed.
			Scene.Set(p, "m_helpPopup", how, "m_skipTime", 2f);
			help = Piece<PuzzleHelp>(r, "Help", 5, 3);
			hint = HintButtonAt(5, -3);
		});
		Begin(r, saved, "");
		// The active puzzle registers itself with the help button.
		Assert.Same(p, PuzzleHelp.RegisteredPuzzle);
		Assert.Equal(5f, help.transform.position.x);
		Scene.Click(r.cam, help);
		Engine.Run(0.5f);
		Assert.NotNull(Engine.FindControl("Put the wedges in order."));
		Scene.Click(r.cam, popup);
		Engine.Run(0.5f);
		Assert.Null(Engine.FindControl("Put the wedges in order."));

		SpriteText label = GameObject.Find("Hint label").GetComponent<SpriteText>();
		// The label reads Charging until m_skipTime has passed, and a click then does nothing.
		Assert.Equal("Charging", label.Text);
		Scene.Click(r.cam, hint);
		Engine.Frame();
		Assert.False(r.solved.Value);
		Engine.Run(2f);
		Assert.Equal("Skip", label.Text);
		// Skipping solves the puzzle, turning wedge 2 into its solved place.
		Scene.Click(r.cam, hint);
		Engine.Run(1f);
		Assert.Equal(240f, w[2].transform.eulerAngles.z, 1);
		AssertSolvedAndSaved(r, p);
		Assert.Null(PuzzleHelp.RegisteredPuzzle);
		// Once solved, the puzzle unregisters and the help button is moved from x 5 to 1505.
		Assert.Equal(1505f, help.transform.position.x);
	}

	[Fact]
	public void AnItemUsedOnAWedgeSwapsItWithTheWedgeThatItemBelongsTo()
	{
		Scene.Fresh();
		Rig r = null; WedgeSwapPuzzle p = null; WedgeSwapWedge[] w = null;
		StateString saved = Scene.Var<StateString>("wedges");
		InventoryItem[] items = new InventoryItem[3];
		GameObject[] sockets = new GameObject[3], fitted = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			items[i] = Scene.Var<InventoryItem>("wedge key " + i);
			items[i].m_icon = UV("icon");
		}
		Engine.Build(() =>
		{
			r = Stage(saved);
			p = Wedges(r, saved, out w);
			for (int i = 0; i < 3; i++)
			{
				// Each wedge's socket takes the items; its own item runs its queue, the others are handed to the puzzle.
				sockets[i] = new GameObject("socket" + i);
				sockets[i].transform.parent = w[i].transform;
				sockets[i].transform.position = w[i].transform.position - Vector3.forward;
				sockets[i].AddComponent<BoxCollider>();
				fitted[i] = new GameObject("fitted" + i);
				fitted[i].SetActive(false);
				// States 0 and 1 take items; state 2, solved, does not.
				Scene.Add<ItemClickMultiplexer>(sockets[i], "m_info", new[] { new LinkedBool { val = true }, new LinkedBool { msiID = 1, val = true }, new LinkedBool { msiID = 2 } },
					"m_specialItem", items[i], "m_acceptedItems", new System.Collections.Generic.List<InventoryItem>(items), "m_actionQueue", Scene.ShowQueue("Fit " + i, fitted[i]));
				// There is one launch per MetaState, matched by msiID.
				Scene.Set(sockets[i].GetComponent<ClickLauncher>(), "m_queues", new[] { new LaunchInfo(), new LaunchInfo { msiID = 1 }, new LaunchInfo { msiID = 2 } });
			}
			GameObject hint = new GameObject("Hint");
			Scene.Add<HintDisplay>(hint, "m_hintElements", new GameObject("Hint text"), "m_anim", hint.AddComponent<Animation>(), "m_closeAnimClip", new AnimationClip("close", 0.2f));
			InventoryScrollButton left = Scene.Add<InventoryScrollButton>("Left", "m_sprite", new GameObject("l").AddComponent<Sprite>());
			InventoryScrollButton right = Scene.Add<InventoryScrollButton>("Right", "m_sprite", new GameObject("r").AddComponent<Sprite>());
			// An inventory with no slots; the item is selected directly below rather than from a
			// slot.
			Scene.Add<InventoryDisplay>("Inventory", "m_itemSlots", new GameObject[0], "m_inventoryItemCursorFollower", Scene.Add<CursorFollower>("Held", "m_inCamera", r.cam),
				"m_inventoryScrollLeft", left, "m_inventoryScrollRight", right);
		});
		Begin(r, saved, "");
		foreach (int i in new[] { 0, 1 })
		{
			InventoryDisplay.CurrentlySelectedItem = items[i];   // as a press on its inventory slot does
			Engine.Frame();
			// Items 0 and 1 are used on wedge 2's socket, taking 010200 to 000102 after both.
			Scene.Click(r.cam, sockets[2].transform);
			Assert.True(fitted[i].activeSelf);
		}
		Assert.Equal("000102", saved.Value);
		Assert.Equal(240f, w[2].transform.eulerAngles.z, 1);
		// The used item is deselected.
		Assert.Null(InventoryDisplay.CurrentlySelectedItem);
		Engine.Frame();
		AssertSolvedAndSaved(r, p);
	}
}
