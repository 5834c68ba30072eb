/// <summary>
/// What the settings menu shows as the version.
/// </summary>
public static class VersionInfo
{
	public const string ProductName = "Empress of the Deep 3: Legacy of the Phoenix";
	public const string TargetName = "Standalone";
	public const string Revision = "1";
}
