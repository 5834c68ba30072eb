/// <summary>
/// The paywall's upsell scene, and where the player was going (target) and came from (return) when sent to it.
/// </summary>
public static class UpsellScreen
{
	public const string kSceneName = "Upsell";

	public static string SceneName { get { return kSceneName; } }
	public static string TargetNode { get; private set; }
	public static string ReturnNode { get; private set; }
	public static OptionBool[] UnlockOptions { get; private set; }

	public static void Configure(string targetNode, string returnNode, OptionBool[] unlockOptions)
	{
		TargetNode = targetNode;
		ReturnNode = returnNode;
		UnlockOptions = unlockOptions;
	}
}
