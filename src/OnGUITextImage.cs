/*
 * Draws the inherited label with an optional image centered horizontally above or below it.
 */
using UnityEngine;

/// <summary>
/// Used, for example, in PopupMessageDisplay and TextPrintingText
/// </summary>
[AddComponentMenu("GUI/OnGUI Text + Image")]
public class OnGUITextImage : OnGUIText 
{
	public Texture Image { get; set; }

	public OnGUITextImagePlacement m_placement;
	
	protected override void OnGUI()
	{		
		if (!Visible) return;
		
		// m_UITransform is ignored here, and the area always uses the screen-adjusted matrix.
		GUI.matrix = Screenx.AdjustedMatrix;
		GUILayout.BeginArea(m_rect);
		
		if (!m_alignToTop) GUILayout.FlexibleSpace();
		
		// The image is drawn only for ABOVE or BELOW with a non-null Image, and any other
		// placement shows the text alone.
		if ((m_placement == OnGUITextImagePlacement.ABOVE) && (Image != null)) 
		{
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(Image);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}

		GUILayout.Label(Text,(m_skin==null)?m_style:m_skin.GetStyle(m_styleInSkin));
		
		if ((m_placement == OnGUITextImagePlacement.BELOW) && (Image != null)) 
		{
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(Image);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
		
		GUILayout.FlexibleSpace();
		GUILayout.EndArea();
	}
}
