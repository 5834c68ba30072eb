/*
 * Offers the currently selected inventory item to an ICaughtItemUser when input is released, and
 * marks the item used if User accepts it. The catcher sits on the ignore layer whenever no item is
 * selected and on the default layer otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

// Item catchers are quickie replacements for the item users (sprites)
// that optionally remain applyable even when displayed.

[AddComponentMenu("Input/Item Catcher")]
public class ItemCatcher : ItemUser
{
	/// <summary>
	/// Must be assigned before input or DesiredItems reaches this catcher, since both call through
	/// it.
	/// </summary>
	public ICaughtItemUser User {get; set;}

	public void OnInputUp()
	{
		InventoryItem item = InventoryDisplay.CurrentlySelectedItem;
		if (User.ItemUsed(item))
			InventoryDisplay.UsedSelectedItem = true;
	}

	public override List<InventoryItem> DesiredItems()
	{
		return User.DesiredItems();
	}

	protected override void Start()
	{
		base.Start();

		// Starts on the ignore layer, since the handler only runs on later selection changes.
		InventoryDisplay.SelectedItemChanged += OnSelectedItemChanged;
		Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		InventoryDisplay.SelectedItemChanged -= OnSelectedItemChanged;
	}

	protected void OnSelectedItemChanged(InventoryItem newItem)
	{
		if (newItem == null)
			Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
		else
			Layer.SetLayerRecursive(gameObject, Layer.GetDefault(gameObject));
	}
}
