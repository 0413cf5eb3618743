/// <summary>
/// Animation states with spaced values; the four idle variations run 20 to 23.
/// </summary>
public enum AnimationType
{
	Invalid = -1,
	
	Feed          = 0,
	FeedWait      = 1,

	Idle          = 10,
	IdleVariation_00 = 20,
	IdleVariation_01 = 21,
	IdleVariation_02 = 22,
	IdleVariation_03 = 23,

	Walk          = 30,
	
	Affection     = 40,
	Celebrate     = 50,
}
