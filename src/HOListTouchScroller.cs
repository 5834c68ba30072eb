/*
 * Scrolls a transform horizontally by dragging, with fling momentum and an eased scroll-to-item. A
 * press records the start point, moves this object to the ignore-raycast layer and registers it as
 * the HybridInput interloper, so drag and release events come here. Each drag moves the content by
 * the x change since the last event. Release unregisters it, restores the layer and turns the last
 * delta into a velocity that Update applies and decays while not dragging.
 */
using UnityEngine;
using System.Collections;

public class HOListTouchScroller : MonoBehaviour, IInputInterloper
{
    [SerializeField]
    private Transform m_scrolled;
    /// <summary>
    /// Distance from the press point beyond which a drag counts as movement; InputUp returns that
    /// flag.
    /// </summary>
    [SerializeField]
    private float m_moveThreshold;
    [SerializeField]
    private float m_minimum;
    [SerializeField]
    private float m_maximum;
    [SerializeField]
    private Camera m_inCamera;

    private Vector3 m_lastInputPosition;
    private Vector3 m_startInputPosition;
    private bool m_movedDuringDrag = false;
    private bool m_dragging = false;
    /// <summary>
    /// Measured in x units per frame, applied and decayed by Update.
    /// </summary>
    private float m_velocity = 0f;

    bool IInputInterloper.InputUp(Vector3 inputPosition, GameObject hitObject)
    {
        // Reads the position again through m_inCamera instead of using the value passed in.
        inputPosition = HybridInput.GetInputPosition(m_inCamera);
        m_dragging = false;
        // m_lastInputPosition is updated on every drag, so this captures only the final frame's
        // delta as fling speed.
        m_velocity = inputPosition.x - m_lastInputPosition.x;
        HybridInput.RegisterInterloper(null);
        gameObject.layer = (int)Layers.Default; // Default
        return m_movedDuringDrag;
    }

    bool IInputInterloper.InputDown(Vector3 inputPosition, GameObject hitObject)
    {
        return true;
    }

    bool IInputInterloper.InputDrag(Vector3 inputPosition, GameObject hitObject)
    {
        inputPosition = HybridInput.GetInputPosition(m_inCamera);
        MoveBy(inputPosition.x - m_lastInputPosition.x);
        if ((m_startInputPosition - inputPosition).magnitude > m_moveThreshold)
        {
            m_movedDuringDrag = true;
        }
        m_lastInputPosition = inputPosition;
        return true;
    }

    public Coroutine ScrollToShow(Vector3 localPosition)
    {
        // Negates the local x so the item's position lands at the scroll origin. For example, an
        // item at x = 3 targets -3, which MoveTo then clamps.
        return StartCoroutine(MoveTo(-localPosition.x));
    }

    private void OnInputDown()
    {
        m_dragging = true;
        gameObject.layer = (int)Layers.IgnoreRaycast; // Catches touches above
        m_movedDuringDrag = false;
        HybridInput.RegisterInterloper(this);
        m_startInputPosition = HybridInput.GetInputPosition(m_inCamera);
        m_lastInputPosition = HybridInput.GetInputPosition(m_inCamera);
    }

    private void MoveBy(float distance)
    {
        Vector3 pos = m_scrolled.localPosition;
        pos.x += distance;
        // Keeps the content within m_minimum to m_maximum, so drag and fling both stop at the
        // edges.
        pos.x = Mathf.Clamp(pos.x, m_minimum, m_maximum);
        m_scrolled.localPosition = pos;
    }

    private IEnumerator MoveTo(float xpos)
    {
        float duration = 0.33f;

        xpos = Mathf.Clamp(xpos, m_minimum, m_maximum);

        Vector3 initial = m_scrolled.localPosition;
        Vector3 target = new Vector3(xpos, initial.y, initial.z);
        float now = 0f;

        while (now < duration)
        {
            // Sinerp eases the 0 to 1 progress across the 0.33 second duration.
            m_scrolled.localPosition = Vector3.Lerp(initial, target, Mathfx.Sinerp(0f, 1f, now / duration));
            yield return 1;
            now += Time.deltaTime;
        }

        yield break;
    }

    private void Update()
    {
        if (!m_dragging)
        {
            MoveBy(m_velocity);
            // Decays momentum by 10% per frame, for example 5, then 4.5, then 4.05.
            m_velocity *= 0.9f;
        }
    }
}
