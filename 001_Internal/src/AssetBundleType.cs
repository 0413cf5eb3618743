/// <summary>
/// Bundle kinds; the festival values 0 to 11 equal FestivalType's, in the same order, and
/// Tournaments sits apart at 50.
/// </summary>
public enum AssetBundleType
{
	Invalid = -1,
	
	FestivalChristmas = 0,
	FestivalEaster = 1,
	FestivalFathersDay = 2,
	FestivalHalloween = 3,
	FestivalIndependenceDay = 4,
	FestivalLaborDay = 5,
	FestivalSpring = 6,
	FestivalStPatricks = 7,
	FestivalSummer = 8,
	FestivalSuperBowl = 9,
	FestivalThanksgiving = 10,
	FestivalValentines = 11,
	
	Tournaments = 50,
}
