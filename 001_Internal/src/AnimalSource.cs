/// <summary>
/// Where an animal came from, numbered 0 to 21; the twelve festival sources at 3 to 14 follow
/// FestivalType's order, so each is that festival's value plus 3.
/// </summary>
public enum AnimalSource
{
	Invalid = -1,

	Debug                   = 0,
	CloudPatch              = 1,
	EggHatch                = 2,
	FestivalChristmas       = 3,
	FestivalEaster          = 4,
	FestivalFathersDay      = 5,
	FestivalHalloween       = 6,
	FestivalIndependenceDay = 7,
	FestivalLaborDay        = 8,
	FestivalSpring          = 9,
	FestivalStPatricks      = 10,
	FestivalSummer          = 11,
	FestivalSuperBowl       = 12,
	FestivalThanksgiving    = 13,
	FestivalValentines      = 14,
	GachaBronze             = 15,
	GachaSilver             = 16,
	GachaGold               = 17,
	Product                 = 18,
	Tournament              = 19,
	Tutorial                = 20,
	UnitTest                = 21,
}
