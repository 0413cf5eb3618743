/// <summary>
/// Interstitial placements numbered 0 to 4; Invalid is -1.
/// </summary>
public enum InterstitialPlacement
{
	Invalid = -1,

	Debug = 0,
	GameStart = 1,
	GameQuit = 2,
	Idle = 3,
	ScreenMapShow = 4,
}
