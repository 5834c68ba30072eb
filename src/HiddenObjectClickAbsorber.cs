/*
 * Counts rapid clicks as heat. Once heat exceeds a limit, the object is translated 1000 units back
 * along z for a fixed time while a cursor sprite replaces the system cursor and a miss effect
 * plays. Update ends the block and moves the object back, and while not blocking it lets heat
 * decay.
 */
using UnityEngine;

[AddComponentMenu("Activity/Hidden Object Scene/Click Absorber")]
public class HiddenObjectClickAbsorber : MonoBehaviour
{
    public AudioClip m_clip;
    public ParticleSystem emitter;
    public Sprite clickypantsCursor;
	public OptionBool m_noClickypantsPenaltyOption;

    /// <summary>
    /// With these defaults, two quick clicks reach 1.0, which is not above 1, so the third click
    /// triggers a block; heat then drains at 0.3 per second.
    /// </summary>
    public float m_heatPerClick = 0.5f;
    public float m_heatLossRate = 0.3f;
    public float m_blockHeat = 1f;
    public float m_blockLength = 4f;

    protected float m_currentHeat = 0f;
    protected bool m_blocking = false;
    protected float m_startedBlocking = float.MinValue;

    public void OnInputDown(Vector3 position)
    {
        if (!m_blocking)
        {
			// When the option is set, clicks add no heat.
			if (m_noClickypantsPenaltyOption == null || !m_noClickypantsPenaltyOption.Value)
			{
	            m_currentHeat += m_heatPerClick;
	            if (m_currentHeat > m_blockHeat)
	            {
	                m_blocking = true;
	                m_startedBlocking = Time.time;
	                transform.Translate(0f, 0f, -1000f);
	                MissEffect(position);
	            }
			}
        }
        else
        {

        }
    }

    protected void MissEffect(Vector2 position)
    {
        if (m_clip != null)
        {
            AudioManager.PlaySFX(m_clip, true);
        }
        Vector3 pos = position;
        pos.z = -1000f;
        emitter.transform.position = pos;
        emitter.Play();
    }

    protected void Update()
    {
        if (m_blocking)
        {
            clickypantsCursor.renderer.enabled = true;
            Screen.showCursor = false;
            if (Time.time > m_startedBlocking + m_blockLength)
            {
                m_currentHeat = 0f;
                m_blocking = false;
                transform.Translate(0f, 0f, 1000f);
            }
        }
        else
        {
            emitter.Stop();
            Screen.showCursor = true; 
            clickypantsCursor.renderer.enabled = false;
            m_currentHeat = Mathf.Max(m_currentHeat - (m_heatLossRate * Time.deltaTime), 0f);
        }
    }

    protected void OnDisable()
    {
        // Restores the system cursor if the component is disabled mid-block.
        if (m_blocking)
        {
            Screen.showCursor = true;
        }
    }
}
