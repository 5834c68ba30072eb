/*
 * Shows a TaggedText on a TextMesh, localized only in play mode.
 */
using UnityEngine;

// For 3d text that needs to be local-ized
[AddComponentMenu("Text/Local 3D Text")]
[ExecuteInEditMode()]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(TextMesh))]
public class Local3dText : MonoBehaviour 
{
	public TaggedText m_text;	
	public TextMesh m_textMesh;
	
	private TaggedText m_oldText;

	public void Reset()
	{
		m_textMesh = GetComponent<TextMesh>();
	}
	
	protected void Update()
	{		
		if (Application.isPlaying)
		{		
			// This is a reference comparison, so editing the text of the same TaggedText object
			// does not refresh the mesh.
			if (m_text != m_oldText)
			{
				m_oldText = m_text;		
				m_textMesh.text = (m_text != null) ? LocalText.Get(Stringx.InterpretEscapeStrings(m_text.text)) : string.Empty;
			}
		}
		else
		{
			// In the editor the unlocalized text is shown, and it is assigned only when it
			// differs.
			string text = (m_text != null) ? Stringx.InterpretEscapeStrings(m_text.text) : string.Empty;
			if (m_textMesh.text != text)
				m_textMesh.text = text;
		}
	}	
}
