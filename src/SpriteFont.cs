using UnityEngine;

// A bitmap font asset; FontManager swaps it for the current language's substitute (FontSubstitution) by its name.
public class SpriteFont : ScriptableObject
{
}
