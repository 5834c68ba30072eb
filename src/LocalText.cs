/*
 * Builds a lookup from two parallel text files in the streaming-assets localization folder, where
 * line N of the English file is the key and line N of the current language's file is its
 * translation. Get reads that table, loading it on first use, and decides by the localization mode
 * whether an unknown key comes back as itself or as a placeholder. A pair of switch tables convert
 * between the language enum and two-letter codes, with several codes collapsing onto one language.
 * As a scene component it waits one frame and then loads the scene named in m_nextScene.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Runtime localization tool that swaps text out based on the current language, and the localization files stored in the Streaming Assets folder.
/// </summary>
public partial class LocalText : MonoBehaviour
{
    protected const string kLocalizationFolder = "Localization";
    protected const string kKeysLanguage = "English";
    protected const string kBlankLanguage = "Blank";
    protected const string kValuesExtension = ".txt";
    protected const string kMissingKeyString = "<key not found>";
    protected const string kUnknownLanguage = "Unknown";

    /// <summary>
    /// Set elsewhere in the class; the table in m_dictionary belongs to whatever language was
    /// current when LoadText last ran.
    /// </summary>
    protected static string m_currentLanguageCode;

    protected static Dictionary<string, string> m_dictionary;

    [SerializeField] protected string m_nextScene;

    /// <summary>
    /// The English file serves as the key list for every language, so its lines must stay in the
    /// same order as every values file.
    /// </summary>
    public static string KeysPath { get { return Path.Combine(LocalizationPath, kKeysLanguage + ".txt"); } }
    public static string BlankValuesPath { get { return Path.Combine(LocalizationPath, kBlankLanguage + ".txt"); } }
    public static string LocalizationPath { get { return Path.Combine(Paths.StreamingAssetsPath, kLocalizationFolder); } }
    
    public static bool UseAsiaticWordWrap { get; protected set; }

    /// <summary>
    /// Lazy access: the first read loads the files; later reads reuse the table until LoadText is
    /// called again.
    /// </summary>
    protected static Dictionary<string, string> TextDictionary
    {
        get
        {
            if(m_dictionary == null)
                LoadText();
            return m_dictionary;
        }
    }
    
    /// <summary>
    /// Always replaces the table before reading, so calling it again after the language changes
    /// rebuilds it for the new language.
    /// </summary>
    public static void LoadText ()
    {
        // New up the text dictionary
        m_dictionary = new Dictionary<string, string>();

        // Without the keys file the table stays empty, so Get falls through to its missing-key
        // rules for every key.
        if(!File.Exists(KeysPath))
        {
            Debug.LogError("No keys file found; dictionary is empty.");
            return;
        }

        // The file name is the language name plus the extension, for example French.txt next to
        // English.txt.
        string valuesPath = Path.Combine(LocalizationPath, CurrentLanguage + kValuesExtension);

        // Only logged here; the StreamReader below then throws for the missing file, the catch
        // logs it, and the table is left empty.
        if(!File.Exists(valuesPath))
        {
            Debug.LogError("No values file found for \"" + CurrentLanguage + "\"; dictionary is empty.");
        }

        StreamReader englishReader = null;
        StreamReader valuesReader = null;
        try
        {
            // For each newline in the language file, add a key/value pair to the dictionary.
            englishReader = new StreamReader(KeysPath);
            valuesReader = new StreamReader(valuesPath);

            // Pairs lines until either file runs out, so extra lines in the longer file are never
            // loaded.
            while(englishReader.Peek() > -1 && valuesReader.Peek() > -1)
            {
                // Escape sequences are turned into their characters on both sides, so a key
                // written with an escape in the file is matched by the interpreted text.
                string englishLine = Stringx.InterpretEscapeStrings(englishReader.ReadLine());
                string valuesLine = Stringx.InterpretEscapeStrings(valuesReader.ReadLine());
                
                // Duplicate keys may be present, so ignore them instead of adding them anyway and crashing
                if(!m_dictionary.ContainsKey(englishLine))
                    m_dictionary.Add(englishLine, valuesLine);
            }

            // If this happens it means the files are mismatched
            if(englishReader.Peek() != valuesReader.Peek())
            {
                // After the loop at least one reader is at the end and peeks -1; the values differ
                // only when the other still has lines.
                Debug.LogError("Key/value mismatch! Dictionary may be incomplete.");
            }
        }
        catch(Exception e)
        {
            // A read failure partway keeps the pairs added before it, so the table can be partly
            // filled rather than empty.
            Debug.LogError("Couldn't read localized files; dictionary empty: " + e);
        }
        finally
        {
            // Closed in finally so a failed read does not leave either file open.
            if(englishReader != null)
                englishReader.Close();
            if(valuesReader != null)
                valuesReader.Close();
        }
    }
    
    /// <summary>
    /// Off returns the key untouched without loading anything; otherwise a found key gives its
    /// translation, Development echoes a missing key, and any other mode returns the placeholder
    /// string.
    /// </summary>
    public static string Get(string key)
    {
        if(LocalizationSettings.Mode == LocalizationMode.Off)
            return key;

        // This first access triggers LoadText if the table has not been built yet.
        if(TextDictionary.ContainsKey(key))
            return TextDictionary[key];
        
        if(LocalizationSettings.Mode == LocalizationMode.Development)
            return key;

        return kMissingKeyString;
    }

    /// <summary>
    /// Throws for any enum value not listed below, including Unknown, so callers must not pass the
    /// result of a failed reverse lookup straight back.
    /// </summary>
    public static string ISO639FromFullSystemLanguage(FullSystemLanguage langauge)
    {
        // Please reference:  http://docs.unity3d.com/ScriptReference/SystemLanguage.html  
        // and  http://www.mozilla.org/en-US/openwebdevice/simulator/localize/

        switch(langauge)
        {
            case FullSystemLanguage.Afrikaans:
                return "af";
            case FullSystemLanguage.Arabic:
                return "ar";
            case FullSystemLanguage.Basque:
                return "eu";
            case FullSystemLanguage.Belarusian:
                return "be";
            case FullSystemLanguage.Bulgarian:
                return "bg";
            case FullSystemLanguage.Catalan:
                return "ca";
            case FullSystemLanguage.Chinese:
                return "zh";
            case FullSystemLanguage.Czech:
                return "cs";
            case FullSystemLanguage.Danish:
                return "da";
            case FullSystemLanguage.Dutch:
                return "nl";
            case FullSystemLanguage.English:
                return "en";
            case FullSystemLanguage.Estonian:
                return "et";
            case FullSystemLanguage.Faroese:
                return "fo";
            case FullSystemLanguage.Finnish:
                return "fi";
            case FullSystemLanguage.French:
                return "fr";
            case FullSystemLanguage.German:
                return "de";
            case FullSystemLanguage.Greek:
                return "el";
            case FullSystemLanguage.Hebrew:
                return "he";
            case FullSystemLanguage.Hungarian:
                return "hu";
            case FullSystemLanguage.Icelandic:
                return "is";
            case FullSystemLanguage.Indonesian:
                return "id";
            case FullSystemLanguage.Italian:
                return "it";
            case FullSystemLanguage.Japanese:
                return "ja";
            case FullSystemLanguage.Korean:
                return "ko";
            case FullSystemLanguage.Latvian:
                return "lv";
            case FullSystemLanguage.Lithuanian:
                return "lt";
            case FullSystemLanguage.Norwegian:
                return "no";
            case FullSystemLanguage.Polish:
                return "pl";
            // Brazilian Portuguese uses the bare code and European Portuguese the regional one, so
            // both survive a round trip.
            case FullSystemLanguage.PortugueseBrazil:
                return "pt";
            case FullSystemLanguage.PortuguesePortugal:
                return "pt-PT";
            case FullSystemLanguage.Romanian:
                return "ro";
            case FullSystemLanguage.Russian:
                return "ru";
            case FullSystemLanguage.SerboCroatian:
                return "sr";
            case FullSystemLanguage.Slovak:
                return "sk";
            case FullSystemLanguage.Slovenian:
                return "sl";
            case FullSystemLanguage.Spanish:
                return "es";
            case FullSystemLanguage.Swedish:
                return "sv";
            case FullSystemLanguage.Thai:
                return "th";
            case FullSystemLanguage.Turkish:
                return "tr";
            case FullSystemLanguage.Ukrainian:
                return "uk";
            case FullSystemLanguage.Vietnamese:
                return "vi";
            // The message says language code, but what failed here is the enum value.
            default: 
                throw new Exception("Unknown language code");
        }
    }

    /// <summary>
    /// The match is exact and case-sensitive, so "EN" or "en-US" are not recognised and yield
    /// Unknown.
    /// </summary>
    public static FullSystemLanguage FullSystemLanguageFromISO639(string code)
    {
        // Please reference:  http://docs.unity3d.com/ScriptReference/SystemLanguage.html  
        // and  http://www.mozilla.org/en-US/openwebdevice/simulator/localize/

        switch(code)
        {
            case "af":
                return FullSystemLanguage.Afrikaans;
            case "ar":
                return FullSystemLanguage.Arabic;
            case "eu":
                return FullSystemLanguage.Basque;
            case "be":
                return FullSystemLanguage.Belarusian;
            case "bg":
                return FullSystemLanguage.Bulgarian;
            case "ca":
                return FullSystemLanguage.Catalan;
            // Both Chinese script variants fold into the one enum value, which converts back only
            // to "zh".
            case "zh":
            case "zh-Hans":
            case "zh-Hant":
                return FullSystemLanguage.Chinese;
            case "cs":
                return FullSystemLanguage.Czech;
            case "da":
                return FullSystemLanguage.Danish;
            case "nl":
                return FullSystemLanguage.Dutch;
            case "en":
                return FullSystemLanguage.English;
            case "et":
                return FullSystemLanguage.Estonian;
            case "fo":
                return FullSystemLanguage.Faroese;
            case "fi":
                return FullSystemLanguage.Finnish;
            case "fr":
                return FullSystemLanguage.French;
            case "de":
                return FullSystemLanguage.German;
            case "el":
                return FullSystemLanguage.Greek;
            case "he":
                return FullSystemLanguage.Hebrew;
            case "hu":
                return FullSystemLanguage.Hungarian;
            case "is":
                return FullSystemLanguage.Icelandic;
            case "id":
                return FullSystemLanguage.Indonesian;
            case "it":
                return FullSystemLanguage.Italian;
            case "ja":
                return FullSystemLanguage.Japanese;
            case "ko":
                return FullSystemLanguage.Korean;
            case "lv":
                return FullSystemLanguage.Latvian;
            case "lt":
                return FullSystemLanguage.Lithuanian;
            case "no":
                return FullSystemLanguage.Norwegian;
            case "pl":
                return FullSystemLanguage.Polish;
            case "pt":
                return FullSystemLanguage.PortugueseBrazil;
            case "pt-PT":
                return FullSystemLanguage.PortuguesePortugal;
            case "ro":
                return FullSystemLanguage.Romanian;
            case "ru":
                return FullSystemLanguage.Russian;
            // Three codes collapse into one value; converting back always gives "sr".
            case "bs":
            case "hr":
            case "sr":
                return FullSystemLanguage.SerboCroatian;
            case "sk":
                return FullSystemLanguage.Slovak;
            case "sl":
                return FullSystemLanguage.Slovenian;
            case "es":
                return FullSystemLanguage.Spanish;
            case "sv":
                return FullSystemLanguage.Swedish;
            case "th":
                return FullSystemLanguage.Thai;
            case "tr":
                return FullSystemLanguage.Turkish;
            case "uk":
                return FullSystemLanguage.Ukrainian;
            case "vi":
                return FullSystemLanguage.Vietnamese;
            // Unlike the opposite direction, an unknown code only logs and returns Unknown instead
            // of throwing.
            default: 
                Debug.Log("Language code unknown: " + code);
                return FullSystemLanguage.Unknown;
        }
    }

    /// <summary>
    /// Unity runs this as a coroutine; the one-frame wait lets other objects finish their own
    /// startup before the next scene is loaded.
    /// </summary>
    protected IEnumerator Start()
    {
        yield return null;
        Node.LoadNode(m_nextScene);
    }
}
