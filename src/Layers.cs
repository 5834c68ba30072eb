/// <summary>
/// The layers the game uses. A close-up's contents sit on the Zoomup layers while it is open
/// and on the InactiveZoomup layers while it is shut (see Zoomup.SwitchToZoomupLayer).
/// </summary>
public enum Layers
{
	Default = 0,
	IgnoreRaycast = 2,
	Zoomup = 8,
	ZoomupIgnore = 9,
	InactiveZoomup = 10,
	InactiveZoomupIgnore = 11
}
