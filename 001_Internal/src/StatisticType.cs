/// <summary>
/// Fixed integer codes for tracked statistics, banded by hundreds: acquired 200s, spent 300s,
/// current 400s, max 500s, counts 1000s and time 1100s. Acquired, spent and current keep the same
/// last two digits per item, so SpentCurrencySoft 310 pairs with AcquiredCurrencySoft 210.
/// </summary>
public enum StatisticType
{
	Invalid = -1,

	CollectedLuckyEvents = 20,

	AnimalLevelsTotal = 30,
	AnimalLevelsTotalByCategory = 31,
	AnimalLevelsTotalByType = 32,
	AnimalsAcquired = 33,
	AnimalsLeveledUp = 34,
	AnimalsLeveledUpByCategory = 35,
	AnimalsLeveledUpByType = 36,
	AnimalsUnlocked = 37,

	AcquiredCurrencyPremium = 200,
	AcquiredCurrencyPremiumIAP = 201,
	AcquiredCurrencyPremiumTapjoy = 202,
	AcquiredCurrencyPremiumVideo = 203,
	AcquiredCurrencySoft = 210,
	AcquiredProfitMultiplier = 220,

	SpentCurrencyPremium = 300,
	SpentCurrencyPremiumIAP = 301,
	SpentCurrencyPremiumTapjoy = 302,
	SpentCurrencyPremiumVideo = 303,
	SpentCurrencySoft = 310,
	SpentProfitMultiplier = 320,
    
    CurrentCurrencyPremium = 400,
    CurrentCurrencyPremiumIAP = 401,
    CurrentCurrencyPremiumTapjoy = 402,
    CurrentCurrencyPremiumVideo = 403,
    CurrentCurrencySoft = 410,
    CurrentProfitMultiplier = 420,
	CurrentProfitSoft = 430,

	MaxCurrencyPremium = 500,
	MaxCurrencyPremiumIAP = 501,
	MaxCurrencyPremiumTapjoy = 502,
	MaxCurrencyPremiumVideo = 503,
	/// <summary>
	/// The max band shifts here: MaxCurrencySoft is 520 where CurrentCurrencySoft is 410, so adding
	/// 100 maps Current to Max only for 400 to 403.
	/// </summary>
	MaxCurrencySoft = 520,
	MaxProfitMultiplier = 530,
	MaxProfitSoft = 540,

	NumQuestsComplete = 1000,
	NumRewardCrates = 1001,
	NumRewardCratesGold = 1002,
    NumVideosCompleted = 1003,

	SecondsInGame = 1100,
	SecondsSinceInstall = 1101,
	Session = 1102
}
