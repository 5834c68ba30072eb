using UnityEngine;

/// <summary>
/// A tagged text element. Used by LocalText to localize the tagged text.
/// </summary>
public class TaggedText : ScriptableObject
{
    /// <summary>
    /// The tag for the text.
    /// Used for localization.
    /// </summary>
    public string tag;

    /// <summary>
    /// The text.
    /// Used if the tag is missing.
    /// </summary>
    public string text;
}
