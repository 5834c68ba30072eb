using UnityEngine;

[AddComponentMenu("GUI/Inventory/Inventory Slot Button")]
public class InventoryButton : GameGUIItem
{
  public int m_slotNumber;

  public int SlotNumber
  {
    get
    {
      return this.m_slotNumber;
    }
  }

  public void OnInputDown()
  {
    if (!GameGUIManager.Interactive)
      return;
    InventoryDisplay.MouseDownOnSlot(this.m_slotNumber);
  }

  protected override void Update()
  {
    if (!((Object) HybridInput.LastHovered == (Object) this.gameObject))
      return;
    InventoryDisplay.MouseOverSlot(this.m_slotNumber);
  }
}
