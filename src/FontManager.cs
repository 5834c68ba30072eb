/*
 * Maps default fonts and sprite fonts to per-language substitutes stored as FontSubstitution
 * assets under Resources. Each lookup is cached in static dictionaries keyed by the default
 * reference, including lookups that find no asset. GetSubstituteFont and GetTopPadding share one
 * lazy load per font, and MakeSubstituteStyle combines them to copy a GUIStyle with the swapped
 * font and shifted padding. OnLanguageChanged empties every cache and then notifies registered
 * font users so they fetch again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FontManager
{
    /// <summary>
    /// Maps each default font to its substitute; a null value records that no asset was found, so
    /// the load is not retried until the caches are cleared.
    /// </summary>
    protected static Dictionary<Font, Font> fontMappings = new Dictionary<Font, Font>();
    /// <summary>
    /// Filled together with fontMappings, so both dictionaries hold the same keys.
    /// </summary>
    protected static Dictionary<Font, int> topPaddingMappings = new Dictionary<Font, int>();
    protected static Dictionary<SpriteFont, SpriteFont> spriteFontMappings = new Dictionary<SpriteFont, SpriteFont>();

    /// <summary>
    /// Duplicates are not checked, so a user added twice is notified twice.
    /// </summary>
    protected static List<IFontUser> fontUsers = new List<IFontUser>();

    public const string kLanguageMappingsFolder = "Font Substitutions/";
    public const string kFontResourcesFolder = "Fonts/";

    public static void RegisterFontUser(IFontUser user)
    {
        fontUsers.Add(user);
    }

    // load a custom font and surrounding metadata about how it should be loaded
    protected static void LoadSubstituteFont(Font defaultFont)
    {
        // The path depends on the current language; the cast yields null when the asset is missing
        // or has another type.
        FontSubstitution fontSubstitution = Resources.Load(FontManager.GetResourcePath(defaultFont), typeof (FontSubstitution)) as FontSubstitution;

        Font substitute = null;
        int topPadding = 0;

        if(fontSubstitution)
        {
            substitute = fontSubstitution.SubstituteFont;
            topPadding = fontSubstitution.TopPadding;

            Debug.Log("Found font substitute: " + GetResourcePath(defaultFont));
        }
        
        // Callers add only absent keys, since Dictionary.Add throws on a duplicate; the entry is
        // stored even when no asset exists.
        fontMappings.Add(defaultFont, substitute);
        topPaddingMappings.Add(defaultFont, topPadding);
    }

    public static GUIStyle MakeSubstituteStyle(GUIStyle defaultStyle)
    {
        return MakeSubstituteStyle(defaultStyle, false);
    }

    // Copy the style, but with a substituted font
    public static GUIStyle MakeSubstituteStyle(GUIStyle defaultStyle, bool weirdPadding)
    {
        GUIStyle substituteStyle = new GUIStyle(defaultStyle);
        // A style with no font of its own falls back to the current skin's font, so substitution
        // and padding apply to the font actually drawn.
        Font baseFont = substituteStyle.font ? substituteStyle.font : GUI.skin.font;

        substituteStyle.font = GetSubstituteFont(baseFont);

        // Looked up by the base font, not the substitute, because GetTopPadding rejects fonts that
        // are already substitutes.
        int topPadding = GetTopPadding(baseFont);

        RectOffset padding = substituteStyle.padding;
        // With p = 3, top 2 and bottom 4, the normal branch gives top 5 and bottom 1, shifting the
        // text down with total padding unchanged; weirdPadding keeps top 2 and gives bottom -2.
        if( weirdPadding )
        {
            padding.bottom -= topPadding * 2;
        }
        else
        {
            padding.top += topPadding;
            padding.bottom -= topPadding;
        }
        substituteStyle.padding = padding;
        return substituteStyle;
    }

    // Get the substituted font.
    // This function will cache everything (fonts and metadata), so you don't have to worry about that happening.
    public static Font GetSubstituteFont(Font defaultFont)
    {
        // bail if no substitution to be had
        if(LocalizationSettings.Mode == LocalizationMode.Off)
            return defaultFont;

        // bail if font blank
        if(!defaultFont)
            return null;

        // bail if font already substituted
        if(fontMappings.ContainsValue(defaultFont))
            return defaultFont;
        
        // A substitute passed back in was returned unchanged above; otherwise the first request
        // for a font loads and caches its entry.
        if(!fontMappings.ContainsKey(defaultFont))
        {
            // load a font that's not in the cache
            LoadSubstituteFont(defaultFont);
        }

        Font substitute = fontMappings[defaultFont];
        // A cached null means this language has no asset, so the default is used.
        return (substitute) ? substitute : defaultFont;
    }
    
    public static int GetTopPadding(Font defaultFont)
    {
        if(LocalizationSettings.Mode == LocalizationMode.Off)
            return 0;

        if(!defaultFont)
            return 0;

        // Unlike GetSubstituteFont, a substitute passed in here is logged as an error and yields
        // zero padding.
        if(fontMappings.ContainsValue(defaultFont))
        {
            Debug.LogError("Attempted to re-localize font " + defaultFont + "! Always send in default references!");
            return 0;
        }
        
        if(!fontMappings.ContainsKey(defaultFont))
        {
            LoadSubstituteFont(defaultFont);
        }

        // The key is present because LoadSubstituteFont fills both dictionaries together.
        return topPaddingMappings[defaultFont];
    }
    
    public static SpriteFont GetSubstituteSpriteFont(SpriteFont defaultSpriteFont)
    {
        if(LocalizationSettings.Mode == LocalizationMode.Off)
            return defaultSpriteFont;

        if(!defaultSpriteFont)
            return null;

        // Uses the same lazy caching as fonts, but without the already-substituted check, so a
        // substitute passed in is looked up under its own name.
        if(!spriteFontMappings.ContainsKey(defaultSpriteFont))
        {
            FontSubstitution newFontSubstitution = Resources.Load(FontManager.GetResourcePath(defaultSpriteFont), typeof (FontSubstitution)) as FontSubstitution;

            SpriteFont spriteFontSubstitute = null;
            if(newFontSubstitution)
            {
                spriteFontSubstitute = newFontSubstitution.SubstituteSpriteFont;
                Debug.Log("Found " + GetResourcePath(defaultSpriteFont));
            }
            
            spriteFontMappings.Add(defaultSpriteFont, spriteFontSubstitute);
        }

        SpriteFont spriteFont = spriteFontMappings[defaultSpriteFont];
        return (spriteFont) ? spriteFont : defaultSpriteFont;
    }

    protected static string GetResourcePath(UnityEngine.Object o)
    {
        // For language "French" and a font named "Arial", this gives "Font Substitutions/French
        // Arial", a path relative to a Resources folder.
        return kLanguageMappingsFolder + LocalText.CurrentLanguage + " " + o.name;
    }
    
    public static void OnLanguageChanged()
    {
        // Cached entries were resolved with the previous language's paths, so all three caches are
        // dropped before users fetch again.
        fontMappings.Clear();
        topPaddingMappings.Clear();
        spriteFontMappings.Clear();

        foreach(IFontUser user in fontUsers)
        {
            // Null entries are skipped.
            if(user != null)
                user.LanguageChanged();
        }
    }
}
