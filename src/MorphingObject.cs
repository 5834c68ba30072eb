/*
 * A collectible object that alternates between two sprite frames at randomized intervals while its
 * MorphingObjectScene is active, and is collected when tapped. Start shows the first frame with
 * its collider on, or shows no sprite and no collider if the scene already records it as found.
 * The base class's Activate and Deactivate hooks route to TryActivate and TryDeactivate, which the
 * scene also calls directly. OnInputDown reports the find to the scene, then plays sounds, spawns
 * an effect and fades the sprite out.
 */
using UnityEngine;

[RequireComponent (typeof(Sprite))]
[AddComponentMenu("Activity/Morphing Object Scene/Morphing Object")]
public class MorphingObject : MetaStateActivated
{
	public SpriteUV FirstSprite;
	public SpriteUV SecondSprite;
	public float AverageChangeTime;
	
	public float ChangeTimeRandomness;
	public float FadeTime;

	public AudioClip[] ClickedSounds;

	public float FadeOutTime;

	public GameObject CollectionEffect;

	float m_fNextChange;
	bool m_bFirstSprite;
	/// <summary>
	/// True only when the scene is active, this object is active, and the scene has not recorded it
	/// as found. Morphing, activation and clicks are all gated on it.
	/// </summary>
	bool Findable { get { return MorphingObjectScene.IsActive && Active && !MorphingObjectScene.GetObjectFound(this); } }

	// Cached Components
	Sprite m_CSprite;
	Collider m_CCollider;

	void Awake()
	{
		m_CSprite = GetComponent<Sprite>();
		m_CCollider = GetComponent<Collider>();
	}

	protected override void Start()
	{
		if(MorphingObjectScene.GetObjectFound(this))
		{
			m_CSprite.SetSpriteUV(null);
			m_CCollider.enabled = false;
		}
		else
		{
			m_CSprite.SetSpriteUV(FirstSprite);
			m_CCollider.enabled = true;
		}
		// Set to true even when the object is found, so the first toggle in Update switches to
		// SecondSprite.
		m_bFirstSprite = true;
		
		base.Start();
	}

	void Update()
	{
		if(Findable && Time.time > m_fNextChange)
		{
			m_bFirstSprite = !m_bFirstSprite;

			SpriteUV setLanding = m_bFirstSprite ? FirstSprite : SecondSprite;

			if(FadeTime > 0)
			{
				m_CSprite.FadeToSpriteUV(setLanding, FadeTime);
			}
			else
			{
				m_CSprite.SetSpriteUV(setLanding);
			}
			
			// Adds a uniform offset within plus or minus ChangeTimeRandomness to the average. For
			// example, an average of 2 with a randomness of 0.5 gives the next change 1.5 to 2.5
			// seconds from now.
			m_fNextChange = Time.time + AverageChangeTime + Random.Range(-ChangeTimeRandomness, ChangeTimeRandomness);
		}
	}

	protected override void Activate()
	{
		TryActivate();
	}
	protected override void Deactivate()
	{
		TryDeactivate();
	}

	public void TryActivate()
	{
		if(Findable)
		{
			// The first change lands at a random point within one average interval, which staggers
			// the objects' morphing.
			m_fNextChange = Time.time + Random.Range(0f, AverageChangeTime);
			m_CCollider.enabled = true;
		}
	}

	public void TryDeactivate()
	{
		// The collider is disabled only when the object is no longer findable, so nothing stays
		// clickable after the scene deactivates.
		if(!Findable && m_CCollider != null)
		{
			m_CCollider.enabled = false;
		}
	}

	public void OnInputDown()
	{
		if(Findable)
		{
			// Recording the find also refreshes the scene's counter and runs its completion check.
			MorphingObjectScene.SetObjectFound(this, true);
			m_CCollider.enabled = false;
			if(ClickedSounds != null)
			{
				AudioManager.PlaySFX(ClickedSounds);
			}

			if(CollectionEffect != null)
			{
				// The effect is placed at this object's position, converted from the object
				// camera's view to the collection-effect camera, which falls back to the object
				// camera.
				Instantiate(CollectionEffect, HybridInput.TransformWorldPoint(transform.position, MorphingObjectScene.ObjectCamera, MorphingObjectScene.CollectionEffectCamera), Quaternion.identity);
			}

			if(FadeOutTime > 0)
			{
				m_CSprite.FadeToSpriteUV(null, FadeOutTime);
			}
			else
			{
				m_CSprite.SetSpriteUV(null);
			}
		}
	}
}
