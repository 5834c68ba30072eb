using UnityEngine;

/// <summary>
/// The sounds of moving between nodes, one per TransitionType (indexed by the type's value).
/// </summary>
[AddComponentMenu("")]
public class TransitionSounds : MonoBehaviour
{
	public AudioClip[] m_sounds = new AudioClip[0];

	protected static TransitionSounds s_instance;

	public static void Play(TransitionType type)
	{
		if (s_instance && (int)type < s_instance.m_sounds.Length)
		{
			// Unpausable: it plays on through the scene load.
			AudioManager.PlaySFX(s_instance.m_sounds[(int)type], true);
		}
	}

	protected void Awake()
	{
		s_instance = this;
	}
}
