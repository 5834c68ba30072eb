using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Puzzles P1–P11: each built as a scene holds it, played with the player's clicks and drags.</summary>
public class PuzzleTests1
{
	Camera m_cam;
	GameObject m_banner;
	ActionQueue m_queue;
	readonly StateBool m_solved;
	readonly List<StateVariable> m_vars = new List<StateVariable>();

	public PuzzleTests1()
	{
		Scene.Fresh();
		m_solved = Var<StateBool>("solved");
	}

	T Var<T>(string name) where T : StateVariable
	{
		T v = ScriptableObject.CreateInstance<T>();
		v.name = name;
		m_vars.Add(v);
		return v;
	}

	// What stays loaded under every scene (camera, input, state, hints), the profile loaded, then the puzzle's scene.
	void Build(System.Action scene)
	{
		Engine.Build(() =>
		{
			m_cam = Scene.Add<Camera>("Camera", "orthographicSize", 384f, "farClipPlane", 2000f);
			m_cam.transform.position = new Vector3(512, 384, -1000);
			Scene.Add<HybridInput>("Input");
			Scene.Add<HintStatus>("Hints", "m_multipliers", new HintTimeMultiplier[0]);
			Scene.Add<SkippableLockout>("Lockout");
			m_vars.Add(Var<StateInt>("seed"));
			Scene.Add<StateManager>("State", "m_allVars", m_vars.ToArray(), "m_profileHOSeedVar", m_vars[m_vars.Count - 1]);
		});
		ProfileManager.UseTestProfile();
		Engine.Build(() =>
		{
			m_banner = new GameObject("Solved banner");
			m_banner.SetActive(false);
			m_queue = Scene.Add<ActionQueue>("On completed", "m_requiresProfileLock", true);
			m_queue.m_actions = new ActionQueueElement[] { Scene.Add<SetActiveAction>(m_queue.gameObject, "m_target", m_banner, "m_active", true) };
			scene();
		});
		Engine.Frame();
	}

	// A puzzle that marks "solved" and runs the completion queue when done.
	T Puzzle<T>(params object[] fields) where T : PuzzleBase
	{
		T p = Scene.Add<T>(typeof(T).Name, fields);
		StateVariableSetter set = new StateVariableSetter(m_solved);
		Scene.Set(p, "m_setOnCompleted", new[] { set }, "m_actionQueueOnCompleted", m_queue, "m_skipTime", 5f);
		return p;
	}

	static GameObject Piece(string name, float x, float y, Component parent = null)
	{
		GameObject go = new GameObject(name);
		Scene.Add<BoxCollider>(go, "size", new Vector3(40, 40, 1));
		go.transform.position = new Vector3(x, y, 0);
		if (parent)
			go.transform.parent = parent.transform;
		return go;
	}

	static MetaState Meta(GameObject go, params StateBool[] steps)
	{
		MetaStateInfo[] states = new MetaStateInfo[steps.Length + 1];
		states[0] = new MetaStateInfo(null);
		for (int i = 0; i < steps.Length; i++)
			states[i + 1] = new MetaStateInfo(null) { checks = new[] { new StateVariableChecker(steps[i]) } };
		return Scene.Add<MetaState>(go, "m_states", states);
	}

	Vector2 Screen(Vector3 world)
	{
		Vector3 p = m_cam.WorldToScreenPoint(world);
		return new Vector2(p.x, UnityEngine.Screen.height - p.y);
	}

	void Click(Component c, float wait = 0.1f)
	{
		Vector2 p = Screen(c.transform.position);
		Engine.Click(p.x, p.y);
		Engine.Run(wait);
	}

	void Drag(Component from, Vector3 to)
	{
		Vector2 a = Screen(from.transform.position), b = Screen(to);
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
		Engine.Run(5.1f);
		Assert.Equal(HintMode.SKIP, HintStatus.DetectCurrentMode());
		HintStatus.PressedHintButton();
	}

	// Marked solved, the completion queue ran (it saved the profile at its end) with the puzzle's own state in it.
	void AssertSolved(PuzzleBase p, params string[] saved)
	{
		Engine.Run(1f);
		Assert.True(m_solved.Value);
		Assert.True(m_banner.activeSelf);
		Assert.False(p.Active);
		string vars = File.ReadAllText(ProfileManager.CurrentProfile.Folder + "vars.txt");
		Assert.Contains("solved\tTrue", vars);
		foreach (string s in saved)
			Assert.Contains(s, vars);
	}

	void AssertUnsolved()
	{
		Assert.False(m_solved.Value);
		Assert.False(m_banner.activeSelf);
	}

	// P1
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
			rest = Scene.Add<AssemblyPart>(Piece("Lock", 600, 400), "m_states", new PartState[0]);
			AssemblyReaction r = new AssemblyReaction { m_activatedPart = rest, m_heldPart = held, m_requirements = new StateBool[0], m_effect = joined };
			Scene.Set(puzzle, "m_parts", new[] { held, rest }, "m_reactions", new[] { r });
		});
		Assert.True(puzzle.Active);
		Drag(held, new Vector3(900, 700, 0));
		Assert.Equal(new Vector3(200, 200, 0), held.transform.position);
		Assert.Equal(0, held.gameObject.layer);
		AssertUnsolved();
		Drag(held, rest.transform.position);
		Assert.True(joined.Value);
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

	// P2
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
			puzzle = Puzzle<ButtonSequencePuzzle>("GoalSequence", new[] { b[2], b[0], b[1] }, "PressDelay", 0.2f, "RequiredVars", new StateBool[0], "CompleteVar", m_solved);
		});
		Click(b[2], 0.3f);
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
			puzzle = Puzzle<ButtonSequencePuzzle>("GoalSequence", new[] { b, b }, "PressDelay", 0.2f, "RequiredVars", new StateBool[0], "CompleteVar", m_solved);
		});
		SkipByHint();
		AssertSolved(puzzle);
	}

	// P3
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
		foreach (string id in new[] { "c", "b", "c", "a" })
			Click(keys[id]);
		AssertUnsolved();
		Click(keys["b"]);
		AssertSolved(puzzle);
		Click(keys["c"]);
		Assert.False(puzzle.Interactive);
	}

	// P4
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
		Click(shells[0], 2f);
		EyeShellsPiece wrong = shells[0] == puzzle.CorrectPiece ? shells[2] : shells[0];
		Click(wrong);
		Assert.Equal(0, level.Value);
		Assert.True(wrong.Particles.isPlaying);
		Click(puzzle.CorrectPiece, 2f);
		Assert.Equal(1, level.Value);
		AssertUnsolved();
		Click(puzzle.CorrectPiece);
		AssertSolved(puzzle, "shell level\t2");
	}

	// P5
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
		Assert.Equal("01", turns.Value);
		Click(arc, 0.3f);
		Assert.Equal("02", turns.Value);
		AssertUnsolved();
		Click(arc, 0.3f);
		AssertSolved(puzzle, "hex turns\t03");
	}

	static ControlCoordinates Coords(int outward, int ccw)
	{
		return new ControlCoordinates { Out = outward, CCW = ccw };
	}
}
