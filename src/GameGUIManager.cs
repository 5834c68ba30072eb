/// <summary>
/// A class that is in charge of unityGUI related functions.
/// </summary>
public static class GameGUIManager {
	/// <summary>
	/// if we allow interactivity from within gui
	/// </summary>
	private static bool sInteractive = true;
	
	/// <summary>
	/// true if visible
	/// </summary>
	private static bool sVisible = true;

	/// <summary>
	/// hide the object and stop interactability
	/// </summary>
	public static bool Visible
	{
		get {
			return sVisible;
		}
		set {
			sVisible = value;
			if (!value)
			{
				Interactive = false;
			}
		}
	}
	
	/// <summary>
	/// are we interactive?.
	/// </summary>
	public static bool Interactive
	{
		get {
			return sInteractive;
		}
		set {
			sInteractive = value;
			if (value)
			{
				Visible = true;
			}
		}
	}
	
	/// <summary>
	/// reset back to interactive
	/// </summary>
	public static void Reset()
	{
		sInteractive = true;
		sVisible = true;
	}
}
