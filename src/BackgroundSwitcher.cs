using UnityEngine;

/// <summary>
/// just for Device Computer background
/// - particular dirt, all sorry
/// </summary>
public class BackgroundSwitcher : MonoBehaviour
{
	public SpriteUV m_mojoUV;
	public SpriteUV m_normalUV;
	
	private bool inMojoMode = false;
	public void SetMojoMode(bool b)
	{
		if(b && !inMojoMode) 
		{
			GetComponent<Sprite>().SetSpriteUV(m_mojoUV);
		}
		if(!b && inMojoMode)
		{
			GetComponent<Sprite>().SetSpriteUV(m_normalUV);
		}
		inMojoMode = b;
	}
}
