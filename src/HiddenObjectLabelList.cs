/*
 * Holds the labels assigned in the Inspector and draws a strikethrough over a label chosen by its
 * index.
 */
using UnityEngine;

[AddComponentMenu("Hidden Object Scenes/Label List")]
public class HiddenObjectLabelList : MonoBehaviour {
[SerializeField]
protected HiddenObjectLabel[] m_labels;
public HiddenObjectLabel[] Labels {
	get {
		return m_labels;
	}
}

[SerializeField]
protected GameObject m_strikethroughPrefab;

public void Strikethrough( int index ) {
	// Placed one unit along negative z from the label, then parented so it moves with the label.
	GameObject strikethrough = Instantiate( m_strikethroughPrefab, Labels[index].transform.position - Vector3.forward, Quaternion.identity ) as GameObject;
	strikethrough.transform.parent = Labels[index].transform;
}
}
