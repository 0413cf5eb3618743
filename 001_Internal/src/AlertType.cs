/// <summary>
/// Alert kinds with spaced explicit values; related kinds take the numbers right after a base, as
/// AnimalGacha 110 with its bronze, silver and gold kinds at 111 to 113.
/// </summary>
public enum AlertType
{
	Invalid = -1,
	
	Achievements = 100,
	
	AnimalGacha = 110,
	AnimalGachaBronze = 111,
	AnimalGachaSilver = 112,
	AnimalGachaGold = 113,
	
	AnimalNew = 120,
	
	FacebookRequests = 600,
	
	Festival = 620,
	FortuneWheel = 630,
	FortuneWheelFree = 631,
	
	IronSourcePoints = 900,
	
	Perk = 1600,
	
	ProfitBoost = 1650,
	
	ProductCandy = 1670,
	ProductCurrencyPerkSoft = 1685,
	ProductHabitatSocket = 1690,
	
	QueueCandy = 1700,
	QueueEgg = 1720,
	
	RewardCrate = 1800,
	RewardVaultIncent = 1810,

	Shop = 1900,

	TapjoyIncent = 2000,
	TapjoyPoints = 2001,

	TournamentFriendIndex = 2050,
	TournamentPercentile = 2051,

	VideoEvent = 2200,
	VIP = 2220,
}
