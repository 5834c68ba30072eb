/// <summary>
/// Gives a FileName and converts its data to and from string arrays.
/// </summary>
public interface IProfileData
{
    string FileName { get; }
    string[] SaveToStrings();
    void LoadFromStrings(string[] strings);
}
