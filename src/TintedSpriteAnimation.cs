/*
 * Plays a SpriteSequence on the attached Sprite one frame at a time, forwards or backwards,
 * optionally looping, moving the object to per-frame offsets and tinting its material. Each Play,
 * PlayBackwards and Stop takes a new ID from a shared counter. A running coroutine exits once the
 * counter moves past its own ID, so only the newest playback continues. m_playing tracks whether a
 * playback is running and decides whether tint changes and Stop have any effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Sprite))]
[AddComponentMenu("")] // Remove from the component menu, as direct use of this component is discouraged.
public class TintedSpriteAnimation : MonoBehaviour
{
	protected int m_currentCoroutineID = 0;

	public SpriteSequence m_sequence = null;
	public float m_secondsPerFrame = 0.5f;
	public Color m_tintColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	public bool m_playOnAwake = false;
	public bool m_loop = false;
	public bool m_useOffsets = false;

	protected bool m_playing = false;

	protected int GetNewCoroutineID() { return ++m_currentCoroutineID; }
	protected int CurrentCoroutineID { get { return m_currentCoroutineID; } }
	public Color TintColor
	{
		get
		{
			return m_tintColor;
		}
		set
		{
			m_tintColor = value;
			// When not playing, the new tint is applied at the next frame change.
			if(m_playing)
				renderer.material.color = m_tintColor;
		}
	}
	public float Duration
	{
		get
		{
			// Frame 0 is replaced at once by frame 1, so a single run lasts one frame less. For
			// example, 5 sprites at 0.5 s take 2 s, while each looping cycle takes 2.5 s.
			if(m_loop)
				return m_secondsPerFrame * m_sequence.sprites.Length;
			else
				return m_secondsPerFrame * (m_sequence.sprites.Length - 1);
		}
	}

	protected void Awake()
	{
		if(m_playOnAwake)
			Play();
	}

	public Coroutine Play()
	{
		return StartCoroutine(_Play());
	}
	protected IEnumerator _Play()
	{
		int id = GetNewCoroutineID();

		Sprite sprite = GetComponent<Sprite>();
		sprite.SetSpriteUV(m_sequence.sprites[0]);
		m_playing = true;

		int i = 1;
		do
		{
			for(; i < m_sequence.sprites.Length; i++)
			{
				if(m_useOffsets)
				{
					transform.localPosition = new Vector3(m_sequence.offsets[i].x, m_sequence.offsets[i].y, transform.localPosition.z);
				}
				sprite.SetSpriteUV(m_sequence.sprites[i]);
				renderer.material.color = TintColor;

				float endTime = Time.time + m_secondsPerFrame;
				// This is true only when m_secondsPerFrame is zero or negative, and then each
				// sprite lasts one rendered frame.
				if(endTime <= Time.time) // Skip frame.
				{
					yield return 1;
					if(id != CurrentCoroutineID)
						yield break;
				}
				else
				{
					while(Time.time < endTime && id == CurrentCoroutineID) // Delay frame.
						yield return 1;

					if(id != CurrentCoroutineID)
						yield break;
				}
			}
			// Later loops start at frame 0, which the first run skipped.
			i = 0; // For subsequent loops.
		}
		while(m_loop);

		m_playing = false;
	}

	public Coroutine PlayBackwards()
	{
		return StartCoroutine(_PlayBackwards());
	}
	protected IEnumerator _PlayBackwards()
	{
		int id = GetNewCoroutineID();

		Sprite sprite = GetComponent<Sprite>();
		sprite.SetSpriteUV(m_sequence.sprites[m_sequence.sprites.Length - 1]);
		m_playing = true;

		// Starts the reverse run one frame below the last sprite, which was set just above. Later
		// loops restart at the last sprite.
		int i = m_sequence.sprites.Length - 2;
		do
		{
			for(; i >= 0; i--)
			{
				if(m_useOffsets)
				{
					transform.localPosition = new Vector3(m_sequence.offsets[i].x, m_sequence.offsets[i].y, transform.localPosition.z);
				}
				sprite.SetSpriteUV(m_sequence.sprites[i]);
				renderer.material.color = TintColor;

				float endTime = Time.time + m_secondsPerFrame;
				while(Time.time < endTime && id == CurrentCoroutineID)
					yield return 1;

				if(id != CurrentCoroutineID)
					yield break;
			}
			i = m_sequence.sprites.Length - 1; // For subsequent loops.
		}
		while(m_loop);

		m_playing = false;
	}

	public void Stop()
	{
		GetNewCoroutineID();
		// Only a playing animation is snapped to its last sprite and offset. The new ID stops any
		// running playback either way.
		if(m_playing)
		{
			GetComponent<Sprite>().SetSpriteUV(m_sequence.sprites[m_sequence.sprites.Length-1]);
			if(m_useOffsets)
				transform.localPosition = new Vector3(m_sequence.offsets[m_sequence.offsets.Length-1].x, m_sequence.offsets[m_sequence.offsets.Length-1].y, transform.localPosition.z);
			m_playing = false;
		}
	}
}
