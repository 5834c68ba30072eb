/*
 * Forwards an input release to ArtGallery navigation, picking next, previous or back from the
 * serialized mode; any other mode does nothing.
 */
using UnityEngine;

public class ArtGalleryButton : MonoBehaviour
{
    [SerializeField] protected ArtGalleryButtonMode m_mode;
    
    void OnInputUp()
    {
        if (m_mode == ArtGalleryButtonMode.Next)
        {
            ArtGallery.Next();
        }
        if (m_mode == ArtGalleryButtonMode.Prev)
        {
            ArtGallery.Prev();
        }
        if (m_mode == ArtGalleryButtonMode.Back)
        {
            ArtGallery.Back();
        }
    }
}
