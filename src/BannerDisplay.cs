/*
 * Shows one of four banners by setting the UVs on a normal sprite and an additive sprite, then
 * playing the matching animation clip. Each public method starts the shared Banner coroutine and
 * returns its Coroutine, so a caller can yield on it until the clip has finished.
 */
using UnityEngine;
using System.Collections;

public class BannerDisplay : MonoBehaviour {
	public SpriteUV levelUpTexture;
	public SpriteUV readyTexture;
	public SpriteUV goTexture;
	public SpriteUV timesUpTexture;
	public SpriteUV levelUpAddTexture;
	public SpriteUV readyAddTexture;
	public SpriteUV goAddTexture;
	public SpriteUV timesUpAddTexture;
	public AnimationClip levelUpAnim;
	public AnimationClip readyAnim;
	public AnimationClip goAnim;
	public AnimationClip timesUpAnim;
	
	public Animation m_animationRoot;
	public Sprite m_normalVersion;
	public Sprite m_additiveVersion;
	
	public Coroutine Ready() {
		return StartCoroutine(Banner(readyTexture, readyAddTexture, readyAnim));
	}
	
	public Coroutine Go() {
		return StartCoroutine(Banner(goTexture, goAddTexture, goAnim));
	}
	
	public Coroutine LevelUp() {
		return StartCoroutine(Banner(levelUpTexture, levelUpAddTexture, levelUpAnim));
	}
	
	public Coroutine TimesUp() {
		return StartCoroutine(Banner(timesUpTexture, timesUpAddTexture, timesUpAnim));
	}
	
	/// <summary>
	/// Only the normal sprite's renderer is switched on and off here; the additive sprite's
	/// renderer is never touched by this code.
	/// </summary>
	protected IEnumerator Banner(SpriteUV tex, SpriteUV addTex, AnimationClip clip) {
		m_normalVersion.renderer.enabled = true;
		m_normalVersion.SetSpriteUV(tex);
		m_additiveVersion.SetSpriteUV(addTex);
		
		m_animationRoot.clip = clip;
		m_animationRoot.Play();
		
		// Waits for the whole clip, so a 1.5 s clip keeps the normal sprite visible for 1.5 s
		// before it is hidden.
		yield return new WaitForSeconds(m_animationRoot.clip.length);
		
		m_normalVersion.renderer.enabled = false;
	}
}
