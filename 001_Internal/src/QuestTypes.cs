/// <summary>
/// Quest category, completion route and goal type. Category and goal type reserve numbered bands,
/// and implicit members count up from the explicit start of each band, as RareBronze 30 gives
/// RarePlatinum 33.
/// </summary>
public enum QuestCategory
{
	Invalid = -1,

	Standard = 0,
	Story = 10,

	RareBronze = 30,
	RareSilver,
	RareGold,
	RarePlatinum,

	/// <summary>
	/// FestivalLaborDay works out to 111, leaving 88 values before VideoEvent at 200.
	/// </summary>
	FestivalEaster = 100,
	FestivalSummer,
	FestivalHalloween,
	FestivalThanksgiving,
	FestivalChristmas,
    FestivalSuperBowl,
    FestivalValentines,
    FestivalStPatricks,
    FestivalSpring,
    FestivalFathersDay,
    FestivalIndependenceDay,
    FestivalLaborDay,

	VideoEvent = 200
}

public enum QuestCompletionType
{
	Invalid = -1,

	Premium = 0,
	Gameplay,
	TokenQuest,
	Video
}

public enum QuestType
{
	Invalid = -1,

	AcquireCrateKeys = 0,
	AcquireCurrencyFestival,
	AcquireCurrencyPremium,

	PurchaseAnimal = 40,

	LuckyEvent = 60,
	LuckyEventDouble,
	LuckyEventMaturationProfit,

	ProfitBoostActivated = 100,
	ProfitBoostUpgraded,

	RewardViaCrateKey = 120,
	RewardViaFestival,
	RewardViaForturneWheel,
    RewardViaVideoEvent,

	SpendCrateKeys = 140,
	SpendCurrencyPremium,

	TournamentEnroll = 180,

	UpgradeAnimal = 200
}
