/*
 * Implements a touch zoom whose press handling acts as an input interloper. A press on this object
 * starts a session, records the screen point, and registers the component with HybridInput so that
 * later drags are swallowed. On release it unregisters and, if the release lands on this object,
 * replays a full click at the recorded point through the target camera. Zoom is stored as a ratio
 * of the starting view size to the current one.
 */
using UnityEngine;

/// <summary>
/// Zooms the target camera; while a touch on it is in progress it catches input as an interloper and replays the press on release.
/// </summary>
public class PinchZoom : MonoBehaviour, IInputInterloper
{
    public float m_threshold = 24.0f;
    
    public Camera m_targetCamera;

    public float m_minZoom = 1.0f;
    public float m_maxZoom = 2.4f;

    public float m_zoomInOverdrive = 1.6f;
    public float m_zoomOutOverdrive = 1f;
    
    public float m_panOverdrive;

    public RectOffset m_panBoundaryAdjustment;
    
    protected const float kDebugOverdriveTime = 0.1f;
    protected float m_startFoV;
    
    protected Vector3 m_desiredPosition;
    protected Vector3 m_startPosition;
    
    protected bool m_isAnchored;
    protected bool m_isDoubleAnchored;
    protected Vector2 m_anchor1;
    protected Vector2 m_anchor2;

    protected Vector3 m_anchorPosition;
    protected float m_anchorZoom;
    
    protected bool m_redoInput;
    protected bool m_enabled;
    protected Vector2 m_redoInputPosition;
    
    protected float m_desiredZoom = 1;
    protected bool m_allowDebugInput;
    protected bool m_debugPan;
    protected float m_debugOverdriveTimeLeft;

    public void ZoomOut()
    {
        m_desiredZoom = 1;
        m_desiredPosition = m_startPosition;
    }

    /// <summary>
    /// Reached through SendMessage from HybridInput; the press position is saved in screen space of
    /// the target camera so it can be replayed on release.
    /// </summary>
    public void OnInputDown(Vector3 inputPosition)
    {
        m_enabled = true;
        m_debugPan = true;
        m_redoInput = true;
        m_redoInputPosition = m_targetCamera.WorldToScreenPoint(inputPosition);

        HybridInput.RegisterInterloper(this);
    }

    /// <summary>
    /// Unregisters first so the replayed click goes to the hit object and listeners instead of
    /// coming back into this method; it returns true so the original up is always consumed.
    /// </summary>
    public bool InputUp(Vector3 inputPosition, GameObject hitObject)
    {
        HybridInput.RegisterInterloper(null);

        m_debugPan = false;

        if((m_redoInput) && (hitObject == gameObject))
        {
            // The object sits on IgnoreRaycast during the replay and is put on Default afterwards.
            gameObject.layer = (int)Layers.IgnoreRaycast;
            HybridInput.ProcessInput(HybridInput.InputDown | HybridInput.InputUp,
                                                m_redoInputPosition,
                                                new Camera[]{m_targetCamera});
            gameObject.layer = (int)Layers.Default;
        }
        
        return true;
    }

    /// <summary>
    /// Returning false lets the down pass on to the hit object and listeners after the error is
    /// logged.
    /// </summary>
    public bool InputDown(Vector3 inputPosition, GameObject hitObject)
    {
        Debug.LogError("Pinchzoom got InputDown as interloper", gameObject);
        return false;
    }

    /// <summary>
    /// Consumes every drag while registered, so nothing beneath sees drag messages during a
    /// session.
    /// </summary>
    public bool InputDrag(Vector3 inputPosition, GameObject hitObject)
    {
        return true;
    }

    // Determine the current calculated zoom.
    public float GetTargetCameraZoom()
    {
        // Zoom is the starting size over the current size: a start of 60 with a current field of
        // view of 30 gives 2.
        if(m_targetCamera.orthographic)
            return m_startFoV / m_targetCamera.orthographicSize;
        else
            return m_startFoV / m_targetCamera.fieldOfView;
    }
    
    public void SetTargetCameraZoom(float zoom)
    {
        if(m_targetCamera.orthographic)
            m_targetCamera.orthographicSize = m_startFoV / zoom;
        else
            m_targetCamera.fieldOfView = m_startFoV / zoom;
    }

    /// <summary>
    /// True only while no inventory item is selected.
    /// </summary>
    protected bool CatchInput { get { return (InventoryDisplay.CurrentlySelectedItem == null); } }

    /// <summary>
    /// Starts off the raycast layers; InputUp later moves it to Default.
    /// </summary>
    protected void Start ()
    {        
        gameObject.layer = (int)Layers.IgnoreRaycast;
    }
}
