/// <summary>
/// Background fade kinds numbered 0 to 4; Invalid is -1.
/// </summary>
public enum FadedBackgroundType
{
	Invalid = -1,
	
	None     = 0,
	Popup    = 1,
	World    = 2,
	Tutorial = 3,
	Loading  = 4
}
