/// <summary>
/// Three localization settings, Off, Development and On, valued 0 to 2.
/// </summary>
public enum LocalizationMode
{
    Off,
    Development,
    On
}
