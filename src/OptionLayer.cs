/// <summary>
/// Three option layers, Build, Global and Profile, valued 0 to 2.
/// </summary>
public enum OptionLayer
{
    Build,
    Global,
    Profile
}
