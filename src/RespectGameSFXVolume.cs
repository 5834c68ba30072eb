using UnityEngine;

/// <summary>
/// Keeps this object's AudioSource at the game's sound effects volume, scaled by m_volumeMultiplier.
/// </summary>
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Audio/Respect Game SFX Volume")]
public class RespectGameSFXVolume : MonoBehaviour
{
	public float m_volumeMultiplier = 1.0f;

	protected void LateUpdate()
	{
		GetComponent<AudioSource>().volume = AudioManager.SFXVolume * m_volumeMultiplier;
	}
}
