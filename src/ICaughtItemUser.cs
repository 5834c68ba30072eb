/*
 * Takes an InventoryItem with a bool result and lists the items it wants.
 */
using UnityEngine;
using System.Collections.Generic;

public interface ICaughtItemUser
{
    bool ItemUsed(InventoryItem item);
    List<InventoryItem> DesiredItems();
}
