/// <summary>
/// Currency kinds with spaced explicit values; related kinds share a base and take the next
/// numbers, as the four premium kinds at 1650 to 1653 and the gacha tokens at 2010 to 2012.
/// </summary>
public enum CurrencyType
{
	Invalid = -1,
	
	CrateKey               = 310,
	/// <summary>
	/// The twelve festival currencies run 600 to 611 in FestivalType's order, so each is 600 plus
	/// that festival's value.
	/// </summary>
	FestivalChristmas      = 600,
	FestivalEaster         = 601,
	FestivalFathersDay     = 602,
	FestivalHalloween      = 603,
	FestivalIndependenceDay= 604,
	FestivalLaborDay       = 605,
	FestivalSpring         = 606,
	FestivalStPatricks     = 607,
	FestivalSummer         = 608,
	FestivalSuperBowl      = 609,
	FestivalThanksgiving   = 610,
	FestivalValentines     = 611,
	Perk                   = 1600,
	Premium                = 1650,
	PremiumIAP             = 1651,
	PremiumTapjoy          = 1652,
	PremiumVideo           = 1653,
	ProfitMultiplier       = 1660,
	QuestPoint             = 1700,
	Soft                   = 1900,
	TokenGachaBronze       = 2010,
	TokenGachaSilver       = 2011,
	TokenGachaGold         = 2012,
	TokenProfitBoost       = 2020,
	TokenQuest             = 2021,
	TokenQuestRefresh      = 2022,
	TokenProductCurrencySoft=2023,
	TokenFortuneWheel      = 2024,
	VIP                    = 2200,
	VIPTime                = 2201,
	XP                     = 2400,
}
