using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Puzzles P12–P22: each built as its scene holds it and solved by the player's clicks and drags.</summary>
public class PuzzleTests2
{
	// The scene around a puzzle: camera, HybridInput, HintStatus, the state variables in a StateManager, a "Test"
	// profile, the puzzle's root under a MetaState (unsolved, then solved once `solved` is set) and its completion queue.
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
		r.cam = Scene.Add<Camera>("Camera");
		r.cam.transform.position = new Vector3(0, 0, -10);
		Scene.Add<HybridInput>("Input");
		Scene.Add<SkippableLockout>("Lockout");
		Scene.Add<HintStatus>("Hints", "m_multipliers", new HintTimeMultiplier[0]);
		r.solved = Var<StateBool>("solved");
		StateVariable[] all = new StateVariable[vars.Length + 3];
		vars.CopyTo(all, 3);
		all[0] = r.solved; all[1] = Var<StateInt>("seed"); all[2] = Var<StateString>("location");
		Scene.Add<StateManager>("State", "m_allVars", all, "m_profileHOSeedVar", all[1], "m_profileLocationVar", all[2]);
		r.root = new GameObject("Puzzle");
		MetaState meta = r.root.AddComponent<MetaState>();
		MetaStateInfo unsolved = new MetaStateInfo(meta), done = new MetaStateInfo(meta);
		done.id = 1;
		done.checks = new[] { new StateVariableChecker(r.solved) };
		meta.States = new[] { unsolved, done };
		r.shown = new GameObject("Solved view");
		r.shown.SetActive(false);
		r.queue = Queue("On solved", r.shown);
		r.queue.m_requiresProfileLock = true;
		return r;
	}

	static T Var<T>(string name) where T : ScriptableObject
	{
		T v = ScriptableObject.CreateInstance<T>();
		v.name = name;
		return v;
	}

	static ActionQueue Queue(string name, GameObject show)
	{
		GameObject go = new GameObject(name);
		SetActiveAction a = Scene.Add<SetActiveAction>(go, "m_target", show, "m_active", true);
		return Scene.Add<ActionQueue>(go, "m_actions", new ActionQueueElement[] { a });
	}

	static T Puzzle<T>(Rig r, params object[] fields) where T : PuzzleBase
	{
		StateVariableSetter set = new StateVariableSetter(r.solved);
		T p = Scene.Add<T>(r.root, fields);
		Scene.Set(p, "m_setOnCompleted", new[] { set }, "m_actionQueueOnCompleted", r.queue);
		return p;
	}

	// A clickable piece under the puzzle at x, y.
	static T Piece<T>(Rig r, string name, float x, float y, params object[] fields) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = r.root.transform;
		go.transform.position = new Vector3(x, y, 0);
		go.AddComponent<BoxCollider>();
		return Scene.Add<T>(go, fields);
	}

	static SpriteUV UV(string name)
	{
		SpriteUV uv = Var<SpriteUV>(name);
		uv.atlas = ScriptableObject.CreateInstance<Atlas>();
		return uv;
	}

	static void Begin(Rig r)
	{
		ProfileManager.UseTestProfile();
		Engine.Frame();
	}

	static void Press(Camera cam, Component c) { Vector3 p = cam.WorldToScreenPoint(c.transform.position); Engine.MouseDown(p.x, Screen.height - p.y); Engine.Frame(); }
	static void Release(Camera cam, Component c) { Vector3 p = cam.WorldToScreenPoint(c.transform.position); Engine.MouseUp(p.x, Screen.height - p.y); Engine.Frame(); }
	static void Tap(Camera cam, Component c) { Press(cam, c); Release(cam, c); }

	static void AssertSolvedAndSaved(Rig r, PuzzleBase p)
	{
		Assert.True(r.solved.Value);
		Assert.True(r.shown.activeSelf);
		Assert.False(p.Active);
		Assert.Contains("solved\tTrue", File.ReadAllText(ProfileManager.CurrentProfile.Folder + "vars.txt"));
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
				c[i] = Piece<MemoryCard>(r, "card" + i, i * 2 - 3, 0, "id", i < 2 ? "sun" : "moon", "m_faceDown", back);
				c[i].gameObject.AddComponent<Sprite>().m_spriteUV = UV("face" + i);
			}
			p = Puzzle<MemoryPuzzle>(r, "m_cards", c);
		});
		Begin(r);
		Assert.True(p.Active);
		Tap(r.cam, c[0]);
		Tap(r.cam, c[2]);
		Assert.Equal("face2", c[2].GetComponent<Sprite>().GetSpriteUV().name);
		Engine.Run(1f);
		Assert.Same(back, c[0].GetComponent<Sprite>().GetSpriteUV());
		Assert.False(c[0].IsClear);
		Tap(r.cam, c[0]); Tap(r.cam, c[1]); Engine.Run(1f);
		Tap(r.cam, c[3]); Tap(r.cam, c[2]); Engine.Run(1f);
		Assert.True(c[2].IsClear);
		Assert.Equal("face0", c[0].GetComponent<Sprite>().GetSpriteUV().name);
		AssertSolvedAndSaved(r, p);
	}
}
