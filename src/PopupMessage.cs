using UnityEngine;

// Defines a message that pops up on the screen
public class PopupMessage : ScriptableObject 
{	
	public string key;	
	public Texture2D image;
}
