/*
 * Presents an acquired item or journal entry through one static instance. Present shows the
 * presentation object and collider, then runs a coroutine that fills in sprite, name and
 * description, plays the intro, waits for an input press, plays the outro and hides again. It ends
 * by handing the hero sprite to the inventory or journal converge animation and clearing Showing.
 */
using UnityEngine;
using System.Collections;

public class ItemPresenter : MonoBehaviour {

	protected static ItemPresenter m_instance = null;

	public Sprite m_hero;
	public SpriteText m_itemNameText;
	public SpriteText m_descriptionText;

	public Animation m_animation;
	public AnimationClip m_introAnimation;
	public AnimationClip m_outroAnimation;
	public AudioClip m_presentationSFX;
	public GameObject m_presentationObject;

	public static Coroutine Present(InventoryItem item,
									StateBool getVar,
									SpriteUV heroUV,
									TaggedText overrideName,
									TaggedText overrideDescription)
	{
		// Returns null if no ItemPresenter has run Start yet.
		if (!m_instance)
		{
			Debug.LogError("No instance of ItemPresenter");
			return null;
		}

		m_instance.m_presentationObject.SetActive(true);
		m_instance.collider.enabled = true;

		return m_instance.StartCoroutine(m_instance._Present(item, getVar, heroUV, overrideName, overrideDescription));
	}

	public static bool Showing {get; private set;}

	protected void Start()
	{
		// The most recently started instance is the one Present uses.
		m_instance = this;
		m_presentationObject.SetActive(false);
		collider.enabled = false;
	}

	protected IEnumerator _Present(InventoryItem item,
		  						   StateBool getVar,
		  						   SpriteUV heroUV,
								   TaggedText overrideName,
								   TaggedText overrideDescription)
	{
		// Configure the sprite.
		m_hero.SetSpriteUV(heroUV);

		getVar.Value = true;						// Set this thing first!

		if (item)
			InventoryDisplay.AddItemAnimating(item, getVar);

		// Name and description each take the override text first, then the item's own text, and
		// are cleared when there is neither.
		if (overrideName)
			m_itemNameText.Text = LocalText.Get(Stringx.InterpretEscapeStrings(overrideName.text));
		else if (item)
			m_itemNameText.Text = LocalText.Get(Stringx.InterpretEscapeStrings(item.m_name));
		else
			m_itemNameText.Text = null;

		if (overrideDescription)
			m_descriptionText.Text = LocalText.Get(Stringx.InterpretEscapeStrings(overrideDescription.text));
		else if (item)
			m_descriptionText.Text = LocalText.Get(Stringx.InterpretEscapeStrings(item.m_description));
		else
			m_descriptionText.Text = null;

		Showing = true;

		// Play the intro.
		m_animation.clip = m_introAnimation;
		m_animation.Play();

		if (m_presentationSFX)
			AudioManager.PlaySFX(m_presentationSFX);

		yield return new WaitForSeconds(m_introAnimation.length);

		// Wait for the user's OnInputDown.
		m_waiting = true;
		// Polls once per frame until OnInputDown clears the flag.
		while (m_waiting)
		   	yield return 0;

		// Play the outro.
		m_animation.clip = m_outroAnimation;
		m_animation.Play();
		yield return new WaitForSeconds(m_outroAnimation.length);

		m_presentationObject.SetActive(false);
		collider.enabled = false;

		// Start the "converge" effect, which plays based on whether
		// or not we are in the inventory scroll, and last if we are
		// not.
		if (item)
		{
			// The item leaves the animating list before its acquisition animation plays, and
			// Showing stays true until that animation finishes.
			InventoryDisplay.RemoveItemAnimating(item, getVar);
			yield return InventoryDisplay.AnimateItemAcquisition(item, m_hero.transform, heroUV, m_hero.SpriteMaterial, getVar);
		}
		else
			yield return BookButton.CollectJournalItem(m_hero.transform, heroUV, m_hero.SpriteMaterial);

		Showing = false;
	}

	protected void OnInputDown()
	{
		m_waiting = false;
	}

	bool m_waiting = false;
}
