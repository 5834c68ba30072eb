using UnityEngine;

[AddComponentMenu("GUI/Inventory/Item Parade Item")]
public class ItemParadeItem : MonoBehaviour
{
	public InventoryItem m_item;
	public Sprite m_sprite;
	public StateBool m_stateVariable;

	protected bool m_collected = false;

	public void Collect()
	{
		if (m_collected)
			return;

		// Mark us done to make sure we don't double-up if the user hits us twice.
		m_collected = true;

		// Start the "converge" effect, which plays based on whether
		// or not we are in the inventory scroll.
		SpriteUV spriteUV = m_sprite.GetSpriteUV();
		SpriteMaterial material = m_sprite.SpriteMaterial;
		m_stateVariable.Value = true;

		if (m_item != null)
			InventoryDisplay.AnimateItemAcquisition(m_item, m_sprite.transform, spriteUV, material, m_stateVariable);
		else
			BookButton.CollectJournalItem(m_sprite.transform, spriteUV, material);

		ItemParade.PickedUpItem();

		// Disable our own renderer.
		renderer.enabled = false;
	}
}
