using UnityEngine;

// Defines a style for a specific message given by PopupMessageDisplay. 
public class PopupMessageStyle : ScriptableObject {
	
	public SpriteUV m_backdropSpriteUV;
	
	public Rect m_textImageRect;
	public Vector3 m_continueSpriteOffset;
}
