/*
 * Keeps one scene-wide inventory bar. Items whose Quantity or Seeking is above zero get a spawned
 * display prefab in m_displayList, and RebuildDisplay lays those onto the m_itemSlots window
 * starting at m_scrollOffset, hiding the entries outside it. State changes reach OnStateChange
 * through StateManager subscriptions made in Start, which add or destroy entries before a layout
 * pass. Clicking a slot makes its item CurrentlySelectedItem, which takes the input lock and shows
 * the item on the cursor follower; the next release drops it on an item user, puts it back on its
 * slot, or flies it back. Acquisition animations keep per-item counts so a slot shows quantity
 * minus the units still in flight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("GUI/Inventory/Inventory Display")]
public class InventoryDisplay : MonoBehaviour, IProfileDependent, IStateListener, IInputInterloper, IInputListener
{
    // singleton instance
	private static InventoryDisplay s_instance;

    // items to display
    public InventoryItemList m_itemList;

    // item display prefab
    public InventoryDisplayItem m_itemDisplayPrefab;

    // item list
    private List<InventoryDisplayItem> m_displayList = new List<InventoryDisplayItem>();

    // slots for displaying item display prefabs
    public GameObject[] m_itemSlots;

    // offset of item currently being animated to and the value to lerp back to
    private Dictionary<InventoryItem, Vector3> m_animatingItemTarget = new Dictionary<InventoryItem, Vector3>();
    /// <summary>
    /// How many units of each item are still flying toward the bar. RebuildDisplay subtracts this
    /// from Quantity, so the shown count only rises as each actor lands; entries are removed once
    /// they drop to zero.
    /// </summary>
    private Dictionary<InventoryItem, int> m_animatingItemCount = new Dictionary<InventoryItem, int>();
    /// <summary>
    /// Seconds the bar stays forced open after an acquisition actor arrives, before
    /// RemoveAutomaticShow is called for it.
    /// </summary>
    public float m_retractDelayAfterItemAnimation;

    // speed of attract animation
    public float m_attractRate = 500f;

    // sounds
    public AudioClip m_getItemSound;
    public AudioClip m_cancelItemSound;

    // offset into list of items
    private int m_scrollOffset = 0;

    // the item the player is currently wielding
    private InventoryItem m_currentlySelectedItem;
    public CursorFollower m_inventoryItemCursorFollower;
    /// <summary>
    /// Handed to HybridInput.TouchscreenOffset while an item is held, and reset to zero when the
    /// held item is released.
    /// </summary>
    public Vector2 m_touchscreenOffset;

    // scrolling buttons :)
    public InventoryScrollButton m_inventoryScrollLeft;
    public InventoryScrollButton m_inventoryScrollRight;

    // the list of item users that want this instance of the display to show specific items
    private List<ItemUser> m_registeredItemUsers = new List<ItemUser>();
    /// <summary>
    /// True while Update has asked InventoryTab to stay shown because a registered ItemUser wants a
    /// displayed item; it pairs AddAutomaticShow and RemoveAutomaticShow so each is called once per
    /// change of that condition.
    /// </summary>
    private bool m_forcedInventoryUp;

	// delegate type for the SelectedItemChanged event
	public delegate void SelectedItemChangedHandler(InventoryItem newItem);
	// event handler for when the currently held item is changed
	public static event SelectedItemChangedHandler SelectedItemChanged;

    /// <summary>
    /// Presses and drags are ignored here; only the release matters for a held item.
    /// </summary>
    void IInputListener.InputDown(Vector3 inputPosition, GameObject hitObject)
    {
    }
    void IInputListener.InputDrag(Vector3 inputPosition, GameObject hitObject)
    {
    }
    /// <summary>
    /// Ends a drag with a held item. Unless the drop was marked as used, a cancel sound plays and
    /// the item flies from the cursor follower back to its slot, counted as one unit since no state
    /// variable is passed. The selection is then cleared unless KeepCurrentItemSelected was set,
    /// which is consumed by this one release. The interloper InputUp also routes unhandled releases
    /// here.
    /// </summary>
    void IInputListener.InputUp(Vector3 inputPosition, GameObject hitObject)
    {
        if (CurrentlySelectedItem != null)
        {
            if (!UsedSelectedItem)
            {
                AudioManager.PlaySFX(m_cancelItemSound);
                StartCoroutine(AnimateItemAcquisitionCoroutine(CurrentlySelectedItem, 
                    m_inventoryItemCursorFollower.transform, m_inventoryItemCursorFollower.GetComponent<Sprite>().GetSpriteUV(), 
                    m_inventoryItemCursorFollower.GetComponent<Sprite>().SpriteMaterial,
					null));
            }

            if (KeepCurrentItemSelected)
            {
                KeepCurrentItemSelected = false;
            }
            else
            {
                CurrentlySelectedItem = null;
            }

            RebuildDisplay();
        }
    }

	/// <summary>
	/// One-shot flag read by the listener InputUp: when set, the held item survives the next
	/// release and the flag goes back to false.
	/// </summary>
	public static bool KeepCurrentItemSelected { get; set; }
    /// <summary>
    /// Set by TurnOff and TurnOn; while true, RebuildDisplay hides every entry and moves every slot
    /// to its ignore layer.
    /// </summary>
    public static bool Hidden { get; protected set; }

    /// <summary>
    /// Reads and writes the singleton's held item, so Awake must have run first. A non-null value
    /// registers this display as HybridInput's interloper and shows the icon on the cursor
    /// follower; null releases the interloper only if something was held. SelectedItemChanged fires
    /// only when the value differs, so setting the same item again refreshes the cursor but raises
    /// no event.
    /// </summary>
    public static InventoryItem CurrentlySelectedItem
    {
        get { return s_instance.m_currentlySelectedItem; }
        set
        {
            bool changed = (value != s_instance.m_currentlySelectedItem);

            if (value != null)
            {
                // get LOCK on input
                HybridInput.RegisterInterloper(s_instance);
                HybridInput.TouchscreenOffset = s_instance.m_touchscreenOffset;

                s_instance.m_inventoryItemCursorFollower.SetSpriteUV(value.m_icon);
                s_instance.m_inventoryItemCursorFollower.gameObject.SetActive(true);
                s_instance.m_inventoryItemCursorFollower.UpdatePosition();
                HintDisplay.Hide();
            }
            else 
            {
                // release lock on input
                if (s_instance.m_currentlySelectedItem != null)
                {
                    HybridInput.RegisterInterloper(null);
                    HybridInput.TouchscreenOffset = Vector2.zero;
                }

                s_instance.m_inventoryItemCursorFollower.gameObject.SetActive(false);
            }

            s_instance.m_currentlySelectedItem = value;
			if (changed && SelectedItemChanged != null)
			{
				SelectedItemChanged(value);
			}
        }
    }
    /// <summary>
    /// Reset to false by the interloper InputUp on each release and set true there only when the
    /// item is dropped back on its own slot; the listener InputUp skips the return animation when
    /// it is true.
    /// </summary>
    public static bool UsedSelectedItem { get; set; }

    //--------------- Instance Methods -------------

    void Awake()
    {
        // The first instance becomes s_instance and later ones only log a warning; all instances
        // still subscribe below, and the static handlers they subscribe act on s_instance.
        if (s_instance != null)
        {
            Debug.LogWarning("Multiple instances of InventoryDisplay singleton.");
        }
        else
        {
            s_instance = this;
        }

        ProfileManager.RegisterDependent(this);

        ItemUser.Registering += RegisterItemUser;
        ItemUser.Deregistering += DeregisterItemUser;
    }

    /// <summary>
    /// IProfileDependent callback, registered in Awake; it only reruns the layout pass and does not
    /// rebuild the list of entries.
    /// </summary>
    public void ProfileReset()
    {
        PleaseRebuildDisplay();
    }

    /// <summary>
    /// Clears the previous level's animation bookkeeping and the forced-show flag, so Update treats
    /// the new level as if no ItemUser request were active.
    /// </summary>
    void OnLevelWasLoaded()
    {
        m_animatingItemTarget.Clear();
        m_animatingItemCount.Clear();
        m_forcedInventoryUp = false;
    }

    /// <summary>
    /// Subscribes to every state variable that can change an item's Quantity or Seeking, so
    /// OnStateChange runs when any of them changes. A null array is logged and skipped rather than
    /// throwing.
    /// </summary>
    void Start()
    {
        HybridInput.AddListener(this);

        // AllItems gives an empty array when m_itemList is unset, so nothing is subscribed then.
        foreach (InventoryItem item in AllItems)
        {
            if (item == null) 
            {
                Debug.LogError("There's a null item in the inventory display item list. List needs to be rebuilt.");
            }
            else
            {
                if (item.m_enablers == null)
                {
                    Debug.LogError("No enablers for " + item.name);
                }
                else for (int i = 0; i < item.m_enablers.Length; i++)
                {
                    StateManager.Subscribe(item.m_enablers[i], this);
                }
                if (item.m_disablers == null)
                {
                    Debug.LogError("No disablers for " + item.name);
                }
                else for (int i = 0; i < item.m_disablers.Length; i++)
                {
                    StateManager.Subscribe(item.m_disablers[i], this);
                }
                if (item.m_seekers == null)
                {
                    Debug.LogError("No seekers for " + item.name);
                }
                else for (int i = 0; i < item.m_seekers.Length; i++)
                {
                    StateManager.Subscribe(item.m_seekers[i], this);
                }

                // test int versions as well
                if (item.m_intEnablers == null)
                {
                    Debug.LogError("No enablers for " + item.name);
                }
                else for (int i = 0; i < item.m_intEnablers.Length; i++)
                {
                    StateManager.Subscribe(item.m_intEnablers[i], this);
                }
                if (item.m_intDisablers == null)
                {
                    Debug.LogError("No disablers for " + item.name);
                }
                else for (int i = 0; i < item.m_intDisablers.Length; i++)
                {
                    StateManager.Subscribe(item.m_intDisablers[i], this);
                }
                if (item.m_intSeekers == null)
                {
                    Debug.LogError("No seekers for " + item.name);
                }
                else for (int i = 0; i < item.m_intSeekers.Length; i++)
                {
                    StateManager.Subscribe(item.m_intSeekers[i], this);
                }
            }
        }

        // Builds entries for items already held or sought at start-up, since no state change may
        // arrive to trigger it.
        RebuildInternalList();
    }

    /// <summary>
    /// Each frame, checks whether any registered ItemUser desires an item that has a display entry
    /// and toggles the forced show only when that answer changes. It then always re-lays the
    /// display.
    /// </summary>
    void Update()
    {
        bool anyRequests = false;
        for (int ii = 0; ii < m_displayList.Count; ++ii)
        {
            InventoryDisplayItem item = m_displayList[ii];

            // Items without an entry, meaning zero quantity and not sought, never trigger a forced
            // show.
            if (m_registeredItemUsers.Exists(iu => iu.DesiredItems().Contains(item.Item)))
            {
                anyRequests = true;
                break;
            }
        }

        if (anyRequests && !m_forcedInventoryUp)
        {
            m_forcedInventoryUp = true;
            InventoryTab.AddAutomaticShow();
        }
        else if (!anyRequests && m_forcedInventoryUp)
        {
            m_forcedInventoryUp = false;
            InventoryTab.RemoveAutomaticShow();
        }

        // this rebuild is NOT optional! without it, if we swap inventories mid-game, buttons fail to disable!
        RebuildDisplay();
    }

    /// <summary>
    /// StateManager callback for any subscribed variable; it recomputes which items have entries,
    /// which also re-lays the display.
    /// </summary>
    public void OnStateChange()
    {
        RebuildInternalList();
    }

    public bool InputDown(Vector3 inputPosition, GameObject hitObject)
    {
        return false;
    }

    public bool InputDrag(Vector3 inputPosition, GameObject hitObject)
    {
        return false;
    }

    /// <summary>
    /// Acts only while an item is held. Dropping on an object with an ItemUser returns false and
    /// leaves the drop to that user. Dropping on the button of the slot showing the held item marks
    /// it used and returns true without clearing the selection. Any other release goes to the
    /// listener InputUp, which animates the item back and clears it.
    /// </summary>
    public bool InputUp(Vector3 inputPosition, GameObject hitObject)
    {
        if (m_currentlySelectedItem == null)
        {
            return false;
        }

        UsedSelectedItem = false;

        if (hitObject != null)
        {
            // item users handle the dropped item themselves
            if (hitObject.GetComponents<ItemUser>().Length > 0)
            {
                return false;
            }

            // dropping the item back onto its own slot counts as using it
            InventoryButton button = hitObject.GetComponent<InventoryButton>();
            // SlotNumber plus the scroll offset indexes m_displayList, and the bounds check comes
            // first so slots past the end act like empty space. Example: slot 2 with offset 3
            // checks entry 5.
            if (button != null && button.SlotNumber + m_scrollOffset < m_displayList.Count
                && m_displayList[button.SlotNumber + Mathf.FloorToInt(m_scrollOffset)].Item == m_currentlySelectedItem)
            {
                UsedSelectedItem = true;
                return true;
            }
        }

        ((IInputListener)this).InputUp(inputPosition, hitObject);
        return true;
    }

    /// <summary>
    /// Reconciles m_displayList with AllItems. Entries whose item is neither held nor sought are
    /// removed and their GameObjects destroyed; each held or sought item without an entry gets a
    /// new prefab instance under this object, appended at the end. Existing entries keep their
    /// place, so list order is the order items appeared, not AllItems order.
    /// </summary>
    private void RebuildInternalList()
    {
        // Returns at once after OnApplicationQuit has run.
        if (m_ignoreRebuildRequests) return;

        // Removals are collected first and applied after the loop so the list is not changed while
        // being indexed.
        List<InventoryDisplayItem> toRemove = new List<InventoryDisplayItem>();
        for (int i = 0; i < m_displayList.Count; i++)
        {
            if (m_displayList[i].Item.Quantity == 0 && m_displayList[i].Item.Seeking == 0)
            {
                toRemove.Add(m_displayList[i]);
            }
        }
        m_displayList.RemoveAll(idi => toRemove.Contains(idi));
        foreach (InventoryDisplayItem idi in toRemove) Object.Destroy(idi.gameObject);

        // Null entries are skipped here, matching the error Start logs for them.
        InventoryItem[] itemsToDisplay = System.Array.FindAll(AllItems, item => item != null && (item.Quantity > 0 || item.Seeking > 0));

        foreach (InventoryItem item in itemsToDisplay)
        {
            if (!m_displayList.Exists(idi => item == idi.Item))
            {
                InventoryDisplayItem newItem = Instantiate(m_itemDisplayPrefab, Vector3.zero, Quaternion.identity) as InventoryDisplayItem;
                newItem.Item = item;
                // Seeking is passed as the denominator, so a sought item shows as held over
                // sought.
                newItem.SetQuantityDisplayed(item.Quantity, item.Seeking);
                newItem.transform.parent = transform;
                m_displayList.Add(newItem);
            }
        }

        // if we just removed a tooltip, it needs to be updated
        if (toRemove.Count > 0)
        {
        	InventoryTab.SetTooltip(null);
        }

        // validate the currently selected item
        if (CurrentlySelectedItem != null && CurrentlySelectedItem.Quantity <= 0)
        {
            // Setting null also releases the input lock and hides the cursor follower.
            CurrentlySelectedItem = null;
        }

        RebuildDisplay();
    }

    /// <summary>
    /// Places every entry on a slot and picks what it shows. Entry i goes to slot i minus
    /// m_scrollOffset, clamped so off-window entries still get a valid position before being
    /// hidden. Example with 4 slots and offset 2: entry 1 maps to -1, parks on slot 0 and is
    /// hidden; entry 5 maps to slot 3 and is shown. Shown counts subtract units in flight, or one
    /// unit for the held item, and a zero remainder hides the entry.
    /// </summary>
    private void RebuildDisplay()
    {
        if (m_ignoreRebuildRequests) return;

        for (int i = 0; i < m_displayList.Count; i++)
        {
            int j = i - m_scrollOffset;

            int clampedIndex = Mathf.Clamp(j, 0, m_itemSlots.Length - 1);
            InventoryDisplayItem item = m_displayList[i];
            int count = item.Item.Quantity;

            item.transform.position = m_itemSlots[clampedIndex].transform.position;
            // Stores the slot position as the fly-to target; the acquisition coroutine rereads it
            // every frame, so scrolling mid-flight retargets the actor.
            m_animatingItemTarget[item.Item] = m_displayList[i].transform.position;

            if (j < 0 || j >= m_itemSlots.Length || Hidden || !GameGUIManager.Visible)
            {
                item.Hide();
            }
            else if (m_animatingItemCount.ContainsKey(item.Item))
            {
                int animCount = m_animatingItemCount[item.Item];

                // A count equal to the units in flight means none has landed yet, so the entry is
                // hidden instead of showing zero.
                if (count - animCount == 0)
                {
                    item.Hide();
                }
                else
                {
                    item.Show();
                    item.SetQuantityDisplayed(count - animCount, item.Item.Seeking);
                }
            }
            else if (m_currentlySelectedItem == item.Item)
            {
                // With one unit left, the held item is wholly on the cursor and its slot is empty;
                // otherwise one less is shown.
                if (count == 1)
                {
                    item.Hide();
                }
                else
                {
                    item.Show();
                    item.SetQuantityDisplayed(count - 1, item.Item.Seeking);
                }
            }
            else
            {
                item.Show();
                item.SetQuantityDisplayed(count, item.Item.Seeking);
            }
        }

        // The left arrow hides at offset 0 or below, and the right arrow once the last entry is in
        // the window. Example: 7 entries and 4 slots hide the right arrow at offset 3 or more.
        m_inventoryScrollLeft.Hidden = (m_scrollOffset <= 0);
        m_inventoryScrollRight.Hidden = (m_scrollOffset >= (m_displayList.Count - m_itemSlots.Length));

        // Slots with no entry, or every slot while Hidden, are moved to the layer Layer.GetIgnore
        // returns for them; the rest go back to their default layer.
        for (int ii = 0; ii < m_itemSlots.Length; ii++)
        {
            if (ii >= m_displayList.Count || Hidden)
            {
                Layer.SetLayerRecursive(m_itemSlots[ii], Layer.GetIgnore(m_itemSlots[ii]));
            }
            else
            {
                Layer.SetLayerRecursive(m_itemSlots[ii], Layer.GetDefault(m_itemSlots[ii]));
            }
        }
    }

    /// <summary>
    /// Toggles the selection. Clicking the held item's slot drops it, and clicking another item
    /// with stock picks it up instead; a sought-only item with zero quantity changes nothing. Slots
    /// past the end of the list are ignored.
    /// </summary>
    private void MouseDownOnSlot_Instance(int slotNumber)
    {
        if (slotNumber + m_scrollOffset >= m_displayList.Count)
        {
            return;
        }

        InventoryItem item = m_displayList[slotNumber + Mathf.FloorToInt(m_scrollOffset)].Item;
        if (CurrentlySelectedItem == item)
        {
            CurrentlySelectedItem = null;
        }
        else if (item.Quantity > 0)
        {
            CurrentlySelectedItem = item;
        }

        RebuildDisplay();
    }

    /// <summary>
    /// Shows the tooltip for the entry under the slot, using the same slot-plus-offset index as
    /// clicks.
    /// </summary>
    private void MouseOverSlot_Instance(int slotNumber)
    {
        if (slotNumber + m_scrollOffset >= m_displayList.Count)
        {
            return;
        }

        InventoryTab.SetTooltip(m_displayList[slotNumber + Mathf.FloorToInt(m_scrollOffset)]);
    }

    /// <summary>
    /// Flies a temporary sprite from trans to the item's slot. While it flies, quantityEffect units
    /// sit in m_animatingItemCount so the slot hides them, and the inventory tab is held open.
    /// Afterwards the units are subtracted, the actor destroyed, and the tab released after
    /// m_retractDelayAfterItemAnimation. The item needs a display entry, since the target stored by
    /// RebuildDisplay is read by key.
    /// </summary>
    private IEnumerator AnimateItemAcquisitionCoroutine(InventoryItem item, Transform trans, SpriteUV spriteUV, SpriteMaterial material, StateVariable stateVar)
    {
        // Exits before AddAutomaticShow, so a rejected call leaves no show request to remove.
        if (trans == null || item == null)
        {
            Debug.LogWarning("Can't animate item acquisition without item and transform.");
            yield break;
        }

        InventoryTab.AddAutomaticShow();

        // track item
        int quantityEffect = 1;
        // With a state variable, the effect is how many of the item's enablers are that variable;
        // without one it is one unit.
        if (stateVar != null)
        {
            quantityEffect = item.VarQuantityEffect(stateVar);
        }

        if (m_animatingItemCount.ContainsKey(item))
        {
            m_animatingItemCount[item] += quantityEffect;
        }
        else
        {
            m_animatingItemCount[item] = quantityEffect;
        }

        // track actor
        GameObject go = new GameObject("Inventory Pickup Actor " + item.name, typeof(Sprite));
        Sprite sprite = go.GetComponent<Sprite>();
        sprite.SpriteMaterial = material;
        sprite.SetSpriteUV(spriteUV);
        sprite.transform.position = trans.position;
        sprite.transform.localScale = trans.lossyScale;
        sprite.transform.eulerAngles = trans.eulerAngles;

        Vector3 startScale = go.transform.localScale;

        if (item.m_icon == null)
        {
            Debug.Log("The item you picked up has no icon.");
        }

        // Uses the smaller of the width and height ratios between the icon and the source UV, so
        // both axes scale alike. Example: a 32 by 32 icon against a 64 by 48 source gives min(0.5,
        // 0.667) = 0.5.
        float scale = item.m_icon == null ? 1f : Mathf.Min(item.m_icon.size.x / spriteUV.size.x, item.m_icon.size.y / spriteUV.size.y);
        Vector3 endScale = new Vector3(scale, scale, 1f);

        int targetIndex = m_displayList.FindIndex(x => x.Item == item);

        // jump scrolling so we can see the item during the attract animation
        if (targetIndex < m_scrollOffset || targetIndex >= m_scrollOffset + m_itemSlots.Length) 
        {
            // Roughly centres the item in the window, clamped to valid offsets. Example: 5 slots,
            // target index 8 and 12 entries give 8 - (2 - 1) = 7, within the maximum 12 - 5 = 7.
            m_scrollOffset = Mathf.Clamp(targetIndex - ((m_itemSlots.Length / 2) - 1), 0, Mathf.Max(0, m_displayList.Count - m_itemSlots.Length)); 
        }

        RebuildDisplay();

        // animate
        Vector3 start = go.transform.position;
        // The start takes the target's z so distance and motion stay in the display plane.
        start.z = m_animatingItemTarget[item].z;
        float distance = (start - m_animatingItemTarget[item]).magnitude;
        // Duration is distance over m_attractRate units per second; for example 250 units at the
        // default 500 takes 0.5 s. A zero distance skips the loop.
        float duration = distance / m_attractRate;

        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            // Stops early if a level load cleared the targets or the actor was destroyed.
            if (!m_animatingItemTarget.ContainsKey(item) || !go)
            {
                break;
            }

            float normalizedTime = t / duration;
            // Reread each frame so the actor follows its slot if the bar scrolls.
            Vector3 end = m_animatingItemTarget[item];
            go.transform.position = Vector3.Lerp(start, end, Mathf.SmoothStep(0f, 1f, normalizedTime));
            go.transform.localScale = Vector3.Lerp(startScale, endScale, Mathf.SmoothStep(0f, 1f, normalizedTime));

            yield return null;
        }

        if (m_animatingItemCount.ContainsKey(item))
        {
            m_animatingItemCount[item] -= quantityEffect;

            // in case multiple items are all trying to animate to the same target position (from creepidop)
            if (m_animatingItemCount[item] == 0)
            {
                m_animatingItemCount.Remove(item);
            }
        }

        if (go)
        {
            Destroy(go);
        }

        // Re-laid after the count drops so the slot now includes the landed units.
        RebuildDisplay();

        yield return new WaitForSeconds(m_retractDelayAfterItemAnimation);
        InventoryTab.RemoveAutomaticShow();

        yield break;
    }

    /// <summary>
    /// Returns a new empty array when no list asset is assigned, so callers can always iterate.
    /// </summary>
    public InventoryItem[] AllItems
    {
        get 
        {
            if (m_itemList != null)
            {
                return m_itemList.m_inventoryItems;
            }
            else
            {
                return new InventoryItem[] { };
            }
        }
    }

    //--------------- Static Methods -------------

    public static void MouseDownOnSlot(int slotNumber) { s_instance.MouseDownOnSlot_Instance(slotNumber); }

    public static void MouseOverSlot(int slotNumber) { s_instance.MouseOverSlot_Instance(slotNumber); }

    /// <summary>
    /// Checks for an instance first; MouseDownOnSlot, MouseOverSlot, AnimateItemAcquisition and the
    /// ItemUser handlers need one to exist.
    /// </summary>
    public static void PleaseRebuildDisplay() { if (s_instance) s_instance.RebuildDisplay(); }

    /// <summary>
    /// Plays the pickup sound if one is set and starts the flight on the singleton; the returned
    /// Coroutine finishes only after the item lands and the retract delay ends.
    /// </summary>
    public static Coroutine AnimateItemAcquisition(InventoryItem item, Transform trans, SpriteUV uv, SpriteMaterial mat, StateVariable stateVar)
    {
        if (s_instance.m_getItemSound)
        {
            AudioManager.PlaySFX(s_instance.m_getItemSound);
        }

        return s_instance.StartCoroutine(s_instance.AnimateItemAcquisitionCoroutine(item, trans, uv, mat, stateVar));
    }

    /// <summary>
    /// Hides all entries and slots until TurnOn; does nothing without an instance.
    /// </summary>
    public static void TurnOff()
    {
        if (s_instance != null)
        {
            Hidden = true;
            PleaseRebuildDisplay();
        }
    }

    public static void TurnOn()
    {
        if (s_instance != null)
        {
            Hidden = false;
            PleaseRebuildDisplay();
        }
    }

    /// <summary>
    /// Subscribed to ItemUser.Registering in Awake; this list feeds Update's forced-show check.
    /// </summary>
    public static void RegisterItemUser(ItemUser iu)
    {
        s_instance.m_registeredItemUsers.Add(iu);
    }

    public static void DeregisterItemUser(ItemUser iu)
    {
        s_instance.m_registeredItemUsers.Remove(iu);
    }

    /// <summary>
    /// The offset is not clamped here; RebuildDisplay hides the left arrow at 0 or below and the
    /// right arrow at or past the last full window.
    /// </summary>
    public static void AdjustScrollTarget(int adjustment)
    {
        if (s_instance)
        {
            s_instance.m_scrollOffset += adjustment;
            s_instance.RebuildDisplay();
        }
    }

    /// <summary>
    /// Same counting as the coroutine's start, for callers that animate an item themselves; pair it
    /// with RemoveItemAnimating using the same state variable so the counts cancel.
    /// </summary>
    public static void AddItemAnimating(InventoryItem item, StateVariable stateVar)
    {
        int quantityEffect;

        if (stateVar != null)
        {
            quantityEffect = item.VarQuantityEffect(stateVar);
        }
        else
        {
            quantityEffect = 1;
        }

        if (s_instance.m_animatingItemCount.ContainsKey(item))
        {
            s_instance.m_animatingItemCount[item] += quantityEffect;
        }
        else
        {
            s_instance.m_animatingItemCount[item] = quantityEffect;
        }
    }

    public static void RemoveItemAnimating(InventoryItem item, StateVariable stateVar)
    {
        int quantityEffect;

        if (stateVar != null)
        {
            quantityEffect = item.VarQuantityEffect(stateVar);
        }
        else
        {
            quantityEffect = 1;
        }

        if (s_instance.m_animatingItemCount.ContainsKey(item))
        {
            s_instance.m_animatingItemCount[item] -= quantityEffect;

            // Drops the entry at zero or below, so extra removals cannot leave a negative count
            // behind.
            if (s_instance.m_animatingItemCount[item] <= 0)
            {
                s_instance.m_animatingItemCount.Remove(item);
            }
        }
    }

    /// <summary>
    /// Static and never reset in this class, so after quitting begins every rebuild call returns at
    /// once.
    /// </summary>
    private static bool m_ignoreRebuildRequests = false;
    void OnApplicationQuit()
    {
        m_ignoreRebuildRequests = true;
    }
}
