using UnityEngine;

public class DragslideAnimation : MonoBehaviour
{
	protected enum Axis 
	{
		XAXIS,
		YAXIS,
	};
	
	[SerializeField]
	private ParamAnimation		m_paramAnimation	= null;

	[SerializeField]
	private Axis 				m_axis				= Axis.XAXIS;

	[SerializeField]
	private float				m_rangeInPixels;
	
	// Property for accessing the position of the slider.
	public float				Position
	{
		get { return m_paramAnimation.Position; }
		set { m_paramAnimation.Position = value; }
	}

	// Property for accessing the velocity of the slider.
	public float				Velocity
	{
		get { return m_velocity; }
	}

	// Called when the user starts dragging the slider.
	public void					OnInputDown()
	{
		m_dragging = true;
		m_dragStart = HybridInput.LastInputPosition;
		// Offsets are measured from where this drag began, so a new drag continues from the
		// current position.
		m_dragStartParam = m_paramAnimation.Position;
		m_lastPosition = m_dragStartParam;

		// Stop the magic happening from the on-off of mouse movement.
		HybridInput.DiscardNextInputUp = true;
	}

	private void				Start()
	{
		m_sprite	= GetComponent<Sprite>();
	}

	// Update some flags.
	protected void				Update()
	{
		// A drag also ends when a skippable lockout starts, not only on release. OnDragEnded is
		// sent once per drag.
		if ( m_dragging == true && ( HybridInput.Dragging == false || SkippableLockout.Active ) )
		{
			m_dragging = false;
			HybridInput.TouchscreenOffset = Vector2.zero;
			SendMessage( "OnDragEnded", null, SendMessageOptions.DontRequireReceiver );
		}
		if ( m_dragging == true )
		{
			float d = 0.0f;
			if (m_axis==Axis.XAXIS)
				d = HybridInput.LastInputPosition.x - m_dragStart.x;
			else
				d = HybridInput.LastInputPosition.y - m_dragStart.y;
			// Pixels become parameter units. With a range of 200, a 50-pixel drag adds 0.25 to the
			// start position.
			float pd = d / m_rangeInPixels;
			m_paramAnimation.Position = m_dragStartParam + pd;
			// This is parameter units per second, read back through Position rather than from the
			// assigned value.
			m_velocity = ( Position - m_lastPosition ) / Time.deltaTime;
			m_lastPosition = Position;

			if ( m_sprite != null )
				m_sprite.AlignToScreen();
		}
		else
		{
			m_velocity = 0;
		}
	}

	private bool 	m_dragging;
	private Vector2 m_dragStart;
	private float 	m_dragStartParam;
	private float 	m_lastPosition;

	private float 	m_velocity;
	
	private Sprite 	m_sprite;
}
