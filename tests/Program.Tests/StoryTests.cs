/*
 * xUnit tests for the story-side systems: the book and journal, music and ambience, localisation,
 * sprite text layout and wrapping, dialogue subtitles, the amethyst, the quest bar and a wandering
 * actor. Each test builds a small scene inside an Engine.Build callback using helpers that add
 * components and set their private fields from name-value pairs. It then sets StateBool variables,
 * clicks objects through the camera or advances engine time, and asserts on components, audio
 * sources, controls and saved files. World supplies the state variables and the clicking camera.
 * States builds a MetaState whose extra states are gated by the given checks. BookScene wires a
 * full book with two journal pages, the book button and the hint display.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The book and journal, quests, amethyst, dialogue, music and ambience, localisation and text.</summary>
public class StoryTests
{
	// The game-init objects every level has: the state variables and a camera that takes the player's clicks.
	static Camera World(params StateVariable[] vars)
	{
		Scene.States(vars);
		Camera cam = Scene.CameraAt(new Vector3(0, 0, -10));
		// HybridInput on the camera is what Scene.Click goes through in these tests, so every
		// built scene needs it.
		cam.gameObject.AddComponent<HybridInput>();
		return cam;
	}

	/// <summary>
	/// Builds checks.Length + 1 states. Entry 0 has no checks and is the default, and entry i
	/// checks checks[i - 1]. For example, States(go, met, key) gives ids 0, 1 and 2, gated by
	/// nothing, met and key. The msiID values in PerState and in the quest bar's texts refer to
	/// these ids.
	/// </summary>
	static MetaState States(GameObject go, params StateBool[] checks)
	{
		MetaState ms = go.AddComponent<MetaState>();
		MetaStateInfo[] infos = new MetaStateInfo[checks.Length + 1];
		for (int i = 0; i < infos.Length; i++)
		{
			infos[i] = new MetaStateInfo(ms);
			infos[i].id = i;
			infos[i].checks = i == 0 ? new StateVariableChecker[0] : new[] { new StateVariableChecker(checks[i - 1]) };
		}
		ms.States = infos;
		return ms;
	}

	/// <summary>
	/// A minimal SpriteUV with an empty atlas and unit size; tests use these mainly as distinct
	/// objects compared with Assert.Same.
	/// </summary>
	static SpriteUV Uv()
	{
		SpriteUV uv = ScriptableObject.CreateInstance<SpriteUV>();
		uv.atlas = ScriptableObject.CreateInstance<Atlas>();
		uv.size = Vector2.one;
		return uv;
	}

	/// <summary>
	/// Sets up the subtitle display with a backing renderer, a sprite named "Portrait" that the
	/// dialogue test looks up by name, a 0.25 s transition and a fixed text rect. Speakers are
	/// optional.
	/// </summary>
	static Subtitles Subtitles(params SubtitleCharacter[] speakers)
	{
		GameObject backing = new GameObject("Backing");
		backing.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		Sprite portrait = Scene.Add<Sprite>("Portrait", "m_spriteUV", Uv());
		return Scene.Add<Subtitles>("Subtitles", "m_subtitleTransitionTime", 0.25f, "m_characters", speakers,
			"m_subtitleBacking", backing, "m_portraitSprite", portrait, "guiskin", ScriptableObject.CreateInstance<GUISkin>(),
			"m_subtitleTextRect", new Rect(100, 600, 800, 100));
	}

	/// <summary>
	/// A clip of the given length with one subtitle line that spans the whole clip, from 0 to
	/// length.
	/// </summary>
	static SubtitledAudio Voice(string speaker, string text, float length)
	{
		SubtitledAudio audio = ScriptableObject.CreateInstance<SubtitledAudio>();
		audio.audioClip = new AudioClip(text, length);
		audio.lines = new[] { new SubtitleLine { speaker = speaker, startTime = 0, endTime = length, text = text } };
		return audio;
	}

	/// <summary>
	/// Makes a page prefab named "Page " plus the key, with a child "Text" whose JournalText shows
	/// that key. JournalAudio is added only when a voice is given.
	/// </summary>
	static GameObject Page(string key, SubtitledAudio voice = null)
	{
		GameObject page = Engine.Prefab("Page " + key);
		GameObject text = new GameObject("Text");
		text.transform.parent = page.transform;
		Scene.Add<JournalText>(page, "m_textKey", key, "m_textDisplay", text.AddComponent<PixelCorrectSpriteText>());
		if (voice != null)
			Scene.Add<JournalAudio>(page, "m_audio", voice);
		return page;
	}

	/// <summary>
	/// Joins several shown pages with "|", so a test expecting one page fails visibly if more are
	/// shown. With none, string.Join gives "", which the first journal assertion relies on.
	/// </summary>
	static string ShownPage(Book book)
	{
		JournalText[] texts = book.m_journalItems.GetComponentsInChildren<JournalText>();
		return texts.Length == 1 ? texts[0].m_textDisplay.Text : string.Join("|", texts.Select(t => t.m_textDisplay.Text));
	}

	// The book with its journal pages, the book button and the hint display of the game GUI.
	static Book BookScene(Camera cam, StateBool pageA, StateBool pageB, Renderer glow, SubtitledAudio voice)
	{
		// Everything hangs under one root. Child makes a one-unit box with a Sprite, Tab makes a
		// tab button with its own Select animation, Turn makes the previous/next page buttons at x
		// = -3 and 3, and Items makes the empty map, quest and journal containers.
		GameObject root = new GameObject("BookRoot");
		Book book = root.AddComponent<Book>();
		Sprite Child(string name, float x, float y) { return Scene.Box(name, x, y, 1, root).AddComponent<Sprite>(); }
		BookTabButton Tab(BookTab tab, float x) { return Scene.Add<BookTabButton>(Scene.Box(tab.ToString(), x, 4, 1, root), "m_tab", tab, "m_select", new GameObject("Select").AddComponent<Animation>()); }
		BookPageButton Turn(bool prev, float x) { return Scene.Add<BookPageButton>(Child(prev ? "Prev" : "Next", x, -3).gameObject, "m_prevPage", prev, "m_suppressionStateBool", Scene.Var<StateBool>("suppress")); }
		GameObject Items(string name) { GameObject g = new GameObject(name); g.transform.parent = root.transform; return g; }
		Scene.Set(book, "m_bubbleText", new GameObject("Bubble").AddComponent<PixelCorrectSpriteText>(), "m_mapBubble", Child("MapBubble", 5, 0),
			"m_backgroundSprite", Child("Background", 0, -9), "m_journalTabButton", Tab(BookTab.JOURNAL, -2), "m_mapTabButton", Tab(BookTab.MAP, 0),
			"m_questTabButton", Tab(BookTab.QUEST, 2), "m_mapItems", Items("Map"), "m_questItems", Items("Quest"), "m_journalItems", Items("Journal"),
			"m_pageLeftButton", Turn(true, -3), "m_pageRightButton", Turn(false, 3), "m_bookOpenSound", new AudioClip("open", 1),
			"m_journalPageData", new[] {
				new JournalPageData { m_name = "A", m_prefab = Page("Found the key.", voice), m_var = pageA, m_tiebreakOrder = 0 },
				new JournalPageData { m_name = "B", m_prefab = Page("Saw a ship.", null), m_var = pageB, m_tiebreakOrder = 1 } });
		// The book button gets a three-frame sprite sequence and the glow renderer that signals a
		// new entry.
		SpriteSequence seq = ScriptableObject.CreateInstance<SpriteSequence>();
		seq.sprites = new[] { Uv(), Uv(), Uv() };
		GameObject button = Scene.Box("BookButton", -5, -4, 1);
		button.AddComponent<Sprite>();
		button.AddComponent<Button3D>();
		Scene.Add<BookButton>(button, "m_spriteSequence", seq, "m_newEntryGlows", new[] { glow }, "m_attractRate", 20f);
		// The hint display's close clip lasts half a second.
		GameObject hints = new GameObject("HintElements");
		Scene.Add<HintDisplay>("HintDisplay", "m_hintElements", hints, "m_hintText", hints.AddComponent<PixelCorrectSpriteText>(),
			"m_anim", hints.AddComponent<Animation>(), "m_closeAnimClip", new AnimationClip("close", 0.5f));
		return book;
	}

	[Fact]
	public void TheJournalShowsPagesInUnlockOrderAndTheProfileKeepsThatOrder()
	{
		Scene.Fresh();
		// The locals are assigned inside Build so that the second Build, after the reset, binds
		// them to the rebuilt objects.
		StateBool pageA = null, pageB = null;
		Renderer glow = null;
		Book book = null;
		Camera cam = null;
		SubtitledAudio voice = Voice("Naia", "Found the key.", 3);
		void Build()
		{
			Engine.Build(() =>
			{
				pageA = Scene.Var<StateBool>("pageA"); pageB = Scene.Var<StateBool>("pageB");
				cam = World(pageA, pageB);
				glow = new GameObject("Glow").AddComponent<MeshRenderer>();
				book = BookScene(cam, pageA, pageB, glow, voice);
				Subtitles();
			});
		}
		Build();
		// A profile is created and made current only after building, and one frame passes before
		// the first click.
		UserProfile profile = ProfileManager.CreateProfile("Ann");
		ProfileManager.CurrentProfile = profile;
		Engine.Frame();
		// The book stays inactive until the book button opens it.
		Assert.False(book.gameObject.activeSelf);
		// Opened before any page is unlocked, the journal shows none, and later shows the pages as they come.
		Scene.Click(cam, GameObject.Find("BookButton"));
		Assert.Equal("", ShownPage(book));
		Scene.Click(cam, GameObject.Find("BookButton"));

		// Unlocking B lights the glow, and opening the book clears it.
		pageB.Value = true;
		Engine.Frame();
		Assert.True(glow.enabled);
		GameObject bookButton = GameObject.Find("BookButton");
		Scene.Click(cam, bookButton);
		Assert.True(Book.Open && book.gameObject.activeSelf);
		Assert.False(glow.enabled);
		Assert.Equal("Saw a ship.", ShownPage(book));
		Scene.Click(cam, bookButton);
		Assert.False(Book.Open || book.gameObject.activeSelf);
		// A, unlocked later, is shown first when the book opens, and its voice clip starts on the
		// voice source.
		pageA.Value = true;
		Engine.Frame();
		Assert.True(glow.enabled);
		Scene.Click(cam, bookButton);
		Assert.Equal("Found the key.", ShownPage(book));
		Assert.Same(voice.audioClip, AudioManager.VoiceSource.clip);
		Assert.True(AudioManager.VoiceSource.isPlaying);

		// The left button goes back to the older page B and stops the voice.
		Scene.Click(cam, book.m_pageLeftButton.gameObject);
		Assert.Equal("Saw a ship.", ShownPage(book));
		Assert.False(AudioManager.VoiceSource.isPlaying);
		// The map tab shows the map items and hides the journal items.
		Scene.Click(cam, book.m_mapTabButton.gameObject);
		Assert.True(book.m_mapItems.activeSelf);
		Assert.False(book.m_journalItems.activeSelf);
		Scene.Click(cam, bookButton);
		Assert.False(Book.Open || book.gameObject.activeSelf);

		profile.Save();
		// The exact file text is compared, so any change to how the journal order is written
		// breaks this line.
		Assert.Equal("2\n1\n0\n", File.ReadAllText(profile.Folder + "journal.txt"));

		// The next start: the same profile chosen again shows the newest page first, the older one to its left.
		Scene.Fresh(true);
		Build();
		// Profiles are reread from disk; Ann is the only one, so index 0 is her.
		ProfileManager.RefreshProfiles();
		ProfileManager.CurrentProfile = ProfileManager.Profiles[0];
		Engine.Frame();
		Scene.Click(cam, GameObject.Find("BookButton"));
		Assert.Equal("Found the key.", ShownPage(book));
		Scene.Click(cam, book.m_pageLeftButton.gameObject);
		Assert.Equal("Saw a ship.", ShownPage(book));
	}

	/// <summary>
	/// Registers the settings as the "LocalizationSettings" resource and reloads text. A change of
	/// mode or language takes effect only through this call, so tests call it again to switch.
	/// </summary>
	static void Localization(LocalizationMode mode, string language)
	{
		LocalizationSettings settings = ScriptableObject.CreateInstance<LocalizationSettings>();
		Scene.Set(settings, "m_mode", mode, "m_defaultLanguage", language);
		Engine.RegisterResource("LocalizationSettings", settings);
		LocalText.LoadText();
	}

	/// <summary>
	/// The label takes a tagged-text key and writes its localised value into the TextMesh that is
	/// returned for reading.
	/// </summary>
	static TextMesh Local3d(string key)
	{
		GameObject go = new GameObject("Label");
		return Scene.Add<Local3dText>(go, "m_text", Scene.TaggedText(key), "m_textMesh", go.AddComponent<TextMesh>()).m_textMesh;
	}

	[Fact]
	public void TextIsShownInTheChosenLanguageWithItsFontAndImages()
	{
		Scene.Fresh();
		// The shipped keys file must contain "Not you?", which the Pirate values below depend on.
		Assert.Contains("Not you?", File.ReadAllLines(LocalText.KeysPath));
		Localization(LocalizationMode.On, "English");
		TextMesh resume = null;
		Engine.Build(() => resume = Local3d("Resume Game"));
		Engine.Frame();
		Assert.Equal("Resume Game", resume.text);

		// A language's values file, line for line with the keys file, and its images and font beside it.
		string folder = Path.Combine(Engine.PersistentDataPath, "Streaming", "Localization");
		Directory.CreateDirectory(folder);
		string[] keys = File.ReadAllLines(LocalText.KeysPath);
		// English values are a copy of the keys, so English shows every key as written.
		File.Copy(LocalText.KeysPath, Path.Combine(folder, "English.txt"));
		// Pirate values keep line order with the keys: each key is upper-cased, except "Resume
		// Game", which gets its own value.
		File.WriteAllLines(Path.Combine(folder, "Pirate.txt"), keys.Select(k => k == "Resume Game" ? "Back t' the briny" : k.ToUpperInvariant()));
		// A PNG named for the language sits beside the values; the LocalizedImage named "Logo" is
		// expected to load it with a width of 256.
		File.WriteAllBytes(Path.Combine(folder, "LogoPirate.png"), new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 1, 0, 0, 0, 0, 64 });
		Font serif = new Font("Serif"), pirateSerif = new Font("PirateSerif");
		System.Environment.SetEnvironmentVariable("PROGRAM_STREAMING_ASSETS", Path.GetDirectoryName(folder));
		try
		{
			// A second reset runs with the environment variable already set, so this scene reads
			// the new folder.
			Scene.Fresh();
			Localization(LocalizationMode.On, "Pirate");
			FontSubstitution sub = ScriptableObject.CreateInstance<FontSubstitution>();
			// Registered under "Font Substitutions/Pirate Serif", the substitution makes
			// FontManager answer with pirateSerif and a top padding of 2 for serif in this
			// language.
			Scene.Set(sub, "substituteFont", pirateSerif, "topPadding", 2);
			Engine.RegisterResource("Font Substitutions/Pirate Serif", sub);
			LocalizedImage image = null;
			Engine.Build(() =>
			{
				resume = Local3d("Resume Game");
				GameObject logo = new GameObject("Logo");
				logo.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
				image = Scene.Add<LocalizedImage>(logo, "m_imageName", "Logo");
			});
			Engine.Frame();
			Assert.Equal("Back t' the briny", resume.text);
			Assert.Equal("NOT YOU?", LocalText.Get("Not you?"));
			// In On mode an unknown key gives the "<key not found>" marker.
			Assert.Equal("<key not found>", LocalText.Get("Arr"));
			Assert.Equal(256, image.renderer.material.mainTexture.width);
			Assert.Same(pirateSerif, FontManager.GetSubstituteFont(serif));
			Assert.Equal(2, FontManager.GetTopPadding(serif));

			// Development shows a missing key as written; Off shows every key as written and keeps the fonts.
			Localization(LocalizationMode.Development, "Pirate");
			Assert.Equal("Arr", LocalText.Get("Arr"));
			Assert.Equal("NOT YOU?", LocalText.Get("Not you?"));
			// Off mode returns keys unchanged and no longer substitutes fonts.
			Localization(LocalizationMode.Off, "Pirate");
			Assert.Equal("Not you?", LocalText.Get("Not you?"));
			Assert.Same(serif, FontManager.GetSubstituteFont(serif));
		}
		finally
		{
			System.Environment.SetEnvironmentVariable("PROGRAM_STREAMING_ASSETS", null);
		}
	}

	[Fact]
	public void SpriteTextLaysOutRichTextFromTheSceneInWrappedLines()
	{
		Scene.Fresh();
		Font font = new Font("Serif");
		FontSettings metrics = ScriptableObject.CreateInstance<FontSettings>();
		// Registered metrics for the font: ascender 0.8, descender -0.2, line gap 0.1, default
		// size 16.
		Scene.Set(metrics, "m_metrics", new[] { new FontMetrics { Font = font, Ascender = 0.8f, Descender = -0.2f, LineGap = 0.1f, DefaultFontSize = 16 } });
		Engine.RegisterResource("FontSettings", metrics);
		PixelCorrectSpriteText text = null;
		Engine.Build(() => text = Scene.Add<PixelCorrectSpriteText>("Caption", "m_font", font, "m_fontSize", 16, "m_wrapWidth", 72f,
			"m_anchor", TextAnchor.UpperLeft, "m_richText", true, "m_text", "<color=red>Sail</color> to <b>the</b> isle"));
		Engine.Frame();
		Mesh mesh = text.GetComponent<MeshFilter>().sharedMesh;
		// "Sail to the isle" (8 px a glyph) wraps at 72 px into "Sail to" and "the isle"; the tags are not drawn.
		Assert.Equal(16 * 4, mesh.vertices.Length);
		Assert.Equal(Vector3.zero, mesh.vertices[15 * 4]);
		// The first glyph takes red from the colour tag; glyph 5, the "t" of "to", falls outside
		// it and is white.
		Assert.Equal(new Color32(255, 0, 0, 255), mesh.colors32[0]);
		Assert.Equal(new Color32(255, 255, 255, 255), mesh.colors32[5 * 4]);
		// The tops of the first 15 quads take exactly two values, one for each line.
		float[] lineTops = Enumerable.Range(0, 15).Select(i => mesh.vertices[i * 4].y).Distinct().ToArray();
		Assert.Equal(2, lineTops.Length);
		Assert.Equal(0f, mesh.vertices[7 * 4].x);
	}

	/// <summary>
	/// One LinkedBool per state id, in order; PerState(false, true, false) is on in state 1 only.
	/// </summary>
	static LinkedBool[] PerState(params bool[] on)
	{
		return on.Select((v, i) => new LinkedBool { msiID = i, val = v }).ToArray();
	}

	/// <summary>
	/// Lists the AudioSources on the AudioManager object that are currently playing the given clip.
	/// </summary>
	static AudioSource[] Playing(AudioClip clip)
	{
		return GameObject.Find("AudioManager").GetComponents<AudioSource>().Where(s => s.clip == clip && s.isPlaying).ToArray();
	}

	[Fact]
	public void MusicAndAmbienceFollowTheStoryAtTheSettingsVolumes()
	{
		Scene.Fresh();
		// Settings are written and loaded before building, so sources start at these volumes:
		// music 0.4 and ambience 0.5.
		File.WriteAllText(GameSettings.SettingsFilePath, "sfxVolume=0.5\nbgmVolume=0.4\nvoiceVolume=0.3\n");
		GameSettings.LoadSettings();
		StateBool storm = Scene.Var<StateBool>("storm"), calm = Scene.Var<StateBool>("calm");
		AudioClip harbour = new AudioClip("harbour", 60), gulls = new AudioClip("gulls", 60), battle = new AudioClip("battle", 60), waves = new AudioClip("waves", 5);
		Engine.Build(() =>
		{
			World(storm, calm);
			// The node supplies the default music (harbour) and ambience (gulls).
			Scene.Add<Node>("Node", "m_BGM", harbour, "m_ambient", gulls, "m_saveOnArrival", false);
			GameObject level = new GameObject("Level");
			States(level, storm, calm);
			// Battle music is on in state 1 only. Waves is on in states 1 and 2 and plays as a
			// sound effect, which is why its volume is the sfx 0.5.
			Scene.Add<VarBGM>("Battle", "m_bgm", battle, "m_info", PerState(false, true, false)).transform.parent = level.transform;
			Scene.Add<VarAmbient>("Waves", "m_ambient", waves, "m_playAsSFX", true, "m_info", PerState(false, true, true)).transform.parent = level.transform;
		});
		Engine.Frame();
		AudioSource music = Playing(harbour).Single();
		Assert.Equal(0.4f, music.volume);
		Assert.Equal(0.5f, Playing(gulls).Single().volume);

		// Storm moves the level to state 1, and the same music source switches its clip to battle.
		storm.Value = true;
		Engine.Frame();
		Assert.Same(battle, music.clip);
		Assert.Equal(0.5f, Playing(waves).Single().volume);
		// Six seconds is longer than the 5 s waves clip. By then the music is back to harbour and
		// exactly one source plays waves.
		calm.Value = true;
		Engine.Run(6);
		Assert.Same(harbour, music.clip);
		Assert.Single(Playing(waves));
		// Clearing storm stops the waves while the music keeps playing.
		storm.Value = false;
		Engine.Frame();
		Assert.Empty(Playing(waves));
		Assert.True(music.isPlaying);
	}

	[Fact]
	public void DialogueShowsTheSpeakerAndSkippingStopsIt()
	{
		Scene.Fresh();
		SpriteUV naiaFace = Uv();
		SubtitledAudio line = Voice("Naia", "The tide is turning.", 4);
		Camera cam = null;
		Renderer glow = null, hud = null;
		ActionQueue talk = null;
		Engine.Build(() =>
		{
			cam = World();
			// Naia's lines show in red with her portrait UV.
			Subtitles(new SubtitleCharacter { characterName = "Naia", subtitleColour = Color.red, portraitUV = naiaFace });
			// The glow responds to Naia speaking, and the HUD renderer hides while subtitles run.
			glow = Scene.Add<SpeakerGlow>("NaiaGlow", "m_triggerSpeaker", "Naia").gameObject.AddComponent<MeshRenderer>();
			glow.sharedMaterial = new Material((Shader)null);
			hud = Scene.Add<HideDuringSubtitles>("Hud").gameObject.AddComponent<MeshRenderer>();
			Scene.Box("Skip", 5, -4, 1).AddComponent<MeshRenderer>().gameObject.AddComponent<SkipButton>();
			GameObject queue = new GameObject("Talk");
			// A skippable queue holding one subtitle action.
			talk = Scene.Add<ActionQueue>(queue, "m_skippable", true, "m_actions", new ActionQueueElement[] { Scene.Add<SubtitleAction>(queue, "m_subtitle", line) });
		});
		Engine.Frame();
		// The glow colour before speech is kept so both its rise and its exact return can be
		// checked.
		Color quiet = glow.sharedMaterial.color;
		talk.StartActionQueue();
		Engine.Run(1);
		Assert.True(AudioManager.VoiceSource.isPlaying);
		Assert.NotNull(Engine.FindControl("The tide is turning."));
		Assert.Same(naiaFace, GameObject.Find("Portrait").GetComponent<Sprite>().GetSpriteUV());
		Assert.True(glow.sharedMaterial.color.a > quiet.a);
		Assert.False(hud.enabled);

		// Clicking Skip stops the voice and the subtitles in a single frame, and the line's
		// control disappears.
		Scene.Click(cam, GameObject.Find("Skip"));
		Engine.Frame();
		Assert.False(AudioManager.VoiceSource.isPlaying);
		// Inside this class the name Subtitles binds to the helper method, so the type must be
		// reached through global::.
		Assert.False(global::Subtitles.IsPlaying);
		Assert.DoesNotContain(Engine.Controls, c => c.Text == "The tide is turning.");
		// Two seconds later the HUD is shown again and the glow is back to its quiet colour.
		Engine.Run(2);
		Assert.True(hud.enabled);
		Assert.Equal(quiet, glow.sharedMaterial.color);
	}

	[Fact]
	public void FairiesFillTheAmethystAndAFullOneIsUsed()
	{
		Scene.Fresh();
		StateBool fairy1 = Scene.Var<StateBool>("fairy1"), fairy2 = Scene.Var<StateBool>("fairy2"), has = Scene.Var<StateBool>("hasAmethyst");
		// hasAmethyst is already true, so the amethyst exists from the first frame.
		has.Value = true;
		Camera cam = null;
		Amethyst amethyst = null;
		GameObject full = null, door = null;
		Engine.Build(() =>
		{
			cam = World(fairy1, fairy2, has);
			GameObject gui = new GameObject("AmethystGUI");
			States(gui);
			GameObject gem = Scene.Box("Amethyst", -5, 3, 1, gui);
			Animation anim = gem.AddComponent<Animation>();
			AnimationClip open = new AnimationClip("open", 0.5f);
			anim.AddClip(open, "open");
			full = new GameObject("Sparkle");
			// The fill is counted over the two fairy variables listed in m_CInfo; CheckTime and
			// ChangeTime are 1 s and 0.5 s.
			amethyst = Scene.Add<Amethyst>(gem, "ExistanceBool", has, "LevelObject", new GameObject("Fill").transform, "AnimObject", anim, "OpenAnim", open,
				"CheckTime", 1f, "ChangeTime", 0.5f, "UserPendingActiveObjects", new GameObject[0], "UserActiveObjects", new GameObject[0],
				"AmethystFullObjects", new[] { full }, "TopOfFill", gem.transform,
				"m_CInfo", new[] { new LinkedStateVarList { m_CValue = new System.Collections.Generic.List<StateVariable> { fairy1, fairy2 } } });
			GameObject comet = Engine.Prefab("Comet");
			Scene.Add<AmethystComet>(comet, "m_duration", 1f, "m_killOnArrive", new GameObject[0]);
			GameObject scene = new GameObject("Cave");
			States(scene);
			// Each fairy box is named after its variable, so clicks find it by that name; it is
			// active in state 0.
			foreach (var f in new[] { (fairy1, -2f), (fairy2, 2f) })
				Scene.Add<AmethystFairy>(Scene.Box(f.Item1.name, f.Item2, 0, 1, scene), "m_collectionBool", f.Item1, "m_collectionEffect", comet.GetComponent<AmethystComet>(), "m_info", PerState(true));
			door = new GameObject("DoorOpen");
			door.SetActive(false);
			GameObject altar = new GameObject("Altar");
			altar.transform.parent = scene.transform;
			// Using a full amethyst at the altar runs a queue that activates the door.
			Scene.Add<AmethystUser>(altar, "OnUsedAmethyst", Scene.Add<ActionQueue>(altar, "m_actions", new ActionQueueElement[] { Scene.Add<SetActiveAction>(altar, "m_target", door, "m_active", true) }),
				"m_CInfo", PerState(true));
		});
		Engine.Frame();
		Assert.False(full.activeSelf);
		// Collecting a fairy sets its variable and spawns a clone of the comet prefab.
		Scene.Click(cam, GameObject.Find("fairy1"));
		Assert.True(fairy1.Value);
		Assert.NotNull(GameObject.Find("Comet(Clone)"));
		// With one of the two fairies collected, the fill scale is 0.5, and clicking the amethyst
		// leaves the door shut.
		Scene.Click(cam, GameObject.Find("Amethyst"));
		Engine.Run(2);
		Assert.Equal(0.5f, amethyst.LevelObject.localScale.y);
		Assert.False(door.activeSelf);
		// The second fairy fills it to 1 and turns on the full objects. The next click on the
		// amethyst opens the door.
		Scene.Click(cam, GameObject.Find("fairy2"));
		Engine.Run(2);
		Assert.True(full.activeSelf);
		Assert.Equal(1f, amethyst.LevelObject.localScale.y);
		Scene.Click(cam, GameObject.Find("Amethyst"));
		Engine.Run(1);
		Assert.True(door.activeSelf);
	}

	[Fact]
	public void TheQuestBarAndTaskFollowTheStory()
	{
		Scene.Fresh();
		StateBool met = Scene.Var<StateBool>("metBoatman"), key = Scene.Var<StateBool>("keyFound");
		QuestBar bar = null;
		TextMesh task = null;
		PixelCorrectSpriteText mirror = null;
		Engine.Build(() =>
		{
			World(met, key);
			GameObject slide = new GameObject("Slide");
			Animation anim = slide.AddComponent<Animation>();
			AnimationClip clip = new AnimationClip("slide", 1f);
			anim.AddClip(clip, "slide");
			anim.clip = clip;
			GameObject go = new GameObject("QuestBar");
			States(go, met, key);
			bar = Scene.Add<QuestBar>(go, "m_questText", new GameObject("QuestText").AddComponent<PixelCorrectSpriteText>(),
				"m_hideParamAnimation", slide.AddComponent<ParamAnimation>(), "m_animation", anim, "m_showHideSpeed", 0.5f,
				"m_questAssignAnimation", clip, "m_questCompleteAnimation", clip,
				"m_text", new[] { new LinkedTaggedText { msiID = 0 }, new LinkedTaggedText { msiID = 1, text = Scene.TaggedText("Find the key.") }, new LinkedTaggedText { msiID = 2 } });
			GameObject mirrorGo = new GameObject("BookQuest");
			mirror = Scene.Add<QuestBarMirror>(mirrorGo, "m_questText", mirrorGo.AddComponent<PixelCorrectSpriteText>()).GetComponent<PixelCorrectSpriteText>();
			GameObject taskGo = new GameObject("Task");
			taskGo.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			task = Scene.Add<TaskDisplay>(taskGo, "m_text", taskGo.AddComponent<TextMesh>(), "m_fadeTime", 0.5f).m_text;
		});
		// Two challenges are defined, find and sail; sail names find on its r line. The task shows
		// find's text until keyFound is set, and sail's after that.
		ChallengeGraph.Initialize(new TextAsset("begin\tfind\nl\tcave\nt\tFind the key.\nc\tkeyFound\nend\nbegin\tsail\nl\tcave\nr\tfind\nt\tSail away.\nend\n"));
		Engine.Run(1);
		Assert.Null(QuestBar.CurrentText);
		Assert.Equal("Find the key.", task.text);

		// Once met is set, both the quest bar and its mirror in the book show the quest, and the
		// mirror becomes active.
		met.Value = true;
		Engine.Run(4);
		Assert.Equal("Find the key.", GameObject.Find("QuestText").GetComponent<PixelCorrectSpriteText>().Text);
		Assert.Equal("Find the key.", mirror.Text);
		Assert.True(mirror.gameObject.activeSelf);
		// Setting keyFound moves to state 2, which has no text. The bar empties, the mirror hides
		// and the task moves on to sail.
		key.Value = true;
		Engine.Run(5);
		Assert.Null(QuestBar.CurrentText);
		Assert.Equal(string.Empty, GameObject.Find("QuestText").GetComponent<PixelCorrectSpriteText>().Text);
		Assert.False(mirror.gameObject.activeSelf);
		Assert.Equal("Sail away.", task.text);

		// A quest given and done at once ends with no quest shown.
		key.Value = false;
		key.Value = true;
		Engine.Run(10);
		Assert.Null(QuestBar.CurrentText);
	}

	[Fact]
	public void AWandererStopsItsAnimationWhenItPauses()
	{
		Scene.Fresh();
		Animation flap = null;
		Engine.Build(() =>
		{
			// A 10-by-10 square collider serves as the wander surface with about 3 waypoints.
			Mesh square = new Mesh();
			square.vertices = new[] { new Vector3(-5, -5, 0), new Vector3(5, -5, 0), new Vector3(-5, 5, 0), new Vector3(5, 5, 0) };
			square.triangles = new[] { 0, 2, 1, 3, 1, 2 };
			GameObject pond = new GameObject("Pond");
			pond.AddComponent<MeshCollider>().sharedMesh = square;
			MeshWanderSurface surface = Scene.Add<MeshWanderSurface>(pond, "Compression", Vector2.one, "AverageWaypoints", 3);
			GameObject fish = new GameObject("Fish");
			flap = new GameObject("Tail").AddComponent<Animation>();
			flap.transform.parent = fish.transform;
			AnimationClip clip = new AnimationClip("flap", 10f);
			flap.AddClip(clip, "flap");
			flap.clip = clip;
			// Speed 1, with an average stop delay and stop time of 1 s; the tail plays a 10 s
			// clip.
			Scene.Add<Wanderer>(fish, "Speed", 1f, "AverageStopDelay", 1f, "AverageStopTime", 1f, "LiveForever", true, "WaypointProvider", surface, "Anim", flap);
		});
		// The tail animates while the fish moves, and by 1.5 s it has stopped because the fish
		// pauses.
		Engine.Run(0.5f);
		Assert.True(flap.isPlaying);
		Engine.Run(1);
		Assert.False(flap.isPlaying);
	}

	[Fact]
	public void MarkupKeepsWhatItCannotReadAndLinesBreakAtSpacesNewlinesOrBetweenIdeographs()
	{
		Scene.Fresh();
		RichTextMarkup.Parser parser = new RichTextMarkup.Parser();
		// Recognised tags (b, i, and color with a valid value) are removed. Unreadable ones
		// (size=x, a stray </b>, color=nope) stay in the text.
		parser.Parse("a<b>b<i>c</i></b><size=x>d</b><color=#00ff0080>e</color><color=nope><color=red>f");
		Assert.Equal("abc<size=x>d</b>e<color=nope>f", parser.PostParseText);
		// Offsets index PostParseText "abc<size=x>d</b>e<color=nope>f". b is at 1 (bold), c at 2
		// (bold italic), and 3 follows the closing tags. e is at 16, 17 follows </color> and f is
		// at 29.
		Assert.Equal(new[] { "1 Bold", "2 BoldAndItalic", "3 Normal", "16 Normal", "17 Normal", "29 Normal" }, parser.AllMarkup.Select(m => m.Offset + " " + m.FontStyle));
		// #00ff0080 reads as RGBA (0, 255, 0, 128).
		Assert.Equal(new Color32(0, 255, 0, 128), parser.AllMarkup[3].Color32.Value);
		Assert.Null(parser.AllMarkup[4].Color32);
		Assert.Equal(new Color32(255, 0, 0, 255), parser.AllMarkup[5].Color32.Value);

		Font font = new Font("Serif");
		int at, length;
		float width;
		// The newline at index 2 forces a break one character long; the width is "ab" at 8 px a
		// glyph, 16.
		Assert.True(WordWrapper.GetWrap("ab\ncd", 0, font, 0f, out at, out length, out width));
		Assert.Equal((2, 1, 16f), (at, length, width));
		// Eight letters with no space or newline give no break, and the full width is reported: 8
		// × 8 = 64.
		Assert.False(WordWrapper.GetWrap("abcdefgh", 0, font, 16f, out at, out length, out width));
		Assert.Equal(64f, width);
		Localization(LocalizationMode.On, "Japanese");
		Assert.Equal("Japanese", LocalText.CurrentLanguage);
		// In Japanese the three ideographs break at index 2 with length 0, so the break takes up
		// no character.
		Assert.True(WordWrapper.GetWrap("\u65e5\u672c\u8a9e", 0, font, 16f, out at, out length, out width));
		Assert.Equal((2, 0), (at, length));
	}

	[Fact]
	public void ACollectedJournalItemFliesToTheBookButtonAndShowsInTheBook()
	{
		Scene.Fresh();
		StateBool shell = Scene.Var<StateBool>("shell");
		SpriteUV shellUv = Uv();
		GameObject button = null;
		Sprite inBook = null;
		Engine.Build(() =>
		{
			Camera cam = World(shell);
			// The book's own pages are unused here and have no voice.
			BookScene(cam, Scene.Var<StateBool>("a"), Scene.Var<StateBool>("b"), new GameObject("Glow").AddComponent<MeshRenderer>(), null);
			button = GameObject.Find("BookButton");
			button.AddComponent<Animation>().clip = new AnimationClip("bounce", 1f);
			// The collectable shows shellUv once shell is set; until then its sprite has no UV.
			inBook = Scene.Add<BookCollectable>("Shell", "m_visibleVar", shell, "m_visibleSprite", shellUv).gameObject.AddComponent<Sprite>();
		});
		Assert.Null(inBook.GetSpriteUV());
		GameObject found = new GameObject("FoundShell");
		found.transform.position = new Vector3(4, 2, 0);
		shell.Value = true;
		// Collecting from the found object's position spawns a "Journal Pickup Actor" with the
		// same UV.
		BookButton.CollectJournalItem(found.transform, shellUv, SpriteMaterial.AlphaBlended);
		Engine.Frame();
		GameObject actor = GameObject.Find("Journal Pickup Actor");
		Assert.Same(shellUv, actor.GetComponent<Sprite>().GetSpriteUV());
		// After 1.5 s the actor is gone and the book button's bounce animation is playing.
		Engine.Run(1.5f);
		Assert.Null(GameObject.Find("Journal Pickup Actor"));
		Assert.True(button.animation.isPlaying);
		// Deactivating and reactivating the collectable makes it show shellUv.
		inBook.gameObject.SetActive(false);
		inBook.gameObject.SetActive(true);
		Assert.Same(shellUv, inBook.GetSpriteUV());
	}

	[Fact]
	public void TheAmuletTabIconAppearsWithItsAnimationOnceTheAmuletIsCollected()
	{
		Scene.Fresh();
		StateBool amulet = Scene.Var<StateBool>("amulet"), saw = Scene.Var<StateBool>("sawAmulet");
		Camera cam = null;
		Renderer icon = null, sparkle = null;
		Engine.Build(() =>
		{
			cam = World(amulet, saw);
			Book book = BookScene(cam, Scene.Var<StateBool>("a"), Scene.Var<StateBool>("b"), new GameObject("Glow").AddComponent<MeshRenderer>(), null);
			GameObject go = new GameObject("AmuletIcon");
			// The icon sits under the quest tab button, with a sparkle child and a 2 s appear
			// clip.
			go.transform.parent = book.m_questTabButton.transform;
			icon = go.AddComponent<MeshRenderer>();
			go.AddComponent<Animation>().clip = new AnimationClip("appear", 2f);
			sparkle = new GameObject("Sparkle").AddComponent<MeshRenderer>();
			sparkle.transform.parent = go.transform;
			Scene.Set(Scene.Add<AmuletTabIcon>(go), "m_collectionBool", amulet, "m_sawAppearanceBool", saw);
		});
		GameObject bookButton = GameObject.Find("BookButton");
		// Closes the book if it is open, opens it again and runs two frames, so each call shows a
		// fresh opening.
		void Reopen() { if (Book.Open) Scene.Click(cam, bookButton); Scene.Click(cam, bookButton); Engine.Frame(); Engine.Frame(); Assert.True(Book.Open); }
		Engine.Frame();
		Reopen();
		Assert.False(icon.enabled || sparkle.enabled);

		// Right after opening, the icon is still hidden. Within 1.1 s it and the sparkle show, the
		// animation plays and sawAmulet is set.
		amulet.Value = true;
		Reopen();
		Assert.False(icon.enabled || sparkle.enabled);
		Engine.Run(1.1f);
		Assert.True(icon.enabled && sparkle.enabled && icon.animation.isPlaying && saw.Value);

		// Once sawAmulet is set, a later opening shows the icon without the sparkle.
		Reopen();
		Assert.True(icon.enabled);
		Assert.False(sparkle.enabled);
	}
}
