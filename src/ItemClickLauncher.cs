/*
 * Handles a click made while an inventory item is selected and the current meta-state's flag is
 * on. The matching item marks the selection as used and starts m_actionQueue; any other item
 * starts m_wrongItemActionQueue if one is set. DesiredItems lists the item only while it is
 * actionable. A change of selection makes the sibling ClickLauncher recompute its layer, because
 * WantsInput depends on whether anything is selected.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof (ClickLauncher))]
[AddComponentMenu("Game Building/Item Click Launcher")]
public class ItemClickLauncher : ItemUser, IManagedInput, IMetaStateControlled
{
  public LinkedBool[] m_info = new LinkedBool[0];
  /// <summary>
  /// Defaults above ClickLauncher's usual priority so this handler is asked first.
  /// </summary>
  public int m_priority = 10;
  public InventoryItem m_item;
  public ActionQueue m_actionQueue;
  public ActionQueue m_wrongItemActionQueue;
  public bool m_keepItemSelected;
  protected MetaState m_controller;
  
  public int Priority
  {
    get
    {
      return m_priority;
    }
  }

  public MetaState Controller
  {
    get
    {
      if ((UnityEngine.Application.isEditor && !UnityEngine.Application.isPlaying || !m_controller))
        m_controller = MetaState.FindController(transform);
      return m_controller;
    }
    set
    {
      m_controller = value;
    }
  }

  public bool WantsInput
  {
    get
    {
      // This is true for any selected item, so a wrong item still gets the click and can play the
      // wrong-item queue.
      if (m_info[Controller.State].val)
        return InventoryDisplay.CurrentlySelectedItem != null;
      else
        return false;
    }
  }

  protected void Reset()
  {
    m_info = new LinkedBool[0];
    SyncToMetaState();
  }

  public void OnMetaStateChange()
  {
  }

  public void SyncToMetaState()
  {
    if (Controller == null)
      return;
    Controller.StandardSync<LinkedBool>(this, ref m_info);
  }

  public bool OnManagedInputUp()
  {
    InventoryItem currentlySelectedItem = InventoryDisplay.CurrentlySelectedItem;
    // Returning false lets ClickLauncher pass the release on to lower-priority handlers.
    if (currentlySelectedItem == null || m_actionQueue == null || !m_info[Controller.State].val)
      return false;
    if (m_item != currentlySelectedItem)
    {
      if (m_wrongItemActionQueue != null)
      {
        m_wrongItemActionQueue.StartActionQueue();
        return true;
      }
      else
        return false;
    }
    else
    {
      InventoryDisplay.UsedSelectedItem = true;
      // When set, the item stays selected after it is used.
      if (m_keepItemSelected)
        InventoryDisplay.KeepCurrentItemSelected = true;
      m_actionQueue.StartActionQueue();
      return true;
    }
  }

  public override List<InventoryItem> DesiredItems()
  {
    List<InventoryItem> all = new List<InventoryItem>();
    // The item is listed only when it has an action, its object is on an active layer and the
    // current state allows it.
    if (m_item != null && m_actionQueue != null && Layer.IsActiveLayer(gameObject) && m_info[Controller.State].val)
      all.Add(m_item);
    return all;
  }

  protected void Awake()
  {
    // This subscribes to a static event, and OnDestroy removes the handler so the event does not
    // keep calling a destroyed component.
    InventoryDisplay.SelectedItemChanged += OnSelectedItemChanged;
  }

  protected void OnSelectedItemChanged(InventoryItem newItem)
  {
    GetComponent<ClickLauncher>().OnMetaStateChange();
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();
    InventoryDisplay.SelectedItemChanged -= OnSelectedItemChanged;
  }
}
