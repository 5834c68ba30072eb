/*
 * An asset holding, for one default font, the replacement Font, its top padding and a replacement
 * SpriteFont, which FontManager loads by resource path.
 */
using UnityEngine;

public class FontSubstitution : ScriptableObject
{
    [SerializeField] protected Font substituteFont;
    [SerializeField] protected int topPadding;
    [SerializeField] protected SpriteFont substituteSpriteFont;
    
    public Font SubstituteFont { get { return substituteFont; } }
    public int TopPadding { get { return topPadding; } }
    public SpriteFont SubstituteSpriteFont { get { return substituteSpriteFont; } }
}
