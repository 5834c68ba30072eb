/*
 * Passes presses and hovers on an inventory slot to InventoryDisplay by slot number, and ignores
 * presses while the GUI is not interactive.
 */
using UnityEngine;

[AddComponentMenu("GUI/Inventory/Inventory Slot Button")]
public class InventoryButton : GameGUIItem
{
  public int m_slotNumber;

  public int SlotNumber
  {
    get
    {
      return m_slotNumber;
    }
  }

  public void OnInputDown()
  {
    if (!GameGUIManager.Interactive)
      return;
    InventoryDisplay.MouseDownOnSlot(m_slotNumber);
  }

  protected override void Update()
  {
    // Hover is reported on every frame in which this object is the last hovered one.
    if (HybridInput.LastHovered != gameObject)
      return;
    InventoryDisplay.MouseOverSlot(m_slotNumber);
  }
}
