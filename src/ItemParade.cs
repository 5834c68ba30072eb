using UnityEngine;
using System.Collections;

[System.Serializable]
public class ItemParadePair
{
	public InventoryItem item;						// If this is null, it presents in the journal instead.
	public SpriteUV largeSprite;
	public StateBool m_stateVariable;				// Used to flag that the item has been taken uniquely for this and somewhere else.
	public bool m_takeToScroll = false;
}

[AddComponentMenu("GUI/Inventory/Item Parade")]
public class ItemParade : MonoBehaviour
{
	public const float m_initialAutoCollectDelay = 0.6f;			// Auto-collect after subtitles.
	public const float m_perItemAutoCollectDelay = 0.5f;

	public StateBool[] m_setToTrueWhenDone;
	public Vector2 m_maxItemSpriteSize;
	public ItemParadePair[] m_items;
	public float m_spread = 200.0f;
	public float m_itemVerticalPosition = -40.0f;
	public string m_exitNode;
	public Sprite m_itemPrefab;
	public GameObject[] m_children;
	public float m_exitNodeDelay = 4.0f;
	public SubtitledAudio m_subtitle;
	public AudioClip[] m_appearSFX;

	protected static ItemParade m_instance = null;
	protected int m_currentSFX = 0;

	public static bool ItemParadeExists {
		get {return m_instance != null;}
	}

	// Called from the sequence object to kick things off.
	public static void StartItemParade()
	{
		if (!m_instance)
		{
			Debug.LogError("Asked for Item Parade when there is none.");
			return;
		}

		for (int i = 0; i < m_instance.m_children.Length; i++)
			m_instance.m_children[i].SetActive(true);

		m_instance.StartCoroutine(m_instance.Appear());
	}

	// Called by the item itself when it is picked up.
	public static void PickedUpItem()
	{
		m_instance.m_itemsPickedUp++;

		// This stamps the moment pickups reach the item count. The exit delay is measured from it.
		if (m_instance.m_itemsPickedUp >= m_instance.m_items.Length)
			m_instance.m_itemsFinishedTime = Time.time;
	}

	protected static IEnumerator LeaveSceneWhenReady()
	{
		// Exit waits for every pickup, then the exit delay, then any playing subtitle.
		while (m_instance.m_itemsPickedUp < m_instance.m_items.Length ||
			   Time.time < m_instance.m_itemsFinishedTime + m_instance.m_exitNodeDelay ||
			   Subtitles.IsPlaying)
		{
			yield return 0;
		}

		// Make sure all the state vars are set correctly.
		for (int i = 0; i < m_instance.m_setToTrueWhenDone.Length; i++)
			m_instance.m_setToTrueWhenDone[i].Value = true;

		// Exit the scene.
		SkippableLockout.Subtract();
		// The SkippableLockout.Subtract above balances the Add made in Appear.
		SceneLoader.LoadSceneThroughBlack(m_instance.m_exitNode);
	}

	protected float m_itemsFinishedTime = 0.0f;
	protected int m_itemsPickedUp = 0;

	protected void Awake()
	{
		// Only one instance is kept, and the latest Awake wins. OnDisable clears it, so later
		// static calls find none.
		m_instance = this;

		for (int i = 0; i < m_children.Length; i++)
			m_children[i].SetActive(false);
	}

	protected void Start()
	{
		// In hidden object scenes the parade waits for an outside call to StartItemParade.
		if (!HiddenObjectScene.InHiddenObjectScene())
			StartItemParade();
	}

	protected void OnDisable()
	{
		m_instance = null;
	}

	protected IEnumerator Appear()
	{
		SkippableLockout.Add();

		// If there are subtitles, trigger them but don't wait - it really
		// helps the pacing for us to leave this to play during the animation.
		if (m_subtitle)
			Subtitles.PlaySubtitle(m_subtitle);

		float introStartTime = Time.time;

		// The animation itself enables and disables the handmade scroll -
		// that's how we sync the animation.
		animation.Play();
		// Items are only spawned once the intro clip's length has elapsed.
		yield return new WaitForSeconds(animation.clip.length);

		// Then instantiate all the items.
		Sprite[] collectables = new Sprite[m_items.Length];
		for (int i = 0; i < m_items.Length; i++)
		{
			// This centres the row. Example: 3 items with spread 200 sit at x = -200, 0 and 200.
			Vector3 itemPosition = new Vector3(((1 - m_items.Length) / 2.0f + i) * m_spread, m_itemVerticalPosition, -2200.0f);
			Sprite itemSprite = (Sprite) Instantiate(m_itemPrefab, itemPosition, Quaternion.identity);
			collectables[i] = itemSprite;

			// Configure stuff.
			itemSprite.SetSpriteUV(m_items[i].largeSprite);
			itemSprite.AlignToScreen();
			ItemParadeItem itemParadeItem = itemSprite.GetComponent<ItemParadeItem>();
			itemParadeItem.m_item = m_items[i].item;
			itemParadeItem.m_sprite = itemSprite;
			itemParadeItem.m_stateVariable = m_items[i].m_stateVariable;
			// The ignore layer keeps the item unclickable while it appears. It returns to Default
			// afterwards.
			itemSprite.gameObject.layer = (int)Layers.IgnoreRaycast;
			BoxCollider itemCollider = itemSprite.GetComponent<BoxCollider>();
			itemCollider.size = new Vector3(itemSprite.m_spriteUV.size.x, itemSprite.m_spriteUV.size.y, 0.0f);

			// Scale down components that are too big.
			float oversizeRatio = Mathf.Max(itemSprite.m_spriteUV.size.x / m_maxItemSpriteSize.x, itemSprite.m_spriteUV.size.y / m_maxItemSpriteSize.y);
			GameObject spriteScaler = null;
			if (oversizeRatio > 1.0f)
			{
				spriteScaler = new GameObject(itemSprite.name + " Holder");
				itemSprite.transform.parent = spriteScaler.transform;
				spriteScaler.transform.localScale = new Vector3(1.0f / oversizeRatio, 1.0f / oversizeRatio, 1.0f);
			}

			// IMPORTANT NOTE: this ASSUMES the clip has been positioned to the appearing moment!
			itemSprite.animation.Play();

			// Also pop the sound if we have those.
			if (m_appearSFX.Length > 0)
				AudioManager.PlaySFX(m_appearSFX[m_currentSFX++ % m_appearSFX.Length]);

			// Wait until enough time has passed.
			while (itemSprite.animation.isPlaying)
				yield return 0;

			// Destroy the scaler if we have one.
			if (spriteScaler)
			{
				// Unparenting keeps the world scale, so the sprite stays shrunk after its holder
				// is destroyed.
				itemSprite.transform.parent = null;
				Destroy(spriteScaler);
			}

			// And put it back in the regular layer, so it won't conflict with other items.
			itemSprite.gameObject.layer = (int)Layers.Default;
		}

		// Mark down when the intro ended.
		float introEndTime = Time.time;

		// Like with the animation, the audio being loaded here is a core assumption!
		if (m_subtitle)
		{
			// This aims for the subtitle to end as the exit delay runs out, never waiting less
			// than the initial delay. Example: a 20 s subtitle, a 6 s intro and 3 items give
			// 20-6-0.6-1.5-4 = 7.9 s.
			yield return new WaitForSeconds(Mathf.Max(m_initialAutoCollectDelay,
													  m_subtitle.Duration() - (introEndTime - introStartTime) - m_initialAutoCollectDelay - m_perItemAutoCollectDelay * m_items.Length - m_exitNodeDelay));
		}
		else
		{
			yield return new WaitForSeconds(m_initialAutoCollectDelay);
		}

		// Auto-collect at a delayed rate.
		for (int i = 0; i < collectables.Length; i++)
		{
			collectables[i].GetComponent<ItemParadeItem>().Collect();
			yield return new WaitForSeconds(m_perItemAutoCollectDelay);
		}

		// Wait until we finish collecting & reading, then
		// launch us out of this joint!
		StartCoroutine(LeaveSceneWhenReady());
	}
}
