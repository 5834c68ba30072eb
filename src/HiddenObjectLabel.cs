/*
 * Shows one hidden-object entry as text with a count suffix, and swaps its font material to show
 * its state. Add and Remove track how many items of the name are left, and UpdateName renders the
 * text. The three materials are static, so every label shares them. They are derived from the
 * renderer material of the first label that asks for them.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteText))]
[AddComponentMenu("Activity/Hidden Object Scene/Label")]
public class HiddenObjectLabel : MonoBehaviour {
protected static Material m_regularFontMaterial;
protected static Material m_fadedFontMaterial;
protected static Material m_delayedFontMaterial;

protected Material RegularFontMaterial {
	get {
		if( !m_regularFontMaterial ) {
			// This caches whichever label's material is read first, and it is shared by all labels
			// from then on.
			m_regularFontMaterial = renderer.material;
		}
		return m_regularFontMaterial;
	}
}
protected Material FadedFontMaterial {
	get {
		if( !m_fadedFontMaterial ) {
			m_fadedFontMaterial = new Material( RegularFontMaterial );
			Color c = m_fadedFontMaterial.color;
			c.a *= 0.5f;
			m_fadedFontMaterial.color = c;
		}
		return m_fadedFontMaterial;
	}
}
protected Material DelayedFontMaterial {
	get {
		if( !m_delayedFontMaterial ) {
			m_delayedFontMaterial = new Material( RegularFontMaterial );
			Color c = m_delayedFontMaterial.color;
			c *= HiddenObjectScene.DelayedObjectLabelTint;
			m_delayedFontMaterial.color = c;
		}
		return m_delayedFontMaterial;
	}
}

protected int m_currentCount = 0;
protected int m_totalCount = 0;
protected string m_name = string.Empty;

public string Name {
	get {
		return m_name;
	}
}

public bool IsDelayed {
	get;
	set;
}

public void Add( string newName ) {
	m_name = newName;
	// Each Add raises the total and resets current to it. After two Adds, total and current are 2,
	// and one Remove leaves current at 1.
	m_currentCount = m_totalCount += 1;
}

public void Remove() {
	m_currentCount--;
}

public void Clear() {
	m_name = string.Empty;
	m_currentCount = 0;
	m_totalCount = 0;
}

/// <returns>the label should be strikethrough'd</returns>
public bool UpdateName() {
	string localName = string.Empty;
	if( m_name != string.Empty ) {
		localName = LocalText.Get( m_name );
	}
	if( m_currentCount == 0 ) {
		// A found entry shows the total, so a name added twice reads "name x 2". The return value
		// true tells the caller to strike it through.
		GetComponent<SpriteText>().Text = localName + (m_totalCount > 1 ? " x " + m_totalCount : string.Empty);
		renderer.material = FadedFontMaterial;
		return true;
	}
	if( IsDelayed ) {
		GetComponent<SpriteText>().Text = localName + (m_totalCount > 1 ? " x " + m_currentCount : string.Empty);
		renderer.material = DelayedFontMaterial;
		return false;
	}
	// The count is shown only when total exceeds 1, so single items appear as the bare name.
	GetComponent<SpriteText>().Text = localName + (m_totalCount > 1 ? " x " + m_currentCount : string.Empty);
	renderer.material = RegularFontMaterial;
	return false;
}
}
