/*
 * Holds an array of inventory items as a Unity ScriptableObject asset.
 */
using UnityEngine;

public class InventoryItemList : ScriptableObject
{
    public InventoryItem[] m_inventoryItems;
}
