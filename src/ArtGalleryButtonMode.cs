/// <summary>
/// Three button modes, Next, Prev and Back, valued 0 to 2.
/// </summary>
public enum ArtGalleryButtonMode
{
    Next,
    Prev,
    Back
}
