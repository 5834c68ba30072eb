/*
 * Tests drive the in-game inventory with simulated mouse input and engine frames. The constructor
 * builds a camera, three slot buttons, two scroll arrows, a cursor-following held item and a
 * sliding tab, and ties four items to state variables. Each test may add objects inside
 * Engine.Build, then sets variables or clicks and drags, advances time with Engine.Frame or
 * Engine.Run, and checks which item each slot shows, the tab's slide position and the profile's
 * saved vars file. Go, Box, Child and Hotspot assemble objects as a scene file holds them, setting
 * fields by name through Scene.Set.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The in-game inventory (three slots, scroll arrows, tab) and hotspots, played with the mouse.</summary>
public class InventoryTests
{
	Camera m_cam;
	InventoryDisplay m_display;
	ParamAnimation m_slide;
	PixelCorrectSpriteText m_tooltip;
	/// <summary>
	/// Three slot objects; the index here is also each slot's m_slotNumber and the slot number
	/// Shown takes.
	/// </summary>
	GameObject[] m_slots = new GameObject[3];
	Sprite m_leftArrow, m_rightArrow;
	GameObject m_tab, m_held;
	/// <summary>
	/// Every variable made through Var lands here; the constructor hands an array copy of it to the
	/// state manager, so only variables made before that point are in it.
	/// </summary>
	List<StateVariable> m_vars = new List<StateVariable>();
	StateBool m_gotKey, m_gotRing, m_gotShell;
	StateInt m_coins, m_shellsUsed;
	InventoryItem m_key, m_ring, m_coin, m_shell;
	/// <summary>
	/// One atlas shared by every SpriteUV that UV makes.
	/// </summary>
	Atlas m_atlas = ScriptableObject.CreateInstance<Atlas>();
	SpriteUV m_bigUV, m_arrowUV, m_hoverUV;
	/// <summary>
	/// Quantity digit UVs indexed by digit, so a count of 3 is expected to show m_digits[3].
	/// </summary>
	SpriteUV[] m_digits = new SpriteUV[10];

	public InventoryTests()
	{
		Scene.Fresh();
		// The 200-unit UV serves hotspots and the presented hero; the 40-unit UVs match the
		// 40-unit arrow colliders.
		m_bigUV = UV(200); m_arrowUV = UV(40); m_hoverUV = UV(40);
		for (int i = 0; i < 10; i++) m_digits[i] = UV(16);
		// Key, Ring and Shell are enabled by a bool; Coin gets an int enabler instead, and Shell
		// also gets an int disabler that the jigsaw test raises to 1 to take the shell away.
		m_key = Item("Key", m_gotKey = Var<StateBool>("got key"));
		m_ring = Item("Ring", m_gotRing = Var<StateBool>("got ring"));
		m_coin = Item("Coin");
		m_coin.m_intEnablers = new[] { m_coins = Var<StateInt>("coins") };
		m_shell = Item("Shell", m_gotShell = Var<StateBool>("got shell"));
		m_shell.m_intDisablers = new[] { m_shellsUsed = Var<StateInt>("shell used") };
		Engine.Build(() =>
		{
			// An orthographic size of 384 gives a view 768 world units high, so the row at y -330
			// sits near the bottom edge.
			m_cam = Scene.CameraAt(new Vector3(0, 0, -500), "orthographicSize", 384f);
			new GameObject("Input").AddComponent<HybridInput>();
			Scene.States(m_vars.ToArray());
			GameObject hint = new GameObject("Hint");
			Scene.Add<HintDisplay>(hint, "m_hintElements", Go("Hint text", 0, 0, 0, hint), "m_anim", hint.AddComponent<Animation>(),
				"m_closeAnimClip", new AnimationClip("close", 0.2f));
			// The prefab each displayed item is cloned from: icon, numerator, denominator and
			// separator sprites, plus two anchor points for a numerator shown alone or with a
			// denominator.
			GameObject prefab = Engine.Prefab("Item Display");
			Scene.Add<InventoryDisplayItem>(prefab, "m_icon", Child<Sprite>(prefab), "m_numeratorSprite", Child<Sprite>(prefab),
				"m_denominatorSprite", Child<Sprite>(prefab), "m_separatorSprite", Child<Sprite>(prefab), "m_quantitySpriteUVs", m_digits,
				"m_numeratorAlonePos", Go("Alone", 0, 0, 0, prefab).transform, "m_numeratorWithDenomPos", Go("With", 0, 0, 0, prefab).transform);
			// Slots stand at x -100, 0 and 100 on y -330, each with an 80-unit box collider.
			for (int i = 0; i < 3; i++)
				Scene.Add<InventoryButton>(m_slots[i] = Box(Go("Slot " + i, -100 + 100 * i, -330, 0), 80), "m_slotNumber", i);
			m_leftArrow = Child<Sprite>(Box(Go("Left", -200, -330, 0), 40));
			m_rightArrow = Child<Sprite>(Box(Go("Right", 200, -330, 0), 40));
			Scene.Add<InventoryScrollButton>(m_leftArrow.transform.parent.gameObject, "m_adjustment", -1, "m_sprite", m_leftArrow, "m_regularUV", m_arrowUV, "m_hoverUV", m_hoverUV);
			Scene.Add<InventoryScrollButton>(m_rightArrow.transform.parent.gameObject, "m_adjustment", 1, "m_sprite", m_rightArrow, "m_regularUV", m_arrowUV, "m_hoverUV", m_hoverUV);
			// At z -400 the held item lies between the camera at -500 and the slots at 0.
			m_held = Go("Held item", 0, 0, -400);
			Scene.Add<CursorFollower>(m_held, "m_inCamera", m_cam);
			InventoryItemList list = ScriptableObject.CreateInstance<InventoryItemList>();
			list.m_inventoryItems = new[] { m_key, m_ring, m_coin, m_shell };
			m_display = Scene.Add<InventoryDisplay>("Inventory", "m_itemList", list, "m_itemDisplayPrefab", prefab.GetComponent<InventoryDisplayItem>(),
				"m_itemSlots", m_slots, "m_inventoryItemCursorFollower", m_held.GetComponent<CursorFollower>(), "m_retractDelayAfterItemAnimation", 0.5f,
				"m_inventoryScrollLeft", m_leftArrow.transform.parent.GetComponent<InventoryScrollButton>(),
				"m_inventoryScrollRight", m_rightArrow.transform.parent.GetComponent<InventoryScrollButton>());
			// Tab at x 300 with a 60-unit box; its ParamAnimation m_slide is read as 0 when closed
			// and 1 when open.
			m_tab = Box(Go("Tab", 300, -330, 0), 60);
			m_tab.AddComponent<Animation>().clip = new AnimationClip("slide", 1f);
			m_slide = m_tab.AddComponent<ParamAnimation>();
			m_tooltip = Child<PixelCorrectSpriteText>(m_tab);
			// A material of its own so tests can read the tooltip's alpha.
			m_tooltip.renderer.sharedMaterial = new Material(Shader.Find("Text"));
			Scene.Add<InventoryTab>(m_tab, "m_hidingTransform", Go("Hider", 0, 0, 0, m_tab).transform, "m_slideTime", 0.5f,
				"m_tooltipFadeOutTime", 0.2f, "m_tooltipBacking", With(Child<Sprite>(m_tab), "m_spriteUV", m_arrowUV), "m_tooltipTextMesh", m_tooltip);
		});
		// The profile is made current after the scene exists; SavedVars reads this profile's
		// folder.
		ProfileManager.CurrentProfile = ProfileManager.CreateProfile("Ann");
		Engine.Frame();
	}

	// ---- scene building ----

	SpriteUV UV(float size)
	{
		// Square size, full 0..1 UV rectangle.
		SpriteUV uv = ScriptableObject.CreateInstance<SpriteUV>();
		uv.atlas = m_atlas;
		uv.size = new Vector2(size, size);
		uv.uvs = new Rect(0, 0, 1, 1);
		return uv;
	}

	T Var<T>(string name) where T : StateVariable
	{
		T v = Scene.Var<T>(name);
		m_vars.Add(v);
		return v;
	}

	/// <summary>
	/// Called with no enablers, as for Coin, the item gets an empty enabler array.
	/// </summary>
	InventoryItem Item(string name, params StateBool[] enablers)
	{
		InventoryItem item = ScriptableObject.CreateInstance<InventoryItem>();
		// The item's name and m_name both take the name; tests find the flying copy as "Inventory
		// Pickup Actor " plus it.
		item.name = item.m_name = name;
		item.m_icon = UV(64);
		item.m_enablers = enablers;
		return item;
	}

	/// <summary>
	/// Parent is set before position, and position is the world position, so a child lands at the
	/// given world coordinates whatever its parent's place.
	/// </summary>
	static GameObject Go(string name, float x, float y, float z, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.position = new Vector3(x, y, z);
		return go;
	}

	static T Child<T>(GameObject parent) where T : Component
	{
		// The child is named after the component type and placed on its parent's world position.
		return Go(typeof(T).Name, parent.transform.position.x, parent.transform.position.y, parent.transform.position.z, parent).AddComponent<T>();
	}

	static GameObject Box(GameObject go, float size)
	{
		// Depth 1, size given in x and y.
		go.AddComponent<BoxCollider>().size = new Vector3(size, size, 1);
		return go;
	}

	/// <summary>An action queue on its own object; its actions are made by the callback.</summary>
	static ActionQueue Queue(string name, bool profileLock, System.Func<GameObject, Action[]> actions)
	{
		GameObject go = new GameObject(name);
		// The callback receives the queue's own object, so the actions it adds are components on
		// that object.
		return Scene.Add<ActionQueue>(go, "m_actions", actions(go), "m_requiresProfileLock", profileLock);
	}

	/// <summary>A hotspot as the scene holds it: sprite, collider, meta state and click launcher.</summary>
	GameObject Hotspot(string name, float x, float y, ActionQueue onClick)
	{
		// A 100-unit box; the MetaState carries one entry with null info, and the launcher runs
		// onClick, which ItemHotspot passes as null.
		GameObject go = Box(Go(name, x, y, 0), 100);
		Scene.Add<Sprite>(go, "m_spriteUV", m_bigUV);
		Scene.Add<MetaState>(go, "m_states", new[] { new MetaStateInfo(null) });
		Scene.Add<ClickLauncher>(go, "m_queues", new[] { new LaunchInfo { actionQueue = onClick } });
		return go;
	}

	static T With<T>(T c, params object[] fields) { Scene.Set(c, fields); return c; }

	// ---- the player ----

	void Drag(GameObject from, GameObject to)
	{
		// Both ends become GUI mouse coordinates; press, move and release each get their own frame
		// so each is seen separately.
		Vector2 a = Scene.MousePosition(m_cam, from.transform.position), b = Scene.MousePosition(m_cam, to.transform.position);
		Engine.MouseDown(a.x, a.y); Engine.Frame();
		Engine.MouseMove(b.x, b.y); Engine.Frame();
		Engine.MouseUp(b.x, b.y); Engine.Frame();
	}

	/// <summary>The item whose icon is shown in the slot.</summary>
	InventoryItem Shown(int slot)
	{
		// A display counts only when its icon shows its item's icon and it stands exactly on the
		// slot, so an item still flying in or out reads as null; the first match wins.
		foreach (InventoryDisplayItem d in m_display.GetComponentsInChildren<InventoryDisplayItem>())
			if (d.m_icon.GetSpriteUV() == d.Item.m_icon && d.transform.position == m_slots[slot].transform.position)
				return d.Item;
		return null;
	}

	// ---- receiving items ----

	[Fact]
	public void StateVariablesPutItemsInTheirSlotsWithTheirQuantity()
	{
		// All variables start unset, so slot 0 is empty.
		Assert.Null(Shown(0));
		// Coins are set before the key, and the asserts expect the coin in slot 0 ahead of the
		// key, though the item list puts the key first.
		m_coins.Value = 3;
		m_gotKey.Value = true;
		Engine.Frame();
		Assert.Same(m_coin, Shown(0));
		Assert.Same(m_key, Shown(1));
		InventoryDisplayItem coin = System.Array.Find(m_display.GetComponentsInChildren<InventoryDisplayItem>(), d => d.Item == m_coin);
		Assert.Same(m_digits[3], coin.m_numeratorSprite.GetSpriteUV());
		// Clearing the variable takes the key out of slot 1 within one frame.
		m_gotKey.Value = false;
		Engine.Frame();
		Assert.Null(Shown(1));
	}

	[Fact]
	public void ClickedItemFliesIntoItsSlotWhileTheTabSlidesOpenAndIsSaved()
	{
		Engine.Build(() =>
		{
			ActionQueue take = Queue("Take key", true, go => new Action[] { Scene.Add<GetItemAction>(go, "m_item", m_key, "m_stateVar", m_gotKey) });
			GameObject spot = Hotspot("Key on table", 0, 100, take);
			// The queue is made before the hotspot, so its action gets the hotspot's sprite
			// afterwards.
			Scene.Set(take.GetComponent<GetItemAction>(), "m_sprite", spot.GetComponent<Sprite>());
		});
		Engine.Frame();
		// The variable is set at once and a flying copy appears, while the slot stays empty until
		// it lands.
		Scene.Click(m_cam, GameObject.Find("Key on table"));
		Assert.True(m_gotKey.Value);
		Assert.NotNull(GameObject.Find("Inventory Pickup Actor Key"));
		Assert.Null(Shown(0));
		// At 0.3 s the tab is part way open; by 1.3 s the copy is gone, the key is in slot 0 and
		// the tab is fully open.
		Engine.Run(0.3f);
		Assert.True(m_slide.Position > 0f);
		Engine.Run(1f);
		Assert.Null(GameObject.Find("Inventory Pickup Actor Key"));
		Assert.Same(m_key, Shown(0));
		Assert.Equal(1f, m_slide.Position);
		// By 2.8 s the tab has slid shut again.
		Engine.Run(1.5f);
		Assert.Equal(0f, m_slide.Position);
		Assert.Contains("got key\tTrue", Scene.SavedVars());
	}

	[Fact]
	public void PresentedItemWaitsForTheClickThenFliesIn()
	{
		ItemPresenter presenter = null;
		Engine.Build(() =>
		{
			GameObject stage = Box(Go("Presenter", 0, 0, -300), 600);
			GameObject shown = Go("Presentation", 0, 0, -300, stage);
			presenter = Scene.Add<ItemPresenter>(stage, "m_hero", Child<Sprite>(shown), "m_itemNameText", Child<SpriteText>(shown),
				"m_descriptionText", Child<SpriteText>(shown), "m_animation", stage.AddComponent<Animation>(), "m_presentationObject", shown,
				"m_introAnimation", new AnimationClip("in", 0.5f), "m_outroAnimation", new AnimationClip("out", 0.5f));
			Hotspot("Ring in shell", 0, 100, Queue("Present ring", true, go => new Action[] {
				Scene.Add<ItemPresentationAction>(go, "m_item", m_ring, "m_getVar", m_gotRing, "m_heroUV", m_bigUV) }));
		});
		// In this verbatim string the expected text turns \n and \t into newline and tab, \\ into
		// one backslash, and keeps the unknown \x as backslash x.
		m_ring.m_description = @"Gold\nold\tworn \\ \x";
		Engine.Frame();
		Scene.Click(m_cam, GameObject.Find("Ring in shell"));
		// After 3 s the ring is on show but not yet in the inventory.
		Engine.Run(3f);
		Assert.True(ItemPresenter.Showing);
		Assert.True(presenter.m_presentationObject.activeSelf);
		Assert.Equal("Ring", presenter.m_itemNameText.Text);
		Assert.Equal("Gold\nold\tworn \\ \\x", presenter.m_descriptionText.Text);
		Assert.Null(Shown(0));
		// Clicking the 600-unit presenter stage closes it; 2.5 s later the ring sits in slot 0 and
		// is saved.
		Scene.Click(m_cam, presenter.gameObject);
		Engine.Run(2.5f);
		Assert.False(ItemPresenter.Showing);
		Assert.False(presenter.m_presentationObject.activeSelf);
		Assert.Same(m_ring, Shown(0));
		Assert.Contains("got ring\tTrue", Scene.SavedVars());
	}

	[Fact]
	public void ItemParadeCollectsTheItemsSetsItsVariablesAndLeaves()
	{
		StateBool done = Var<StateBool>("beach done");
		GameObject scroll = null;
		// The exit node names "Beach", so the scene is registered for it to load.
		Engine.RegisterScene("Beach", () => new GameObject("Beach"));
		Engine.Build(() =>
		{
			new GameObject("Lockout").AddComponent<SkippableLockout>();
			GameObject fader = new GameObject("Fader");
			fader.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Fade"));
			fader.AddComponent<FullscreenFader>();
			GameObject prefab = Engine.Prefab("Parade item");
			prefab.AddComponent<Animation>().clip = new AnimationClip("pop", 0.3f);
			prefab.AddComponent<BoxCollider>();
			Scene.Add<ItemParadeItem>(prefab);
			GameObject parade = new GameObject("Parade");
			parade.AddComponent<Animation>().clip = new AnimationClip("unroll", 0.5f);
			Scene.Add<ItemParade>(parade, "m_items", new[] { new ItemParadePair { item = m_key, largeSprite = m_bigUV, m_stateVariable = m_gotKey },
				new ItemParadePair { item = m_shell, largeSprite = m_bigUV, m_stateVariable = m_gotShell } },
				"m_itemPrefab", Scene.Add<Sprite>(prefab), "m_setToTrueWhenDone", new[] { done }, "m_exitNode", "Beach", "m_exitNodeDelay", 1f,
				"m_children", new[] { scroll = Go("Scroll", 0, 0, 0, parade) }, "m_maxItemSpriteSize", new Vector2(100, 100), "m_appearSFX", new AudioClip[0]);
		});
		Engine.Frame();
		Assert.True(scroll.activeSelf);
		// At 2.5 s both variables are set but "beach done" is not; a second later both items are
		// in slots 0 and 1, and two more seconds set "beach done" and load Beach.
		Engine.Run(2.5f);
		Assert.True(m_gotKey.Value && m_gotShell.Value);
		Assert.False(done.Value);
		Engine.Run(1f);
		Assert.Same(m_key, Shown(0));
		Assert.Same(m_shell, Shown(1));
		Engine.Run(2f);
		Assert.True(done.Value);
		Assert.Equal("Beach", Application.loadedLevelName);
	}

	[Fact]
	public void ItemsNeedTheQueuesProfileLockAndAMissingIconIsOnlyLogged()
	{
		// bare is the same object as m_key, so the key loses its icon.
		InventoryItem bare = m_key;
		bare.m_icon = null;
		Engine.Build(() =>
		{
			GameObject spot = Hotspot("Unlocked", -200, 100, Queue("Take without lock", false, go => new Action[] { Scene.Add<GetItemAction>(go, "m_item", m_ring, "m_stateVar", m_gotRing) }));
			Scene.Set(GameObject.Find("Take without lock").GetComponent<GetItemAction>(), "m_sprite", spot.GetComponent<Sprite>());
			spot = Hotspot("Iconless", 200, 100, Queue("Take key", true, go => new Action[] { Scene.Add<GetItemAction>(go, "m_item", m_key, "m_stateVar", m_gotKey) }));
			Scene.Set(GameObject.Find("Take key").GetComponent<GetItemAction>(), "m_sprite", spot.GetComponent<Sprite>());
		});
		Engine.Frame();
		// The queue without the profile lock does not give the ring; a log line says so.
		Scene.Click(m_cam, GameObject.Find("Unlocked"));
		Engine.Run(2f);
		Assert.False(m_gotRing.Value);
		Assert.Contains(Engine.Log, l => l.Contains("without a profile lock"));
		// The iconless key is still given and saved, but no copy flies and the tab stays closed.
		Scene.Click(m_cam, GameObject.Find("Iconless"));
		Engine.Run(3f);
		Assert.True(m_gotKey.Value);
		Assert.Contains(Engine.Log, l => l.Contains("has no icon"));
		Assert.Null(GameObject.Find("Inventory Pickup Actor Key"));
		Assert.Equal(0f, m_slide.Position);
		Assert.Contains("got key\tTrue", Scene.SavedVars());
	}

	// ---- browsing ----

	[Fact]
	public void ArrowsScrollTheSlotsHoverShowsTheNameAndTheTabSlidesOnClick()
	{
		m_gotKey.Value = true;
		m_gotRing.Value = true;
		m_gotShell.Value = true;
		// Four items set in the order key, ring, shell, coin; three slots show the first three.
		m_coins.Value = 2;
		Engine.Frame();
		Assert.Same(m_key, Shown(0));
		InventoryDisplayItem coin = System.Array.Find(m_display.GetComponentsInChildren<InventoryDisplayItem>(), d => d.Item == m_coin);
		// The coin starts outside the slots and its numerator shows nothing; the left arrow is
		// hidden at the first position.
		Assert.Null(coin.m_numeratorSprite.GetSpriteUV());
		Assert.Null(m_leftArrow.GetSpriteUV());
		Assert.Same(m_arrowUV, m_rightArrow.GetSpriteUV());
		// One step right: ring, shell, coin fill the slots, the coin shows digit 2, the right
		// arrow hides and the left one shows.
		Scene.Click(m_cam, m_rightArrow.transform.parent.gameObject);
		Assert.Same(m_ring, Shown(0));
		Assert.Same(m_coin, Shown(2));
		Assert.Same(m_digits[2], coin.m_numeratorSprite.GetSpriteUV());
		Assert.Null(m_rightArrow.GetSpriteUV());
		Assert.Same(m_arrowUV, m_leftArrow.GetSpriteUV());
		// Slot 1 now holds the shell, so hovering it shows "Shell" at full alpha.
		Vector2 p = Scene.MousePosition(m_cam, m_slots[1].transform.position);
		Engine.MouseMove(p.x, p.y);
		Engine.Run(0.1f);
		Assert.Equal("Shell", m_tooltip.Text);
		Assert.Equal(1f, m_tooltip.renderer.material.color.a);
		// Mouse at (0, 0), the top-left corner, away from every control; after 0.5 s the text is
		// empty.
		Engine.MouseMove(0, 0);
		Engine.Run(0.5f);
		Assert.Equal("", m_tooltip.Text);
		// With no fade-out the tooltip and its backing go at once.
		Scene.Set(m_tab.GetComponent<InventoryTab>(), "m_tooltipFadeOutTime", 0f);
		Engine.MouseMove(p.x, p.y);
		Engine.Run(0.1f);
		Engine.MouseMove(0, 0);
		Engine.Frame();
		Assert.Equal(0f, m_tab.GetComponentInChildren<Sprite>().renderer.material.color.a);
		// Each tab click takes the 0.5 s slide time to open, then to close.
		Scene.Click(m_cam, m_tab);
		Engine.Run(0.5f);
		Assert.Equal(1f, m_slide.Position);
		Scene.Click(m_cam, m_tab);
		Engine.Run(0.5f);
		Assert.Equal(0f, m_slide.Position);
	}

	// ---- using items ----

	GameObject m_done, m_nope;

	/// <summary>
	/// Hides both markers and runs 2 s so an item sent back can land before the next drag.
	/// </summary>
	void PutBack()
	{
		m_done.SetActive(false);
		m_nope.SetActive(false);
		Engine.Run(2f);
	}

	/// <summary>
	/// The caller's fields come first; the right queue shows m_done, waits 0.5 s and clears the
	/// held item, and the wrong queue shows m_nope. Key then ring are given, putting them in slots
	/// 0 and 1.
	/// </summary>
	GameObject ItemHotspot<T>(string name, params object[] fields) where T : ItemUser
	{
		GameObject spot = null;
		Engine.Build(() =>
		{
			m_done = new GameObject("Done");
			m_nope = new GameObject("Nope");
			m_done.SetActive(false);
			m_nope.SetActive(false);
			spot = Hotspot(name, 0, 100, null);
			List<object> all = new List<object>(fields) { "m_info", new[] { new LinkedBool { val = true } },
				"m_actionQueue", Queue("Right", false, go => new Action[] { Scene.Add<SetActiveAction>(go, "m_target", m_done, "m_active", true),
					Scene.Add<WaitForSecondsAction>(go, "m_seconds", 0.5f), Scene.Add<ClearCurrentItemAction>(go) }), "m_wrongItemActionQueue", Scene.ShowQueue("Wrong", m_nope) };
			Scene.Add<T>(spot, all.ToArray());
		});
		m_gotKey.Value = true;
		m_gotRing.Value = true;
		Engine.Frame();
		return spot;
	}

	[Fact]
	public void ItemDroppedOnAnItemClickLauncherRunsTheRightOrWrongQueueOrFliesBack()
	{
		GameObject door = ItemHotspot<ItemClickLauncher>("Door", "m_item", m_key, "m_keepItemSelected", true);
		// Receiving the items opens the tab within 0.5 s.
		Engine.Run(0.5f);
		Assert.Equal(1f, m_slide.Position);
		// The key runs the right queue; during its 0.5 s wait the key stays selected and held, and
		// by 0.6 s both are cleared with no copy flying back.
		Drag(m_slots[0], door);
		Assert.True(m_done.activeSelf);
		Assert.False(m_nope.activeSelf);
		Assert.Same(m_key, InventoryDisplay.CurrentlySelectedItem);
		Assert.True(m_held.activeSelf);
		Engine.Run(0.6f);
		Assert.Null(InventoryDisplay.CurrentlySelectedItem);
		Assert.False(m_held.activeSelf);
		Assert.Null(GameObject.Find("Inventory Pickup Actor Key"));
		PutBack();
		// The ring runs the wrong queue and flies back.
		Drag(m_slots[1], door);
		Assert.True(m_nope.activeSelf);
		Assert.False(m_done.activeSelf);
		Assert.NotNull(GameObject.Find("Inventory Pickup Actor Ring"));
		PutBack();
		// A drop on no hotspot sends the ring back; slot 1 is empty until it lands within 1.5 s,
		// and neither queue ran.
		Drag(m_slots[1], Go("Nowhere", 0, 300, 0));
		Assert.NotNull(GameObject.Find("Inventory Pickup Actor Ring"));
		Assert.Null(Shown(1));
		Engine.Run(1.5f);
		Assert.Same(m_ring, Shown(1));
		Assert.False(m_nope.activeSelf || m_done.activeSelf);
	}

	[Fact]
	public void ItemClickMultiplexerTakesItsSpecialItemAndRefusesOthers()
	{
		// The ring is the special item and the accepted list is empty, so the key in slot 0 is
		// refused.
		GameObject altar = ItemHotspot<ItemClickMultiplexer>("Altar", "m_specialItem", m_ring, "m_acceptedItems", new List<InventoryItem>());
		Drag(m_slots[0], altar);
		Assert.True(m_nope.activeSelf);
		PutBack();
		Drag(m_slots[1], altar);
		Assert.True(m_done.activeSelf);
		Assert.False(m_nope.activeSelf);
	}

	[Fact]
	public void JigsawPieceDroppedOnThePuzzlesItemCatcherIsPlacedAndAWrongItemFliesBack()
	{
		JigsawPiece piece = null;
		StateString jigsaw = Var<StateString>("jigsaw");
		Engine.Build(() =>
		{
			Scene.Add<HintStatus>("Hints", "m_multipliers", new HintTimeMultiplier[0]);
			piece = Scene.Add<JigsawPiece>(Box(Go("Piece", 0, 0, 0), 40), "m_item", m_shell, "m_itemConsumedCountVar", m_shellsUsed, "m_goalPoint", new Vector2(150, 250));
			GameObject dragger = new GameObject("Dragger");
			Scene.Add<Draggable>(dragger, "m_inCamera", m_cam);
			Scene.Add<JigsawPuzzle>(Box(Go("Board", 0, 100, 0), 300), "m_pieces", new[] { piece }, "m_dragger", dragger.AddComponent<JigsawPieceDragger>(),
				"m_serializedState", jigsaw, "m_absoluteAssembly", true);
		});
		m_gotRing.Value = true;
		m_gotShell.Value = true;
		Engine.Frame();
		Assert.False(piece.Placed);
		GameObject board = GameObject.Find("Board");
		// The ring in slot 0 is no piece, so it flies back and nothing is placed.
		Drag(m_slots[0], board);
		Assert.NotNull(GameObject.Find("Inventory Pickup Actor Ring"));
		Assert.False(piece.Placed);
		Engine.Run(2f);
		Assert.Same(m_ring, Shown(0));
		Assert.Same(m_shell, Shown(1));
		// The shell is placed at (0, 100, -50), the state string becomes "p", and the used count
		// of 1 trips the shell's disabler, emptying slot 1; nothing is logged.
		Drag(m_slots[1], board);
		Assert.True(piece.Placed);
		Assert.Equal("(0.00, 100.00, -50.00)", piece.transform.position.ToString("F2"));
		Assert.Null(GameObject.Find("Inventory Pickup Actor Shell"));
		Assert.False(m_held.activeSelf);
		Assert.Equal("p", jigsaw.Value);
		Assert.Equal(1, m_shellsUsed.Value);
		Assert.Null(Shown(1));
		Assert.Empty(Engine.Log);
	}

	[Fact]
	public void CuttingAMoveShortPutsTheObjectAtItsEndInTheMovesOwnSpace()
	{
		// Gem and Bucket both stand at world x 100, so the gem's local position is zero.
		Mover gem = Go("Gem", 100, 0, 0, Go("Bucket", 100, 0, 0)).AddComponent<Mover>();
		gem.StartCoroutine(gem.DelayedMoveTo(new Vector3(10, 0, 0), 0.3f, 0.5f, true));
		Engine.Frame();
		// Cut short after one frame, the gem ends at 110: the bucket's 100 plus the target's 10,
		// since the target is read in the parent's space; running 0.6 s more leaves it there.
		gem.FinishMovement();
		Assert.Equal(new Vector3(110, 0, 0), gem.transform.position);
		Engine.Run(0.6f);
		Assert.Equal(new Vector3(110, 0, 0), gem.transform.position);
	}
}
