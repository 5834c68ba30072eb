using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof (ClickLauncher))]
[AddComponentMenu("Game Building/Item Click Launcher")]
public class ItemClickLauncher : ItemUser, IManagedInput, IMetaStateControlled
{
  public LinkedBool[] m_info = new LinkedBool[0];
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
      return this.m_priority;
    }
  }

  public MetaState Controller
  {
    get
    {
      if ((UnityEngine.Application.isEditor && !UnityEngine.Application.isPlaying || !(bool)((Object) this.m_controller)))
        this.m_controller = MetaState.FindController(this.transform);
      return this.m_controller;
    }
    set
    {
      this.m_controller = value;
    }
  }

  public bool WantsInput
  {
    get
    {
      if (this.m_info[this.Controller.State].val)
        return (Object) InventoryDisplay.CurrentlySelectedItem != (Object) null;
      else
        return false;
    }
  }

  protected void Reset()
  {
    this.m_info = new LinkedBool[0];
    this.SyncToMetaState();
  }

  public void OnMetaStateChange()
  {
  }

  public void SyncToMetaState()
  {
    if (!((Object) this.Controller != (Object) null))
      return;
    this.Controller.StandardSync<LinkedBool>((Object) this, ref this.m_info);
  }

  public bool OnManagedInputUp()
  {
    InventoryItem currentlySelectedItem = InventoryDisplay.CurrentlySelectedItem;
    if ((Object) currentlySelectedItem == (Object) null || (Object) this.m_actionQueue == (Object) null || !this.m_info[this.Controller.State].val)
      return false;
    if ((Object) this.m_item != (Object) currentlySelectedItem)
    {
      if ((Object) this.m_wrongItemActionQueue != (Object) null)
      {
        this.m_wrongItemActionQueue.StartActionQueue();
        return true;
      }
      else
        return false;
    }
    else
    {
      InventoryDisplay.UsedSelectedItem = true;
      if (this.m_keepItemSelected)
        InventoryDisplay.KeepCurrentItemSelected = true;
      this.m_actionQueue.StartActionQueue();
      return true;
    }
  }

  public override List<InventoryItem> DesiredItems()
  {
    List<InventoryItem> all = new List<InventoryItem>();
    if ((Object) this.m_item != (Object) null && (Object) this.m_actionQueue != (Object) null && Layer.IsActiveLayer(this.gameObject) && this.m_info[this.Controller.State].val)
      all.Add(this.m_item);
    return all;
  }

  protected void Awake()
  {
    InventoryDisplay.SelectedItemChanged += new InventoryDisplay.SelectedItemChangedHandler(this.OnSelectedItemChanged);
  }

  protected void OnSelectedItemChanged(InventoryItem newItem)
  {
    this.GetComponent<ClickLauncher>().OnMetaStateChange();
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();
    InventoryDisplay.SelectedItemChanged -= new InventoryDisplay.SelectedItemChangedHandler(this.OnSelectedItemChanged);
  }
}
