/*
 * Runs the inventory tab's slide and its item tooltip through one static instance, so SetTooltip
 * and the automatic-show calls need Awake to have run first. Each frame Update fades the tooltip,
 * shifts the tab out of view while the inventory or GUI is hidden, and moves the ParamAnimation
 * toward shown or hidden. The tab shows automatically while the request counter is above zero,
 * unless a tap has forced the opposite state.
 */
using UnityEngine;

/// <summary>
/// Component controlling the inventory tab. Ideally, this is the only
/// manager of this kind of object.
/// </summary>
[AddComponentMenu("GUI/Inventory/Inventory Tab")]
public class InventoryTab : MonoBehaviour
{
	[SerializeField]
	private Transform m_hidingTransform;
	[SerializeField]
	private float m_verticalHidingOffset;
	
	[SerializeField]
	private float m_tooltipFadeInTime;
	[SerializeField]
	private float m_tooltipFadeOutTime;
	[SerializeField]
	private float m_touchScreenTooltipActiveTime;
	[SerializeField]
	private Sprite m_tooltipBacking;
	[SerializeField]
	private PixelCorrectSpriteText m_tooltipTextMesh;
	
	[SerializeField]
	private float m_slideTime;

	private static InventoryTab s_instance;
	
	public static void SetTooltip(InventoryDisplayItem item)
	{
		s_instance.m_tooltipActive = item != null;
		s_instance.m_tooltipItem = item;
		s_instance.m_tooltipTime = 0;
		s_instance.m_tooltipTextMesh.Text = item != null ? LocalText.Get(item.Item.m_name) : string.Empty;
	}
	
	protected bool m_tooltipActive;
	protected float m_tooltipAlpha;
	protected InventoryDisplayItem m_tooltipItem;
	protected float m_tooltipTime;

	protected ParamAnimation m_paramAnimation;
	
	protected int m_automaticShow;
	
	public static bool AutomaticShow
	{
		get
		{
			return s_instance.m_automaticShow > 0;
		}
	}
	
	public static void AddAutomaticShow()
	{
		++s_instance.m_automaticShow;
		// A new automatic-show request cancels an earlier tap that forced the tab down.
		ForcedDown = false;
	}
	
	public static void RemoveAutomaticShow()
	{
		--s_instance.m_automaticShow;
		ForcedUp = false;
	}
	
	private static bool ForcedUp { get; set; }
	private static bool ForcedDown { get; set; }
	
	private void OnLevelWasLoaded()
	{
		// Clears show requests left over from the previous level so they do not keep the tab open.
		s_instance.m_automaticShow = 0;
	}

	private void Awake()
	{
		if(s_instance != null)
		{
			Debug.LogWarning("Multiple instances of InventoryTab singleton.");
		}
		else
		{
			s_instance = this;
		}
		m_paramAnimation = GetComponent<ParamAnimation>();
	}
	
	protected void OnInputDown()
	{
		if(ShouldShow)
		{
			ForcedUp = false;
			ForcedDown = true;
		}
		else
		{
			ForcedUp = true;
			ForcedDown = false;
		}
	}
	
	protected bool ShouldShow
	{
		get
		{
			// A forced-up tap wins outright; a forced-down tap blocks automatic showing. For
			// example, with one request pending the tab shows, and a tap hides it until
			// AddAutomaticShow clears ForcedDown.
			return ForcedUp || (!ForcedDown && AutomaticShow);
		}
	}

	protected void Update()
	{
		// advance tooltip display
		if(m_tooltipActive && !InventoryDisplay.Hidden && GameGUIManager.Visible)
		{
			// The flag is cleared each frame, so the tooltip keeps fading in only while SetTooltip
			// is called again every frame.
			m_tooltipActive = false;
			m_tooltipTime += Time.deltaTime;
			if(m_tooltipFadeInTime <= 0)
				m_tooltipAlpha = 1.0f;
			else
				m_tooltipAlpha = Mathf.Clamp01(m_tooltipAlpha + Time.deltaTime / m_tooltipFadeInTime);
		}
		else
		{
			if(m_tooltipFadeOutTime <= 0)
				m_tooltipAlpha = 0.0f;
			else
				m_tooltipAlpha = Mathf.Clamp01(m_tooltipAlpha - Time.deltaTime / m_tooltipFadeOutTime);
			// Once fully faded, this clears the stored item and its text.
			if(m_tooltipAlpha == 0)
				SetTooltip(null);
		}
		
		// fade colors
		Color c = m_tooltipTextMesh.renderer.material.color;
		c.a = m_tooltipAlpha;
		m_tooltipTextMesh.renderer.material.color = c;
		
		c = m_tooltipBacking.renderer.material.color;
		// The backing stays half as opaque as the text.
		c.a = m_tooltipAlpha * 0.5f;
		m_tooltipBacking.renderer.material.color = c;
		
		if(InventoryDisplay.Hidden || !GameGUIManager.Visible)
		{
			m_hidingTransform.localPosition = new Vector3(0, m_verticalHidingOffset, 0);
		}
		else
		{
			m_hidingTransform.localPosition = Vector3.zero;
		}
		
		if(ShouldShow)
		{
			// Moves by deltaTime / m_slideTime, so with a slide time of 0.5 Position changes by
			// one unit in half a second.
			m_paramAnimation.Position += Time.deltaTime / m_slideTime;
		}
		else
		{
			m_paramAnimation.Position -= Time.deltaTime / m_slideTime;
		}
	}
}
