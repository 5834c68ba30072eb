/*
 * One gallery thumbnail slot. Show loads a numbered concept-art texture from Resources and shapes
 * a rounded mesh to it, while Hide and OnDestroy unload the texture again. A press opens
 * ArtGallery's large view for this slot's m_index, which reads the texture back through Texture.
 */
using UnityEngine;

public class ArtGalleryThumbnail : MonoBehaviour
{
    [SerializeField] protected Renderer m_graphic;
    /// <summary>
    /// Slot index passed to ArtGallery.ShowLarge, which looks the thumbnail up by it in its own
    /// array.
    /// </summary>
    [SerializeField] protected int m_index;
    [SerializeField] protected RoundRectMeshMaker m_meshMaker;
    [SerializeField] protected Renderer[] m_auxRenderers;

    protected Texture2D m_texture;

    public Texture2D Texture { get { return m_texture; } }

    void Start()
    {
        Hide();
    }

    public void Show(int index)
    {
        Layer.SetLayerRecursive(gameObject, (int)Layers.Default);
        m_graphic.enabled = true;
        m_texture = Resources.Load("Concept Art/ce concept " + index) as Texture2D;
        m_graphic.material.mainTexture = m_texture;

        if (m_texture != null)
            m_meshMaker.GenerateMesh(Mathf.Min(m_texture.width/4, 200), Mathf.Min(m_texture.height/4,150));
        foreach(Renderer r in m_auxRenderers)
            r.enabled = true;
    }

    public void Hide()
    {
        Layer.SetLayerRecursive(gameObject, (int)Layers.IgnoreRaycast);
        m_graphic.enabled = false;
        if (m_texture)
        {
            Resources.UnloadAsset(m_texture);
            m_texture = null;
        }
        foreach(Renderer r in m_auxRenderers)
            r.enabled = false;
    }
    
    void OnDestroy()
    {
        if (m_texture)
        {
            Resources.UnloadAsset(m_texture);
            m_texture = null;
        }
    }

    void OnInputDown()
    {
        ArtGallery.ShowLarge(m_index);
    }
}
