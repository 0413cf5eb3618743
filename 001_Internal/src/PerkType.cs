/// <summary>
/// Names each kind of perk with a fixed integer code. The codes are explicit and ascend through the
/// declaration, with wide unassigned gaps between neighbours.
/// </summary>
public enum PerkType
{
	/// <summary>
	/// Sentinel for no perk. No member is 0, so an unset field, default(PerkType), matches no name.
	/// </summary>
	Invalid = -1,

	AnimalMaturation = 12000000,
	AnimalProfit = 14000000,
	AnimalProfitOffline = 16000000,
	AnimalType = 18000000,
	BoardSocket = 21900000,
	CandyAnimalLevels = 32500000,
	CandyBoxLevel = 35000000,
	CandySpawnTime = 37500000,
	EggChance = 52500000,
	EggCrossBreed = 55000000,
	EggIncubationDuration = 57500000,
	EggRarity = 58000000,
	EggSpawnCooldown = 58500000,
	FacebookCrateKey = 65000000,
	LuckyEventDuration = 122000000,
	LuckyEventProfit = 124000000,
	LuckyEventCurrencySoft = 126000000,
	LuckyEventPotency = 128000000,
	MergeComboXP = 136666666,
	PriceProduct = 165000000,
	QuestCrateCurrencySoft = 175000000,
	RewardCrateCurrencyFestival = 185000000,
	SocialCrateCurrencySoft = 195000000,
	TournamentCrateKey = 205000000
}
