/*
 * Holds serialized localization options and exposes them as read-only static properties through
 * Instance; FontManager skips all substitution when Mode is Off.
 */
using UnityEngine;

public class LocalizationSettings : BuildSettings<LocalizationSettings>
{
    [SerializeField] protected LocalizationMode m_mode;
    [SerializeField] protected bool m_detectLanguage;
    [SerializeField] protected string m_defaultLanguage = "English";
    /// <summary>
    /// Defaults to a single entry matching m_defaultLanguage.
    /// </summary>
    [SerializeField] protected string[] m_availableLanguages = new string[]{"English"};

    public static LocalizationMode Mode { get { return Instance.m_mode; } }
    public static string DefaultLanguage { get { return Instance.m_defaultLanguage; } }
    public static string[] AvailableLanguages { get { return Instance.m_availableLanguages; } }
    public static bool DetectLanguage { get { return Instance.m_detectLanguage; } }
}
