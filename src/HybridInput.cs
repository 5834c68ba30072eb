/*
 * Turns mouse, first-finger touch and an optional keyboard autofire into one per-frame stream of
 * down, drag and up phase flags, then routes each phase to whatever the pointer hits. Update reads
 * the devices, records the screen position and drag state, and hands the flags to _ProcessInput.
 * _ProcessInput raycasts through the input cameras in order, updates the hover and cursor state,
 * and either rethrows the input through an InputTransferrer or sends each phase through
 * MessageTopObject. MessageTopObject offers it to the single registered interloper first, then to
 * the hit object and the listener set. Most state is static and lives on the one instance that
 * Awake stores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Describes a touch, and how recently it happened. Used to throw out inputs that seem to have accidentally happened due to touches.
/// </summary>
public struct InputInfo
{
    /// <summary>
    /// Time.time when the press was recorded; Update drops entries older than 15 seconds.
    /// </summary>
    public float time;
    /// <summary>
    /// True when the press landed on a collider, false when it hit nothing.
    /// </summary>
    public bool hit;
    
    public InputInfo(float time, bool hit) { this.time = time; this.hit = hit; }
}

/// <summary>
/// Manages input for both pointer+mouse and touchscreen.
/// </summary>
[AddComponentMenu("")]
public class HybridInput : MonoBehaviour
{
    new public static Vector2 LastInputPosition { get; private set; }
    public static float LastInputTime { get; private set; }
    public static RaycastHit LastRaycastHit { get; private set; }
    
    public static bool Dragging { get; private set; }
    
    /// <summary>
    /// Set only on a frame that raises InputDown, so it holds the screen point and time of the
    /// latest press.
    /// </summary>
    public Vector2 DragStartPosition { get; private set; }
    public float DragStartTime { get; private set; }
    
    public static GameObject LastHovered { get; private set; }
    
    /// <summary>
    /// Newest press first, since _ProcessInput inserts at index 0; cleared on level load and pruned
    /// each frame.
    /// </summary>
    public static List<InputInfo> RecentInput { get; private set; }
    /// <summary>
    /// One-shot switch: the next InputUp that reaches the messaging step is dropped and the switch
    /// resets to false.
    /// </summary>
    public static bool DiscardNextInputUp { get; set; }
    
    /// <summary>
    /// Bit flags that can be OR-ed into one phase mask; for example a replayed click passes
    /// InputDown | InputUp = 5, and a mouse press frame yields 1 | 2 = 3.
    /// </summary>
    public const int InputDown = 1;
    public const int InputDrag = 2;
    public const int InputUp = 4;
    
    public static bool MirrorTouchscreenOffset { get; set; }
    public static Vector2 TouchscreenOffset { get; set; }
    public static Vector2 AdjustedTouchscreenOffset
    {
        get
        {
            // With mirroring on, an offset of (3, 4) comes back as (-3, 4); only x is flipped.
            if(MirrorTouchscreenOffset)
                return new Vector2(-TouchscreenOffset.x, TouchscreenOffset.y);
            return TouchscreenOffset;
        }
    }
    
    public static bool EnableDebugAutofire { get; set; }
    
    /// <summary>
    /// Only one interloper is held at a time; registering another replaces it and passing null
    /// removes it.
    /// </summary>
    protected static IInputInterloper m_interloper;
    
    protected static HybridInput m_instance;
    
    //A HashSet should give higher performance than a list for large collections due to its O(1) Contains method
    protected static HashSet<IInputListener> m_listeners;
    
    /// <summary>
    /// The default cursor to use if a hit object doesn't specify one.
    /// </summary>
    [SerializeField] protected CustomCursor m_defaultCursor;
    
    /// <summary>
    /// Register an object to take care of input before everything else.
    /// </summary>
    public static void RegisterInterloper(IInputInterloper newInterloper) { m_interloper = newInterloper; }
    
    /// <summary>
    /// The set is created in Awake, so adding or removing before that runs has no set to work on;
    /// adding the same listener twice keeps a single entry.
    /// </summary>
    public static void AddListener(IInputListener newListener) { m_listeners.Add(newListener); }
    public static void RemoveListener(IInputListener listener) { m_listeners.Remove(listener); }
    
    /// <summary>
    /// "Manually" process an input -- presumably from an interloper script.
    /// </summary>
    public static void ProcessInput(int flags, Vector2 screenPosition, ICollection<Camera> cameras = null)
    {
        // Runs through the stored instance, so Awake must have run first; the default is the same
        // camera list Update uses.
        if(cameras == null)
            cameras = CameraManager.InputCameras;
        m_instance._ProcessInput(flags, screenPosition, cameras);
    }
    
    /// <summary>
    /// Get the input point on the camera's near clip plane.
    /// </summary>
    public static Vector3 GetInputPosition(Camera cam)
    {
        // Viewport x and y with z set to a world distance from the camera, so the result lies on
        // the near clip plane.
        Vector3 vec = GetInputViewportCoords(cam);
        vec.z = cam.nearClipPlane;
        return cam.ViewportToWorldPoint(vec);
    }
    
    /// <summary>
    /// Same as above, but the point lies dist world units in front of the camera.
    /// </summary>
    public static Vector3 GetInputPosition(Camera cam, float dist)
    {
        Vector3 vec = GetInputViewportCoords(cam);
        vec.z = dist;
        return cam.ViewportToWorldPoint(vec);
    }
    
    /// <summary>
    /// Uses the straight-line distance from camera to object as depth, which puts the point on the
    /// object's depth only when the object lies near the view axis.
    /// </summary>
    public static Vector3 GetInputPosition(Camera cam, GameObject obj)
    {
        Vector3 vec = GetInputViewportCoords(cam);
        vec.z = Vector3.Distance(cam.transform.position, obj.transform.position);
        return cam.ViewportToWorldPoint(vec);
    }
    
    /// <summary>
    /// Built from viewport coords so that cameras drawing into a texture get the ray for the point
    /// inside that texture.
    /// </summary>
    public static Ray GetInputRay(Camera cam)
    {
        return cam.ViewportPointToRay(GetInputViewportCoords(cam));
    }
    
    public static Vector2 GetInputViewportCoords(Camera cam)
    {
        // A camera that draws to the screen converts the stored screen position directly; a camera
        // that draws into a texture asks the Zoomup renderer for that texture where the input
        // falls in its viewport.
        if(cam.targetTexture == null)
            return cam.ScreenToViewportPoint(LastInputPosition);
        else
            return Zoomup.GetRenderer(cam.targetTexture).GetInputViewportCoords();
    }

	/// <summary>
	/// Transforms a point in one camera into where it would be in another camera, at the same depth.
	/// </summary>
	public static Vector3 TransformWorldPoint(Vector3 point, Camera fromCam, Camera toCam)
	{
		// The z of a viewport point is the depth in world units, which the Vector2 transform below
		// discards, so it is saved here and put back.
		Vector3 viewportPoint = fromCam.WorldToViewportPoint(point);
		Vector3 toViewportPoint = TransformViewportPoint(viewportPoint, fromCam, toCam);
		toViewportPoint.z = viewportPoint.z;
		return toCam.ViewportToWorldPoint(toViewportPoint);
	}
        
    /// <summary>
    /// Walks from fromCam up through each camera whose texture is shown by another camera,
    /// re-expressing the point in the drawing camera's viewport, until it reaches a camera with no
    /// target texture. If toCam renders to a texture, the point is first mapped into that texture's
    /// drawing camera by recursion and then converted down into toCam's viewport.
    /// </summary>
    public static Vector2 TransformViewportPoint (Vector2 point, Camera fromCam, Camera toCam)
	{
		while(fromCam.targetTexture != null)
		{
			Zoomup renderer = Zoomup.GetRenderer(fromCam.targetTexture);
			point = renderer.ZoomupViewportToDrawerViewportPoint(point);
			fromCam = renderer.InCamera;
		}

		// The recursion climbs toCam's chain one level at a time, and the conversions are applied
		// on the way back out.
		if(toCam.targetTexture != null)
		{
			Zoomup renderer = Zoomup.GetRenderer(toCam.targetTexture);
			return renderer.DrawerViewportToZoomupViewportPoint(TransformViewportPoint(point, fromCam, renderer.InCamera));
		}

		return point;
	}
	
    /// <summary>
    /// Presses from the previous scene are forgotten so they cannot affect checks in the new one.
    /// </summary>
    protected void OnLevelWasLoaded(int index)
    {
        RecentInput.Clear();
    }
    
    /// <summary>
    /// Sets up the shared state that the static accessors and ProcessInput depend on; the last
    /// instance to wake becomes the one used.
    /// </summary>
    new protected void Awake()
    {
        m_instance = this;
        RecentInput = new List<InputInfo>();
        m_listeners = new HashSet<IInputListener>();
    }
    
    new protected void Update()
    {
        // Keeps RecentInput to presses from the last 15 seconds, measured against Time.time.
        RecentInput.RemoveAll(info => Time.time - info.time > 15);
        
        bool mouseJustDown = Input.GetMouseButtonDown(0);
        bool mouseDown = Input.GetMouseButton(0);
        bool mouseUp = Input.GetMouseButtonUp(0);
        
        bool touchJustDown = false;
        bool touchDown = false;
        bool touchUp = false;
        bool useTouch = false;
        bool extraTouches = false;
        
        // GetKey is true on every held frame, so holding Shift raises InputDown each frame and
        // holding Ctrl raises InputUp each frame.
        bool debugDown = EnableDebugAutofire && (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift));
        bool debugUp = EnableDebugAutofire && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl));
        
        // Any active touch overrides the mouse for both phase and position, and only the first
        // touch is read.
        if(Input.touchCount > 0)
        {
            touchJustDown = (Input.GetTouch(0).phase == TouchPhase.Began);
            touchDown = (Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(0).phase == TouchPhase.Moved);
            touchUp = (Input.GetTouch(0).phase == TouchPhase.Canceled || Input.GetTouch(0).phase == TouchPhase.Ended);
            useTouch = true;
        }
        
        extraTouches = (Input.touchCount > 1);
        
        // The mouse position is used whenever there is no touch, even if no button is down, so
        // hovering still raycasts each frame.
        Vector2 screenPosition = useTouch ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
        
        int phaseFlags = 0;
        // On the first mouse frame GetMouseButton is also true, so the mask is Down | Drag = 3; a
        // touch in its Began phase is neither Stationary nor Moved, so it gives Down alone.
        if(mouseJustDown || touchJustDown || debugDown)
        {
            phaseFlags |= HybridInput.InputDown;
            DragStartPosition = screenPosition;
            DragStartTime = Time.time;
            Dragging = true;
        }
        if(mouseDown || touchDown)
        {
            phaseFlags |= HybridInput.InputDrag;
        }
        if(mouseUp || touchUp || debugUp)
        {
            phaseFlags |= HybridInput.InputUp;
            Dragging = false;
        }
        
        // A second finger cancels the drag state, though the phase flags for the first finger are
        // still sent.
        if(extraTouches)
        {
            Dragging = false;
        }
        
        // Stored before processing so GetInputViewportCoords and the other static helpers see this
        // frame's point.
        LastInputPosition = screenPosition;

        _ProcessInput(phaseFlags, screenPosition, CameraManager.InputCameras);
    }
    
    /// <summary>
    /// Runs every frame, even with no phase flags, so hover and cursor state stay current.
    /// </summary>
    protected void _ProcessInput(int phaseFlags, Vector2 inputPosition, ICollection<Camera> cameras)
    {
        // With no cameras nothing is raycast, and the hover, cursor and time state keep their
        // previous values.
        if(cameras.Count == 0)
        {
            Debug.LogWarning("No input cameras");
            return;
        }

        GameObject hitObject = null;
        RaycastHit hitInfo;
        Vector3 worldPosition = Vector3.zero;
        // Cameras are tried in collection order and the first one whose ray hits anything wins.
        foreach(Camera cam in cameras)
        {
            Ray ray = cam.ScreenPointToRay(inputPosition);

			float rayDistance;
			// A perspective ray that leaves off-axis must be longer to reach the far plane: with a
			// clip span of 100 and a 60° angle to the forward axis, 100 / cos 60° gives 200.
			if(cam.orthographic)
				rayDistance = (cam.farClipPlane - cam.nearClipPlane);
			else
				rayDistance = (cam.farClipPlane - cam.nearClipPlane) / Mathf.Cos(Mathf.Deg2Rad * Vector3.Angle(cam.transform.forward, ray.direction));

            int layerMask = Layer.Mask(cam.gameObject.layer);
            bool hit = Physics.Raycast(ray, out hitInfo, rayDistance, layerMask);

            // Written for every camera tried, so after a miss on all of them it holds the last
            // camera's empty hit.
            LastRaycastHit = hitInfo;

            if(hit)
            {
                hitObject = hitInfo.collider.gameObject;
                worldPosition = hitInfo.point;
            }
            else
            {
                // When no camera hits, the position sent on is the ray origin of the last camera
                // tried.
                worldPosition = ray.origin;
            }

            if(hit)
                break;
        }

        LastHovered = hitObject;

        // A hovered object's own cursor is used if it has one; a null cursor, no cursor component,
        // no hit or suppression all fall back to the default.
        if(hitObject && !CursorManager.IsSuppressed())
        {
            IHasCustomCursor hasCursor = hitObject.GetComponent(typeof(IHasCustomCursor)) as IHasCustomCursor;
            if(hasCursor != null)
                CursorManager.CurrentCursor = ( hasCursor.Cursor ?? m_defaultCursor);
            else
                CursorManager.CurrentCursor = m_defaultCursor;
        }
        else
        {
            CursorManager.CurrentCursor = m_defaultCursor;
        }
        
        // Only frames that carried a phase count as input for LastInputTime; plain hovering does
        // not.
        if(phaseFlags != 0)
            LastInputTime = Time.time;
        
        // An InputTransferrer takes the whole phase mask and ends processing here, so the press is
        // not added to RecentInput and no messages are sent.
        if(hitObject != null)
        {
            InputTransferrer transferrer;
            if((transferrer = hitObject.GetComponent<InputTransferrer>()))
            {
                transferrer.Rethrow(worldPosition, phaseFlags);
                return;
            }
        }
        
        // Phases are handled in down, drag, up order, so one call carrying 5 delivers a full
        // click.
        if((phaseFlags & HybridInput.InputDown) != 0)
        {
            RecentInput.Insert(0, new InputInfo(Time.time, (hitObject != null)));
            MessageTopObject(hitObject, worldPosition, "OnInputDown");
        }
        
        if((phaseFlags & HybridInput.InputDrag) != 0)
        {
            MessageTopObject(hitObject, worldPosition, "OnInputDrag");
        }
        
        if((phaseFlags & HybridInput.InputUp) != 0)
        {
            // The discard applies only to the up phase and is consumed whether or not anything
            // would have received it.
            if(DiscardNextInputUp)
            {
                DiscardNextInputUp = false;
            }
            else
            {
                MessageTopObject(hitObject, worldPosition, "OnInputUp");
            }
        }
    }
    
    /// <summary>
    /// Offers the given message to the interloper first; if it doesn't take it, sends it to the hit object, then the listeners.
    /// </summary>
    protected void MessageTopObject(GameObject topObject, Vector3 worldInputPosition, string message)
    {
        // An interloper that returns true consumes the message, and neither the hit object nor the
        // listeners hear of it.
        if(!TryInterloper(message, worldInputPosition, topObject))
        {
            if(topObject != null)
                topObject.SendMessage(message, worldInputPosition, SendMessageOptions.DontRequireReceiver);
            
            NotifyListeners(message, worldInputPosition, topObject);
        }
    }
    
    /// <summary>
    /// Maps the message name to the matching interloper method; any other name counts as not
    /// handled.
    /// </summary>
    protected bool TryInterloper(string functionName, Vector3 inputPosition, GameObject hitObject)
    {
        if(m_interloper == null)
            return false;

        switch(functionName)
        {
            case "OnInputDown":
                return m_interloper.InputDown(inputPosition, hitObject);
            case "OnInputUp":
                return m_interloper.InputUp(inputPosition, hitObject);
            case "OnInputDrag":
                return m_interloper.InputDrag(inputPosition, hitObject);
            default:
                return false;
        }
    }
    
    /// <summary>
    /// Iterates the live set, so a listener that adds or removes listeners during this call makes
    /// the enumeration throw.
    /// </summary>
    protected void NotifyListeners(string functionName, Vector3 inputPosition, GameObject hitObject)
    {
        foreach(IInputListener listener in m_listeners)
        {
            switch(functionName)
            {
                case "OnInputDown":
                    listener.InputDown(inputPosition, hitObject);
                    break;
                case "OnInputUp":
                    listener.InputUp(inputPosition, hitObject);
                    break;
                case "OnInputDrag":
                    listener.InputDrag(inputPosition, hitObject);
                    break;
            }
        }
    }
    
}
