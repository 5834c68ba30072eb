/*
 * Lets an object be dragged by following the HybridInput pointer. OnInputDown starts a drag, and
 * Update then moves the object each frame, keeping it inside a clamp rectangle. When HybridInput
 * stops dragging, Update ends the drag and sends OnDragEnded.
 */
using UnityEngine;

[AddComponentMenu("Input/Draggable")]
public class Draggable : MonoBehaviour {
public bool m_keepInitialOffset = true;
public Rect m_clampTo;

public Vector2 m_touchScreenOffset;
public Camera m_inCamera;

protected Vector2 m_dragOffset;
protected bool m_dragging;

public bool Dragging {
	get {
		return m_dragging;
	}
}

public void OnInputDown( Vector3 position ) {
	m_dragging = true;
	if( m_keepInitialOffset ) {
		// Vector3 to Vector2 drops z, so the offset keeps the grab point under the pointer on x
		// and y only.
		m_dragOffset = transform.position - position;
	} else {
		m_dragOffset = Vector2.zero;
	}
	HybridInput.TouchscreenOffset = m_touchScreenOffset;
}

protected void Reset() {
	// Every component, including x and y, is scaled by 0.95. If x is -10 and width is 20, the
	// result is x -9.5 and width 19, so xMax is 9.5.
	m_clampTo = new Rect(
		Screenx.NormalWorld.x * 0.95f,
		Screenx.NormalWorld.y * 0.95f,
		Screenx.NormalWorld.width * 0.95f,
		Screenx.NormalWorld.height * 0.95f
	);
}

protected Sprite m_sprite;
protected void Awake() {
	m_sprite = GetComponent<Sprite>();
}

protected void Update() {
	// This check runs before the move, so the frame that ends a drag does not reposition the
	// object.
	if( m_dragging && !HybridInput.Dragging ) {
		m_dragging = false;
		HybridInput.TouchscreenOffset = Vector2.zero;
		SendMessage( "OnDragEnded", null, SendMessageOptions.DontRequireReceiver );
	}
	if( m_dragging ) {
		Vector2 newPos = (Vector2)HybridInput.GetInputPosition( m_inCamera ) + m_dragOffset;
		// The rectangle is treated as inclusive on each edge. If xMax is below x, Min wins and
		// newPos.x becomes xMax.
		newPos.x = Mathf.Max( newPos.x, m_clampTo.x );
		newPos.x = Mathf.Min( newPos.x, m_clampTo.xMax );
		newPos.y = Mathf.Max( newPos.y, m_clampTo.y );
		newPos.y = Mathf.Min( newPos.y, m_clampTo.yMax );
		transform.position = new Vector3( newPos.x, newPos.y, transform.position.z );
		if( m_sprite ) {
			m_sprite.AlignToScreen();
		}
	}
}
}
