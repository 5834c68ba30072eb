using System;
using System.Globalization;

public partial class LocalText
{
	/// <summary>
	/// The language whose values file is read: the system's language when LocalizationSettings.DetectLanguage
	/// and it is one of the AvailableLanguages, else LocalizationSettings.DefaultLanguage.
	/// </summary>
	public static string CurrentLanguage
	{
		get
		{
			string language = LocalizationSettings.DefaultLanguage;
			if (LocalizationSettings.DetectLanguage)
			{
				CultureInfo culture = CultureInfo.CurrentUICulture;
				m_currentLanguageCode = (culture.Name == "pt-PT") ? culture.Name : culture.TwoLetterISOLanguageName;
				string detected = FullSystemLanguageFromISO639(m_currentLanguageCode).ToString();
				if (Array.IndexOf(LocalizationSettings.AvailableLanguages, detected) >= 0)
					language = detected;
			}
			UseAsiaticWordWrap = (language == "Chinese" || language == "Japanese" || language == "Korean");
			return language;
		}
	}
}
