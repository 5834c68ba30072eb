/*
 * Shows a zoomed-in view: a second camera renders into a render texture that is drawn on a quad
 * inside a window, and the window grows from an origin transform to a point near the centre of the
 * main camera's view. Open and Close are coroutines that drive OpenParam between 0 and 1 and
 * switch the hierarchy under m_root between active and inactive zoomup layers. LateUpdate turns
 * OpenParam into the window's position and scale each frame. A static table maps each generated
 * render texture back to its Zoomup, Current names the fully open instance, and two helpers
 * convert viewport points between the main camera and the zoomed view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This MUST be executed in edit mode to ensure the render texture is assigned since in the editor,
/// textures are saved in a cache which is WAYYYYY too big and which holds onto memory, which
/// is crappy.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu( "Zoomup/Zoomup" )]
public class Zoomup : MonoBehaviour
{
    [SerializeField] protected GameObject m_blocker = null;
    [SerializeField] protected GameObject m_root = null;
    [SerializeField] protected Camera m_zoomupCamera = null;
    [SerializeField] protected Camera m_inCamera = null;

    [SerializeField] protected GameObject m_window = null;
    [SerializeField] protected GameObject m_renderer = null;
    [SerializeField] protected Transform m_origin = null;
    [SerializeField] protected Vector2 m_openOffset;
    [SerializeField] protected float m_zoomTime = 0.5f;

    protected Material m_renderMaterial = null;
    protected RenderTexture m_renderTexture = null;

    protected float m_openParam = 0.0f;
    protected bool m_transitioning = false;
    protected bool m_rendering = false;

    public delegate void ZoomupEventHandler();
    public static event ZoomupEventHandler OnZoomupOpened;
    public static event ZoomupEventHandler OnZoomupClosed;

    /// <summary>
    /// Only textures created in ValidateRenderTexture are registered here, and OnDestroy removes
    /// them. GetRenderer indexes the table directly, so a texture that is not in it throws
    /// KeyNotFoundException.
    /// </summary>
    private static Dictionary< RenderTexture, Zoomup > m_drawers
        = new Dictionary< RenderTexture, Zoomup >();

    /// <summary>
    /// Set when an Open finishes and cleared as soon as a Close starts, so it is null for the whole
    /// closing transition.
    /// </summary>
    public static Zoomup Current { get; private set; }

    public static Zoomup GetRenderer( RenderTexture tex )
    {
        return m_drawers[ tex ];
    }

    public bool Transitioning
    {
        get { return m_transitioning; }
    }

    public float ZoomTime
    {
        get { return m_zoomTime; }
        set { m_zoomTime = value; }
    }

    public GameObject Root
    {
        get { return m_root; }
        set { m_root = value; }
    }

    public float OpenParam
    {
        get { return m_openParam; }
        // Clamped to 0..1: assigning 1.3 stores 1, and -0.2 stores 0. UpdateDisplay treats exactly
        // 0 as closed.
        set { m_openParam = Mathf.Clamp01( value ); }
    }

    public Transform Origin
    {
        get { return m_origin; }
        set { m_origin = value; }
    }

    public Camera InCamera
    {
        get { return m_inCamera; }
        set { m_inCamera = value; }
    }

    public Camera ZoomupCamera
    {
        get { return m_zoomupCamera; }
        set { m_zoomupCamera = value; }
    }

    protected bool Rendering
    {
        get { return m_rendering; }
        set
        {
            // The zoomup camera and every MeshRenderer under the window are switched together, so
            // nothing is rendered into the texture or drawn while this is off.
            m_zoomupCamera.enabled = value;
            m_rendering = value;

            foreach ( MeshRenderer renderer in m_window.GetComponentsInChildren< MeshRenderer >() )
                renderer.enabled = value;
        }
    }

    public Coroutine Open()
    {
        return StartCoroutine( _Open() );
    }

    public Coroutine Close()
    {
        return StartCoroutine( _Close() );
    }

    public Vector2 GetInputViewportCoords()
    {
        return DrawerViewportToZoomupViewportPoint( HybridInput.GetInputViewportCoords( m_inCamera ) );
    }

    public virtual Vector2 ZoomupViewportToDrawerViewportPoint( Vector2 point )
    {
        // The quad's local space spans -0.5..0.5. Zoomup viewport (0.5, 0.5) therefore becomes the
        // quad's centre, and (1, 1) becomes local (0.5, 0.5), before the point is projected
        // through the main camera.
        Vector3 localPoint   = point - new Vector2( 0.5f, 0.5f );
        Vector3 worldPoint   = m_renderer.transform.TransformPoint( localPoint );
        Vector2 viewportCoor = m_inCamera.WorldToViewportPoint( worldPoint );

        return viewportCoor;
    }

    public virtual Vector2 DrawerViewportToZoomupViewportPoint( Vector2 point )
    {
        Ray ray = m_inCamera.ViewportPointToRay( point );

        // If colliding with the renderer, we're done
        RaycastHit hit;

        // A hit on the quad's own collider gives a texture coordinate, which is already the zoomed
        // view's viewport point. Collider.Raycast tests only this collider, whatever the
        // renderer's layer.
        if ( m_renderer.GetComponent< MeshCollider >().Raycast( ray, out hit, Mathf.Infinity ) )
            return hit.textureCoord;

        // Get collision with drawer plane.
        // This is needed for finger position on z < 0.
        Plane rendererPlane = new Plane( m_renderer.transform.forward, m_renderer.transform.position );
        float dist;
        rendererPlane.Raycast( ray, out dist );

        // Adding 0.5 undoes the centring used in ZoomupViewportToDrawerViewportPoint. Points off
        // the quad give values outside 0..1; for example, local x 0.7 becomes 1.2.
        Vector3 localHit = m_renderer.transform.InverseTransformPoint( ray.origin + ray.direction * dist );

        return ( Vector2 )localHit + new Vector2( 0.5f, 0.5f );
    }

    protected void Awake()
    {
        ValidateRenderTexture();

        if ( Application.isPlaying )
        {
            m_blocker.layer = ( int )Layers.IgnoreRaycast;
            m_renderer.layer = ( int )Layers.IgnoreRaycast;

            m_zoomupCamera.enabled = false;

            // Setting Rendering to false also turns off the window's renderers. Moving the
            // hierarchy to inactive layers makes the zoomup start fully closed.
            Rendering = false;

            SwitchFromZoomupLayer( m_root );
        }
    }

    protected IEnumerator _Open()
    {
        m_transitioning = true;

        // The hierarchy moves to the zoomup layers before OnZoomupBeganOpening is broadcast, so
        // receivers already see their new layers. The blocker becomes raycastable at once, but the
        // renderer only after the animation ends.
        SwitchToZoomupLayer( m_root );

        m_root.BroadcastMessage( "OnZoomupBeganOpening", null, SendMessageOptions.DontRequireReceiver );
        
        m_zoomupCamera.enabled = true;
        m_blocker.layer = ( int )Layers.Default;

        float startTime = Time.time, endTime = startTime + m_zoomTime;

        // If m_zoomTime is 0, the loop never runs and no division happens, so OpenParam goes
        // straight to 1. After the loop, OpenParam is set exactly to 1, because the last frame
        // usually stops short of it.
        while ( Time.time < endTime )
        {
            OpenParam = Mathfx.SmoothStep01( ( Time.time - startTime ) / m_zoomTime );
            yield return 0;
        }

        OpenParam = 1.0f;
        m_renderer.layer = ( int )Layers.Default;
        
        Current = this;
        
        m_root.BroadcastMessage( "OnZoomupFinishedOpening", null, SendMessageOptions.DontRequireReceiver );

        if ( OnZoomupOpened != null )
            OnZoomupOpened();

        m_transitioning = false;
    }

    protected IEnumerator _Close()
    {
        m_transitioning = true;
        
        // Close runs Open's steps in reverse order: Current and the renderer's raycast layer are
        // dropped first, and the blocker, camera and layers are changed only after the window has
        // shrunk to OpenParam 0.
        Current = null;
        
        m_renderer.layer = ( int )Layers.IgnoreRaycast;

        float startTime = Time.time, endTime = startTime + m_zoomTime;

        while ( Time.time < endTime )
        {
            OpenParam = 1.0f - Mathfx.SmoothStep01( ( Time.time - startTime ) / m_zoomTime );
            yield return 0;
        }

        OpenParam = 0.0f;
        m_blocker.layer = ( int )Layers.IgnoreRaycast;

        m_zoomupCamera.enabled = false;

        SwitchFromZoomupLayer( m_root );

        m_root.BroadcastMessage( "OnZoomupFinishedClosing", null, SendMessageOptions.DontRequireReceiver );

        if ( OnZoomupClosed != null )
            OnZoomupClosed();

        m_transitioning = false;
    }

    protected void SwitchToZoomupLayer( GameObject parent )
    {
        // Objects on Default, Zoomup or InactiveZoomup move to Zoomup, and any other layer becomes
        // ZoomupIgnore. SwitchFromZoomupLayer maps these to InactiveZoomup and
        // InactiveZoomupIgnore, so the two groups stay apart across repeated open and close
        // cycles. The recursion covers every descendant.
        if ( parent.layer == ( int )Layers.Default ||
             parent.layer == ( int )Layers.Zoomup ||
             parent.layer == ( int )Layers.InactiveZoomup )
        {
            parent.layer = ( int )Layers.Zoomup;
        }
        else
            parent.gameObject.layer = ( int )Layers.ZoomupIgnore;

        foreach ( Transform child in parent.transform )
            SwitchToZoomupLayer( child.gameObject );
    }

    protected void SwitchFromZoomupLayer( GameObject parent )
    {
        if ( parent.layer == ( int )Layers.Default ||
             parent.layer == ( int )Layers.Zoomup ||
             parent.layer == ( int )Layers.InactiveZoomup )
        {
            parent.layer = ( int )Layers.InactiveZoomup;
        }
        else
            parent.layer = ( int )Layers.InactiveZoomupIgnore;

        foreach ( Transform child in parent.transform )
            SwitchFromZoomupLayer( child.gameObject );
    }

    protected void LateUpdate()
    {
        UpdateDisplay();
    }

    protected void UpdateDisplay()
    {
        // Exactly 0 means closed: rendering is switched off once and the window is left where it
        // is. Any positive value switches rendering back on before the window is positioned.
        if ( OpenParam == 0.0f )
        {
            if ( Rendering )
                Rendering = false;

            return;
        }
        else if ( !Rendering && OpenParam > 0.0f )
            Rendering = true;

        Vector3 openPosition   = m_inCamera.ViewportToWorldPoint( new Vector2( 0.5f, 0.5f ) + m_openOffset ),
                closedPosition = m_origin.position;
        float   closedSize     = m_inCamera.orthographicSize * 2.0f;

        // The full scale is the main camera's view height in world units divided by
        // Screenx.NormalWorld.height. For example, an orthographicSize of 5 gives closedSize 10,
        // and with a height of 10, size is 1.
        float size = closedSize / Screenx.NormalWorld.height;

        // Clear the z positions to use the window's (which should ideally be flat on the same plane)
        openPosition.z   = m_window.transform.position.z;
        closedPosition.z = m_window.transform.position.z;

        // Position and scale interpolate together. At OpenParam 0.5 the window sits halfway from
        // m_origin to the open point, at half its full scale.
        m_window.transform.position      = Vector3.Lerp( closedPosition, openPosition,    OpenParam );
        m_window.transform.localScale    = Vector3.Lerp( new Vector3( 0, 0, 1 ),
                                                         new Vector3( size, size, 1 ), OpenParam );
    }

    [ContextMenu( "Validate RenderTexture" )]
    protected void ValidateRenderTexture()
    {
        if ( m_zoomupCamera )
        {
            // Make sure there is a render texture
            if ( m_zoomupCamera.targetTexture == null )
            {
                // Texture size is the quad's local scale truncated to int, so a scale of 256.7 by
                // 128.2 gives 256 by 128, with a 24-bit depth buffer. The texture is only created
                // when the camera has no target, so a texture assigned beforehand is neither
                // registered in m_drawers nor destroyed in OnDestroy.
                RenderTexture tex = new RenderTexture( 
                    ( int )m_renderer.transform.localScale.x,
                    ( int )m_renderer.transform.localScale.y, 24, RenderTextureFormat.Default );
                
                // HideAndDontSave keeps the generated texture out of saved scenes and out of the
                // editor hierarchy.
                tex.hideFlags = HideFlags.HideAndDontSave;
                tex.name = m_zoomupCamera.name + " RenderTexture";
                m_zoomupCamera.targetTexture = tex;

                m_renderTexture = tex;
                m_drawers[ tex ] = this;
            }

            // Make sure there is a material on the quad (renderer) to render with
            if ( m_renderer )
            {
                Renderer renderRend = m_renderer.renderer;

                // Any material without HideAndDontSave is replaced, so a saved material is swapped
                // for a generated one. A previously generated material is kept and not rebuilt on
                // later calls. The tint white * 0.5 is (0.5, 0.5, 0.5, 0.5).
                if ( renderRend.sharedMaterial == null || renderRend.sharedMaterial.hideFlags != HideFlags.HideAndDontSave )
                {
                    renderRend.sharedMaterial = new Material( Shader.Find( "Sprite/Solid" ) );
                    renderRend.sharedMaterial.name = m_zoomupCamera.name + " Material";
                    renderRend.sharedMaterial.mainTexture = m_zoomupCamera.targetTexture;
                    renderRend.sharedMaterial.color = Color.white * 0.5f;
                    renderRend.sharedMaterial.hideFlags = HideFlags.HideAndDontSave;

                    m_renderMaterial = renderRend.sharedMaterial;
                }
            }
        }
    }

    protected void OnDestroy()
    {
        // Destroy is used while playing and DestroyImmediate in the editor, where Destroy cannot
        // be used. Only the material and texture this instance generated are released.
        if ( Application.isPlaying )
        {
            if ( m_renderMaterial )
                Destroy( m_renderMaterial );

            if ( m_renderTexture )
            {
                m_drawers.Remove( m_renderTexture );

                Destroy( m_renderTexture );
            }
        }
        else
        {
            if ( m_renderMaterial )
                DestroyImmediate( m_renderMaterial );

            if ( m_renderTexture )
            {
                m_drawers.Remove( m_renderTexture );

                DestroyImmediate( m_renderTexture );
            }
        }
    }
}
