/// <summary>
/// Two depth values: 210 for UI and 230 for World.
/// </summary>
public enum FlyoffDepth
{
	Invalid = -1,
	
	UI = 210,
	
	World = 230,
}
