using UnityEngine;

/// <summary>
/// Causes the renderer to glow when hovered.
/// </summary>
[AddComponentMenu("GUI/Hover Glow")]
public class HoverGlow : MonoBehaviour
{
	/// <summary>
	/// The renderer to control.
	/// </summary>
	[SerializeField] protected Renderer[] m_renderer;

	/// <summary>
	/// How fast the glow should become visible.
	/// </summary>
	[SerializeField] protected float m_heatSpeed = 4.0f;

	/// <summary>
	/// How fast it should fade away.
	/// </summary>
	[SerializeField] protected float m_coolSpeed = 2.0f;
	
	[SerializeField] protected bool m_canGlow = true;
	
	public bool CanGlow
	{
		get
		{
			return m_canGlow;
		}
		set
		{
			m_canGlow = value;
		}
	}

	// Use this for initialization
	protected void Start()
	{
		for(int i = 0; i < m_renderer.Length; i++)
			m_renderer[i].enabled = false;
	}
	
	// Update is called once per frame
	protected void Update()
	{
		if(m_canGlow && HybridInput.LastHovered == gameObject)
		{
			for(int i = 0; i < m_renderer.Length; i++)
			{
				m_renderer[i].enabled = true;
				Color c = m_renderer[i].material.color;
				c.a = Mathf.Min(0.5f,c.a + m_heatSpeed * Time.deltaTime);
				m_renderer[i].material.color = c;
			}
		}
		else
		{
			for(int i = 0; i < m_renderer.Length; i++)
			{
				Color c = m_renderer[i].material.color;
				c.a = Mathf.Max(0.0f,c.a - m_coolSpeed * Time.deltaTime);
				m_renderer[i].material.color = c;
				if(c.a == 0.0f)
					m_renderer[i].enabled = false;
			}
		}
	}
}
