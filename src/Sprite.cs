/*
 * Renders one textured quad whose UV rectangle and material come from a SpriteUV's atlas, and can
 * build a MeshCollider mesh from triangle fans. Meshes and materials are recycled through static
 * pools shared by every Sprite: GenerateMesh and the collider builder take meshes with
 * ProcureMesh, and the release methods hand them back. Sprite changes go through SetSpriteUV or
 * FadeToSpriteUV, and both end in SyncWithAtlas, which releases the old filter mesh before a new
 * one is generated. A per-instance id counter lets a newer change cancel a running fade, because
 * the fade coroutine compares its saved id after each yield.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Sprite is a 'flattened' component.  It is an artistic design imported as a 2D plane, that can be attached to an entity.
/// </summary>
[AddComponentMenu("Rendering/Sprite")]
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
[ExecuteInEditMode]
public class Sprite
    : MonoBehaviour
{
    /// <summary>
    /// Capacity of the static mesh pool shared by all Sprite instances; once it is full, the next
    /// release trims it (see ReleaseMesh).
    /// </summary>
    protected const int kMeshPoolCapacity = 4 * 40; // 4 per sprite; expect <= 40 sprites per profile
    protected const int kMaterialPoolCapacity = 4 * 40; // technically one material should be enough, but the art is currently design by having multiple materials active
    /// <summary>
    /// Fraction of a full pool that survives a trim: with 160 slots, 80 are kept and the rest are
    /// destroyed.
    /// </summary>
    protected const float kPoolClearRollover = 0.5f;

    /// <summary>
    /// Stacks of unused meshes and materials; the size fields are the stack tops, so entries at
    /// index size and above are empty or stale.
    /// </summary>
    protected static Mesh[] m_meshPool = new Mesh[kMeshPoolCapacity];
    protected static Material[] m_materialPool = new Material[kMaterialPoolCapacity];
    protected static int m_meshPoolSize;
    protected static int m_materialPoolSize;

    /// <summary>
    /// Zero means not yet computed; it is filled lazily from the SpriteMaterial enum.
    /// </summary>
    protected static int m_shaderCount;
    /// <summary>
    /// Indexed by the integer value of SpriteMaterial, so the order must match the enum;
    /// m_fadeShaderNames uses the same order.
    /// </summary>
    protected static string[] m_shaderNames = new string[]
    {
        "Sprite/Solid",
        "Sprite/Alpha Blended",
        "Sprite/Premultiplied Alpha",
        "Sprite/Additive",
        "Sprite/Multiplicative",
        "Sprite/Alpha Mask/Mask Solid",
        "Sprite/Alpha Mask/Mask Additive",
        "Sprite/Alpha Mask/Masked Additive",
        "Sprite/Alpha Mask/Masked Alpha Blended"
    };
    protected static string[] m_fadeShaderNames = new string[]
    {
        "Sprite/Crossfade Solid",
        "Sprite/Crossfade Alpha Blended",
        "Sprite/Crossfade Premultiplied Alpha",
        "Sprite/Crossfade Additive",
        "Sprite/Crossfade Multiplicative",
        "Sprite/Alpha Mask/Crossfade Mask Solid",
        "Sprite/Alpha Mask/Crossfade Mask Additive",
        "Sprite/Alpha Mask/Crossfade Masked Additive",
        "Sprite/Alpha Mask/Crossfade Masked Alpha Blended"
    };
    /// <summary>
    /// Lazy shader caches, sized by ShaderCount and filled per index by Shader.Find on first use.
    /// </summary>
    protected static Shader[] m_shaders;
    protected static Shader[] m_fadeShaders;
    /// <summary>
    /// Bumped by every sprite change; a running fade compares its saved id with this after each
    /// yield and stops if they differ.
    /// </summary>
    protected int m_currentCoroutineId = 0;
    public SpriteUV m_spriteUV;
    public SpriteMaterial m_material;
    /// <summary>
    /// UV rectangle currently shown; it is reset to the full 0..1 square when there is no SpriteUV.
    /// </summary>
    [HideInInspector]
    public Rect m_uv = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
    /// <summary>
    /// Fractions of the sprite's size trimmed from each edge, applied to both vertex positions and
    /// UVs; e.g. left 0.1 on a sprite 20 wide moves the left edge from -10 to -8.
    /// </summary>
    [HideInInspector]
    public float m_leftBorder, m_rightBorder, m_topBorder, m_bottomBorder;
    [HideInInspector]
    public TriangleFan[] m_collisionPolygons = new TriangleFan[0];
    /// <summary>
    /// Cached component lookups; the Cached flags let a null result be cached too, so GetComponent
    /// runs once per component.
    /// </summary>
    protected MeshFilter m_meshFilter;
    protected MeshCollider m_meshCollider;
    protected bool m_filterCached;
    protected bool m_colliderCached;
    /// <summary>
    /// Set once a sync has run; Awake skips syncs already done, and the release methods treat
    /// meshes found before the first sync as possibly saved with the scene.
    /// </summary>
    protected bool m_atlasSyncDone;
    protected bool m_colliderSyncDone;

    /// <summary>
    /// Returns a mesh to the pool. When the pool is full, it destroys the upper slots plus the
    /// incoming mesh and shrinks the size to the kept count: with 160 slots, slots 80 to 159 are
    /// destroyed and the size becomes 80.
    /// </summary>
    protected static void ReleaseMesh(Mesh mesh)
    {
        if (mesh == null)
        {
            Debug.LogWarning("Tried to release null mesh");
            return;
        }

        if (m_meshPoolSize == m_meshPool.Length)
        {
            Debug.Log("Clearing mesh pool");
            int countToClear = (int)(m_meshPoolSize * kPoolClearRollover);
            for (int i = countToClear; i < m_meshPool.Length; ++i)
            {
                Destroy(m_meshPool[i]);
                m_meshPool[i] = null;
            }
            Destroy(mesh);
            m_meshPoolSize = countToClear;
        }
        else
        {
            m_meshPool[m_meshPoolSize++] = mesh;
        }
    }

    /// <summary>
    /// Pops the most recently released mesh, or creates a new one when the pool is empty; callers
    /// clear and refill it before use.
    /// </summary>
    protected static Mesh ProcureMesh()
    {
        if (m_meshPoolSize > 0)
        {
            return m_meshPool[--m_meshPoolSize];
        }
        else
        {
            return new Mesh();
        }
    }

    /// <summary>
    /// Same push-and-trim scheme as ReleaseMesh, applied to the material pool.
    /// </summary>
    protected static void ReleaseMaterial(Material material)
    {
        if (material == null)
        {
            Debug.LogWarning("Tried to relase null material");
        }

        if (m_materialPoolSize == m_materialPool.Length)
        {
            int countToClear = (int)(m_materialPoolSize * kPoolClearRollover);
            for (int i = countToClear; i < m_materialPool.Length; ++i)
            {
                Destroy(m_materialPool[i]);
                m_materialPool[i] = null;
            }
            Destroy(material);
            m_materialPoolSize = countToClear;
        }
        else
        {
            m_materialPool[m_materialPoolSize++] = material;
        }
    }

    /// <summary>
    /// A pooled material only has its shader swapped here and is not otherwise reset, so callers
    /// set every property they rely on.
    /// </summary>
    protected static Material ProcureMaterial(Shader s)
    {
        if (m_materialPoolSize > 0)
        {
            m_materialPool[--m_materialPoolSize].shader = s;
            return m_materialPool[m_materialPoolSize];
        }
        else
        {
            return new Material(s);
        }
    }

    /// <summary>
    /// Counts the SpriteMaterial enum values once; both shader name arrays are indexed by those
    /// values.
    /// </summary>
    public static int ShaderCount
    {
        get
        {
            if (m_shaderCount==0)
            {
                m_shaderCount = System.Enum.GetValues(typeof(SpriteMaterial)).Length;
            }
            return m_shaderCount;
        }
    }

    /// <summary>
    /// Caches the shader for a material mode; the enum's integer value indexes both the cache and
    /// m_shaderNames.
    /// </summary>
    public static Shader GetShaderForMaterial(SpriteMaterial material)
    {
        if (m_shaders==null)
        {
            m_shaders = new Shader[ShaderCount];
        }
        int materialIndex = (int)material;
        if (m_shaders[materialIndex]==null)
        {
            m_shaders[materialIndex] = Shader.Find(m_shaderNames[materialIndex]);
        }
        return m_shaders[materialIndex];
    }

    /// <summary>
    /// Same lookup as GetShaderForMaterial, but for the crossfade variants that _FadeToSpriteUV
    /// uses.
    /// </summary>
    public static Shader GetFadeShaderForMaterial(SpriteMaterial material)
    {
        if (m_fadeShaders==null)
        {
            m_fadeShaders = new Shader[ShaderCount];
        }
        int materialIndex = (int)material;
        if (m_fadeShaders[materialIndex]==null)
        {
            m_fadeShaders[materialIndex] = Shader.Find(m_fadeShaderNames[materialIndex]);
        }
        return m_fadeShaders[materialIndex];
    }

    /// <summary>
    /// Any coroutine holding the previous id sees the mismatch at its next check and ends.
    /// </summary>
    protected int GetNewCoroutineID()
    {
        return ++m_currentCoroutineId;
    }

    protected int CurrentCoroutineID
    {
        get
        {
            return m_currentCoroutineId;
        }
    }

    public SpriteUV GetSpriteUV()
    {
        return m_spriteUV;
    }

    public MeshFilter GetMeshFilter()
    {
        if (!m_filterCached)
        {
            m_meshFilter = GetComponent<MeshFilter>();
            m_filterCached = true;
        }
        return m_meshFilter;
    }

    public MeshCollider GetMeshCollider()
    {
        if (!m_colliderCached)
        {
            m_meshCollider = GetComponent<MeshCollider>();
            m_colliderCached = true;
        }
        return m_meshCollider;
    }

    public SpriteMaterial SpriteMaterial { get { return m_material; } set { m_material = value; } }

    /// <summary>
    /// Snaps the world position per axis: where the sprite's size is even, the coordinate rounds to
    /// an integer; where it is odd, it moves to the nearest half-integer. Example: odd width, x =
    /// 3.2 rounds to 3, which is below 3.2, so x becomes 3.5; x = 3.7 rounds to 4, so x also
    /// becomes 3.5.
    /// </summary>
    public void AlignToScreen()
    {
        if (!m_spriteUV)
        {
            return;
        }
        bool[] evenSize = new bool[] { m_spriteUV.size.x % 2 == 0 , m_spriteUV.size.y % 2 == 0 };
        Vector3 position = transform.position;
        for (int i = 0; i < 2; ++i)
        {
            float rounded = Mathf.Round(position[i]);
            if (evenSize[i])
            {
                position[i] = rounded;
            }
            else if (rounded < position[i])
            {
                position[i] = rounded + 0.5f;
            }
            else
            {
                position[i] = rounded - 0.5f;
            }
        }
        transform.position = position;
    }

    /// <summary>
    /// Appends a fan whose first point is the given centre and returns its index; the collider mesh
    /// is not rebuilt until SyncWithCollisionPolygon runs.
    /// </summary>
    public int AddCollisionPolygon(Vector2 centre)
    {
        System.Array.Resize<TriangleFan>(ref m_collisionPolygons, m_collisionPolygons.Length + 1);
        int index = m_collisionPolygons.Length - 1;
        m_collisionPolygons[index] = new TriangleFan();
        m_collisionPolygons[index].AddPoint(centre);
        return index;
    }

    /// <summary>
    /// The collider mesh keeps the removed fan until the next collision sync.
    /// </summary>
    public void RemoveCollisionPolygon(int index)
    {
        m_collisionPolygons = m_collisionPolygons.RemoveAt(index) as TriangleFan[];
    }

    public void Sync()
    {
        SyncWithAtlas();
        SyncWithCollisionPolygon();
    }

    /// <summary>
    /// Builds meshes only if this instance has not synced yet, so a sync that ran before Awake is
    /// not repeated.
    /// </summary>
    protected void Awake()
    {
        if (!m_atlasSyncDone)
        {
            SyncWithAtlas();
        }
        if (!m_colliderSyncDone)
        {
            SyncWithCollisionPolygon();
        }
    }

    /// <summary>
    /// Taking a new id cancels any fade in progress; that fade returns its pooled material on its
    /// next frame.
    /// </summary>
    public void SetSpriteUV(SpriteUV newSpriteUV)
    {
        m_spriteUV = newSpriteUV;
        GetNewCoroutineID();
        SyncWithAtlas();
    }

    public void SetSpriteUV(SpriteUV newSpriteUV, SpriteMaterial newMaterial)
    {
        m_spriteUV = newSpriteUV;
        m_material = newMaterial;
        GetNewCoroutineID();
        SyncWithAtlas();
    }

    /// <summary>
    /// A coroutine cannot be started on an object that is inactive in the hierarchy, so the change
    /// is applied at once and null is returned.
    /// </summary>
    public Coroutine FadeToSpriteUV(SpriteUV newSpriteUV, float duration)
    {
        if (!gameObject.activeInHierarchy)
        {
            SetSpriteUV(newSpriteUV);
            return null;
        }
        return StartCoroutine(_FadeToSpriteUV(newSpriteUV, duration));
    }

    /// <summary>
    /// When both the old and the new sprite exist, a crossfade shader blends the two atlas textures
    /// on one mesh whose size is lerped each frame. When one side is missing, the existing sprite's
    /// material is tinted so that its colour fades in or out. Both paths stop early if another
    /// change takes a new id, and they end with a SyncWithAtlas that installs the normal material.
    /// </summary>
    protected IEnumerator _FadeToSpriteUV(SpriteUV newSpriteUV, float duration)
    {
        // Makes sure the mesh and material match m_spriteUV before it is read as the old state.
        if (!m_atlasSyncDone)
        {
            SyncWithAtlas();
        }
        // Taking an id here also cancels any earlier fade on this sprite.
        int id = GetNewCoroutineID();
        if (!newSpriteUV && !m_spriteUV)
        {
            yield break;
        }
        else if (duration <= 0)
        {
            SetSpriteUV(newSpriteUV);
            // Yes, stop everything, set, return.
            yield break;
        }
        SpriteUV oldUV = m_spriteUV;
        m_spriteUV = newSpriteUV;
        if (oldUV && m_spriteUV)
        {
            // Fade between the old sprite and the new sprite.
            Material fadeMaterial = ProcureMaterial(GetFadeShaderForMaterial(m_material));
            // _TexA gets the new atlas and _TexB the old one; _Fade is written as 1 - t each
            // frame, so it falls from 1 toward 0 over the duration.
            fadeMaterial.SetTexture("_TexA", m_spriteUV.atlas.texture);
            fadeMaterial.SetTexture("_TexB", oldUV.atlas.texture);
            fadeMaterial.SetFloat("_Fade", 1.0f);
            renderer.sharedMaterial = fadeMaterial;
            // The fresh quad carries the new sprite's coordinates in uv, and the old sprite's
            // coordinates are written into uv2 just after.
            ReleaseFilterMesh();
            m_uv = m_spriteUV.uvs;
            GenerateMesh();
            Vector2[] uv2s = UVsFromSpriteUV(oldUV);
            Mesh mesh = GetMeshFilter().sharedMesh;
            mesh.uv2 = uv2s;
            float startTime = Time.time;
            while (startTime + duration > Time.time)
            {
                // t is the elapsed fraction; e.g. a duration of 0.5 s with 0.2 s elapsed gives t =
                // 0.4, a size 40% of the way to the new size, and _Fade = 0.6.
                float t = (Time.time - startTime) / duration;
                Vector2 size = Vector2.Lerp(oldUV.size, m_spriteUV.size, t);
                // Same corner layout as GenerateMesh, but using the interpolated size.
                mesh.vertices = new Vector3[]
                {
                    new Vector3((-0.5f+m_leftBorder)*size.x, (-0.5f+m_bottomBorder)*size.y, 0.0f),
                    new Vector3((0.5f-m_rightBorder)*size.x, (-0.5f+m_bottomBorder)*size.y, 0.0f),
                    new Vector3((-0.5f+m_leftBorder)*size.x, (0.5f-m_topBorder)*size.y, 0.0f),
                    new Vector3((0.5f-m_rightBorder)*size.x, (0.5f-m_topBorder)*size.y, 0.0f)
                };
                fadeMaterial.SetFloat("_Fade", 1.0f - t);
                yield return 0;
                // Stops if a newer change took the id or the mesh was destroyed, returning the
                // pooled material first.
                if (CurrentCoroutineID != id || mesh==null)
                {
                    ReleaseMaterial(fadeMaterial);
                    yield break;
                }
            }
            ReleaseMaterial(fadeMaterial);
        }
        else
        {
            // Fade between the sprite and no sprite for extra-lazy designers.
            if (!m_spriteUV)
            {
                // Fading out: the old sprite is restored so it stays visible while fading, and it
                // is cleared at the end.
                m_spriteUV = oldUV;
            }
            // A Solid material is switched to AlphaBlended for the fade and switched back
            // afterwards, including when the fade is cancelled.
            bool wasBackground = m_material==global::SpriteMaterial.Solid;
            if (wasBackground)
            {
                m_material = global::SpriteMaterial.AlphaBlended;
            }
            SyncWithAtlas();
            Material tintMaterial = renderer.material;
            float startTime = Time.time;
            while (startTime + duration > Time.time)
            {
                float t = (Time.time - startTime) / duration;
                // Fading in (no old sprite), t rises from 0; fading out, it is flipped so it falls
                // toward 0.
                if (oldUV)
                {
                    t = 1.0f - t;
                }
                Color fadeColor;
                // For PremultipliedAlpha and Multiplicative all four channels scale with t;
                // otherwise only alpha does, with RGB fixed at 0.5. At t = 0.5 that gives (0.25,
                // 0.25, 0.25, 0.25) versus (0.5, 0.5, 0.5, 0.25).
                switch (m_material)
                {
                    case global::SpriteMaterial.PremultipliedAlpha:
                    case global::SpriteMaterial.Multiplicative:
                        fadeColor = Color.white * 0.5f * t;
                        break;
                    default:
                        fadeColor = new Color(0.5f, 0.5f, 0.5f, 0.5f * t);
                        break;
                }
                // Rationale: g.AT.Set[U]V(...) triggers a new Sync[WithAtlas]; however, this changes the ancestors
                // back to what they were before.  renderer.material actually instantiates local versions of shared
                // materials, so you CAN modify these.  Alternatively, alpha blending is a colourable parameter to
                // Sprite shaders...  The latter would be better if I had access to the shader, but I actually
                // want to preserve the non-transparent shaders when they're in the atlas...  To keep it
                // separated, we're using the renderer.material approach here; that instance is destroyed when
                // the fade ends or is interrupted.
                tintMaterial.SetColor("_Color", fadeColor);
                yield return 0;
                if (CurrentCoroutineID != id)
                {
                    Destroy(tintMaterial);
                    if (wasBackground)
                    {
                        m_material = global::SpriteMaterial.Solid;
                    }
                    yield break;
                }
            }
            Destroy(tintMaterial);
            if (wasBackground)
            {
                m_material = global::SpriteMaterial.Solid;
            }
            // A finished fade-out leaves no sprite, so the final SyncWithAtlas clears the material
            // and resets the UVs to the full square.
            if (oldUV)
            {
                m_spriteUV = null;
            }
        }
        SyncWithAtlas();
    }

    /// <summary>
    /// Releasing first pushes the current mesh onto the pool, so GenerateMesh usually pops that
    /// same mesh back.
    /// </summary>
    public void SyncWithAtlas()
    {
        ReleaseFilterMesh();
        SyncWithAtlasNoCleanup();
        // From now on ReleaseFilterMesh pools meshes instead of destroying or dropping them.
        m_atlasSyncDone = true;
    }

    /// <summary>
    /// Without a MeshCollider no mesh is built, but the sync is still marked done.
    /// </summary>
    public void SyncWithCollisionPolygon()
    {
        if (GetMeshCollider())
        {
            ReleaseColliderMesh();
            SyncWithCollisionPolygonNoCleanup();
        }
        m_colliderSyncDone = true;
    }

    /// <summary>
    /// With a SpriteUV, copies its UVs and, if there is a renderer, takes the atlas material for
    /// the current mode and builds a new quad; without one, it shows the full UV square and no
    /// material. It does not release the old mesh, so callers do that first.
    /// </summary>
    protected void SyncWithAtlasNoCleanup()
    {
        if (m_spriteUV)
        {
            m_uv = m_spriteUV.uvs;
            if (renderer)
            {
                renderer.sharedMaterial = m_spriteUV.atlas.GetMaterial(m_material);
                GenerateMesh();
            }
        }
        else
        {
            m_uv = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
            if (renderer)
            {
                renderer.sharedMaterial = null;
            }
        }
    }

    /// <summary>
    /// Before the first sync in play mode, a mesh whose hide flags are not HideAndDontSave may have
    /// been saved with the scene; it is destroyed rather than pooled, and a pool-made mesh at that
    /// stage is dropped. After the first sync, or when not playing, the mesh goes back to the pool.
    /// </summary>
    protected void ReleaseFilterMesh()
    {
        MeshFilter filter = GetMeshFilter();
        if (filter.sharedMesh)
        {
            if (Application.isPlaying && !m_atlasSyncDone)
            {
                if (filter.sharedMesh.hideFlags!=(HideFlags.HideAndDontSave))
                {
                    if (Application.isEditor)
                    {
                        Debug.LogWarning(name+" was using a serialized filter mesh", this);
                    }
                    Destroy(filter.sharedMesh);
                }
            }
            else
            {
                ReleaseMesh(filter.sharedMesh);
            }
            filter.sharedMesh = null;
        }
    }

    /// <summary>
    /// Same rules as ReleaseFilterMesh, applied to the collider's mesh and keyed on
    /// m_colliderSyncDone.
    /// </summary>
    protected void ReleaseColliderMesh()
    {
        MeshCollider collider = GetMeshCollider();
        if (collider && collider.sharedMesh)
        {
            if (Application.isPlaying && !m_colliderSyncDone)
            {
                if (collider.sharedMesh.hideFlags!=(HideFlags.HideAndDontSave))
                {
                    if (Application.isEditor)
                    {
                        Debug.LogWarning(name+" was using a serialized collider mesh", this);
                    }
                    Destroy(collider.sharedMesh);
                }
            }
            else
            {
                ReleaseMesh(collider.sharedMesh);
            }
            collider.sharedMesh = null;
        }
    }

    /// <summary>
    /// Builds a quad centred on the origin, sized by m_spriteUV.size, trimmed by the borders and
    /// facing -Z, with corners in the order bottom-left, bottom-right, top-left, top-right.
    /// m_spriteUV must be set. Example: size (10, 4) with no borders gives corners from (-5, -2) to
    /// (5, 2).
    /// </summary>
    protected void GenerateMesh()
    {
        Vector3[] vertices = new Vector3[]
        {
            new Vector3((-0.5f+m_leftBorder)*m_spriteUV.size.x, (-0.5f+m_bottomBorder)*m_spriteUV.size.y, 0.0f),
            new Vector3((0.5f-m_rightBorder)*m_spriteUV.size.x, (-0.5f+m_bottomBorder)*m_spriteUV.size.y, 0.0f),
            new Vector3((-0.5f+m_leftBorder)*m_spriteUV.size.x, (0.5f-m_topBorder)*m_spriteUV.size.y, 0.0f),
            new Vector3((0.5f-m_rightBorder)*m_spriteUV.size.x, (0.5f-m_topBorder)*m_spriteUV.size.y, 0.0f)
        };
        Vector3[] normals = new Vector3[4];
        for (int i = 0; i < 4; ++i)
        {
            normals[i] = -Vector3.forward;
        }
        Vector2[] uv1s = UVsFromSpriteUV(m_spriteUV);
        int[] triangles = new int[]
        {
            0, 2, 1,
            3, 1, 2,
        };
        Mesh mesh = ProcureMesh();
        // ReleaseFilterMesh relies on this flag to tell pool meshes from meshes saved with the
        // scene.
        mesh.hideFlags = HideFlags.HideAndDontSave;
        // Clearing before assigning vertices keeps triangle indices from a reused mesh from
        // pointing past the new vertex array.
        mesh.Clear(false);
        mesh.name = "Auto-generated sprite";
        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.uv = uv1s;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
        GetMeshFilter().sharedMesh = mesh;
    }

    /// <summary>
    /// Maps each trimmed corner into the sprite's atlas rectangle, in GenerateMesh's corner order.
    /// For a transposed sprite, left is exchanged with bottom and right with top, and corners 1 and
    /// 2 are swapped, so the region is read with its axes exchanged. Example: rect x 0.5, width
    /// 0.25, left border 0.2 gives u = 0.5 + 0.2 * 0.25 = 0.55 for the left corners.
    /// </summary>
    protected Vector2[] UVsFromSpriteUV(SpriteUV spriteUV)
    {
        Vector2[] uv1s;
        float leftBorder = (spriteUV.transposed ? m_bottomBorder : m_leftBorder);
        float rightBorder = (spriteUV.transposed ? m_topBorder : m_rightBorder);
        float bottomBorder = (spriteUV.transposed ? m_leftBorder : m_bottomBorder);
        float topBorder = (spriteUV.transposed ? m_rightBorder : m_topBorder);
        uv1s = new Vector2[]
        {
            new Vector2(spriteUV.uvs.x + leftBorder * spriteUV.uvs.width, spriteUV.uvs.y + bottomBorder * spriteUV.uvs.height),
            new Vector2(spriteUV.uvs.x + spriteUV.uvs.width * (1-rightBorder), spriteUV.uvs.y + bottomBorder * spriteUV.uvs.height), 
            new Vector2(spriteUV.uvs.x + leftBorder * spriteUV.uvs.width, spriteUV.uvs.y + spriteUV.uvs.height * (1-topBorder)),
            new Vector2(spriteUV.uvs.x + spriteUV.uvs.width * (1-rightBorder), spriteUV.uvs.y + spriteUV.uvs.height * (1-topBorder))
        };
        if (spriteUV.transposed)
        {
            Vector2 swap = uv1s[1];
            uv1s[1] = uv1s[2];
            uv1s[2] = swap;
        }
        return uv1s;
    }

    /// <summary>
    /// Builds one collider mesh from all fans: each fan's points are appended in turn, and each fan
    /// is triangulated around its first point. Points are used directly as vertex positions, while
    /// their UVs map the range -0.5..0.5 onto the m_uv rectangle.
    /// </summary>
    protected void SyncWithCollisionPolygonNoCleanup()
    {
        if (!GetMeshCollider())
        {
            return;
        }

        System.Collections.Generic.List<Vector3> vertices = new System.Collections.Generic.List<Vector3>();
        System.Collections.Generic.List<Vector2> uv2s = new System.Collections.Generic.List<Vector2>();
        for (int j = 0; j < m_collisionPolygons.Length; ++j)
        {
            TriangleFan polygon = m_collisionPolygons[j];
            polygon.SortPoints();
            for (int i = 0; i < polygon.points.Length; ++i)
            {
                vertices.Add(polygon.points[i]);
                Vector2 uv = polygon.points[i];
                // Example: point (0.25, -0.5) with m_uv (0.5, 0, 0.25, 0.5) becomes (0.75, 0),
                // then (0.1875, 0), then (0.6875, 0).
                uv += Vector2.one * 0.5f;
                uv = Vector2.Scale(uv, new Vector2(m_uv.width, m_uv.height));
                uv += new Vector2(m_uv.x, m_uv.y);
                uv2s.Add(uv);
            }
        }
        Vector3[] normals = new Vector3[vertices.Count];
        for (int i = 0; i < normals.Length; ++i)
        {
            normals[i] = Vector3.forward;

        }
        // A fan of n points yields n - 1 triangles, pairing the centre with consecutive outer
        // points and wrapping the last back to point 1, hence (vertices - fans) * 3 indices; a
        // centre plus 4 outer points gives 12.
        int[] triangles = new int[(vertices.Count - m_collisionPolygons.Length) * 3];
        // baseIndex is the first vertex of the current fan in the combined list.
        int baseIndex = 0;
        int writeIndex = 0;
        for (int j = 0; j < m_collisionPolygons.Length; ++j)
        {
            TriangleFan polygon = m_collisionPolygons[j];
            for (int i = 1; i < polygon.points.Length; ++i)
            {
                triangles[writeIndex++] = baseIndex;
                triangles[writeIndex++] = baseIndex + i;
                if (i < polygon.points.Length - 1)
                {
                    triangles[writeIndex++] = baseIndex + i + 1;
                }
                else
                {
                    triangles[writeIndex++] = baseIndex + 1;
                }
            }
            baseIndex += polygon.points.Length;
        }
        Mesh mesh = ProcureMesh();
        mesh.Clear(false);
        mesh.hideFlags = HideFlags.HideAndDontSave;
        mesh.name = "Auto-generated collider";
        mesh.vertices = vertices.ToArray();
        mesh.normals = normals;
        mesh.uv = uv2s.ToArray();
        mesh.triangles = triangles;
        GetMeshCollider().sharedMesh = mesh;
    }

    /// <summary>
    /// Hands both generated meshes back under the release methods' rules when the component is
    /// destroyed.
    /// </summary>
    protected void OnDestroy()
    {
        ReleaseFilterMesh();
        ReleaseColliderMesh();
    }
}
