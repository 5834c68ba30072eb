/*
 * Tints the material between a low and a high colour from the voice output's peak amplitude while
 * the named speaker's subtitle plays, easing the level with separate rise and fall rates.
 */
using UnityEngine;

public class SpeakerGlow : MonoBehaviour
{
	public string m_triggerSpeaker;
	public int m_sampleCount = 64;
	public float m_brightnessMultiplier = 300;
	public float m_rampUpRate = 12;
	public float m_subtract;
	public float m_rampDownRate = 3;
	
	public Color m_lowColor = new Color(.5f, .5f, .5f, 0f);
	public Color m_highColor = new Color(.5f, .5f, .5f, .5f);
	
	protected float[] m_samples;
	protected float m_param;
	
	// Use this for initialization
	void Start ()
	{
		m_samples = new float[m_sampleCount];
	}
	
	// Update is called once per frame
	void LateUpdate()
	{
		float amp =0;
		
		if(Subtitles.IsPlaying && Subtitles.CurrentSpeaker == m_triggerSpeaker)
		{
			AudioManager.VoiceSource.GetOutputData(m_samples, 0);
			for(int i = 0; i < m_samples.Length; i++)
			{
				if(Mathf.Abs(m_samples[i]) > amp) amp = Mathf.Abs(m_samples[i]);
			}
		}
		
		amp -= m_subtract;
		// The target is the peak minus m_subtract, times m_brightnessMultiplier, divided by the
		// sample count, and it moves at most m_rampUpRate or m_rampDownRate per second; with 64
		// samples and a multiplier of 300, a peak of 0.5 targets about 2.3.
		m_param = Mathf.Clamp(m_brightnessMultiplier * amp / m_samples.Length, m_param-m_rampDownRate*Time.deltaTime, m_param+m_rampUpRate*Time.deltaTime);
		renderer.material.color = Color.Lerp(m_lowColor, m_highColor, m_param);
	}
}
