/*
 * Draws a label in a GUILayout area, scaled by Screenx, only while Visible is set.
 */
using UnityEngine;

[AddComponentMenu("GUI/OnGUI Text")]
public class OnGUIText : MonoBehaviour
{
	public Rect m_rect;
    public bool Visible { get; set; }

	public GUISkin m_skin;
	public string m_styleInSkin;
	public bool m_alignToTop;
	public GUIStyle m_style;
	
	public string Text { get; set; }
	
	public Transform m_UITransform;
	
	protected virtual void OnGUI()
	{		
		if (!Visible)
		{
			return;
		}
		
		// With a UI transform, the label rect is nested inside that transform's group rect.
		if (m_UITransform != null)
		{
			GUI.matrix = Screenx.LocalAdjustedMatrix(m_UITransform);
			GUILayout.BeginArea(Screenx.GroupRect(m_UITransform));
			GUILayout.BeginArea(Screenx.AdjustedRect(m_UITransform,m_rect));
			// With a flexible space on both sides the label is centered vertically, and without
			// the top one it is pushed to the top.
			if (!m_alignToTop)
				GUILayout.FlexibleSpace();
			// A named style from the skin takes precedence, and m_style is used only when no skin
			// is set.
			GUILayout.Label(Text,(m_skin==null)?m_style:m_skin.GetStyle(m_styleInSkin));
			GUILayout.FlexibleSpace();
			GUILayout.EndArea();
			GUILayout.EndArea();
			return;
		}
		
		GUI.matrix = Screenx.AdjustedMatrix;
		GUILayout.BeginArea(m_rect);
		if (!m_alignToTop)
			GUILayout.FlexibleSpace();
		GUILayout.Label(Text,(m_skin==null)?m_style:m_skin.GetStyle(m_styleInSkin));
		GUILayout.FlexibleSpace();
		GUILayout.EndArea();
	}
}
