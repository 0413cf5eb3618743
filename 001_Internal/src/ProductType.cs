/// <summary>
/// Fixed integer codes for product kinds, distinct and ascending in declaration order. Variants
/// share a base and differ in the low digits, as Animal_00 to Animal_05 run 15030000 to 15030005.
/// No member is 0, so default(ProductType) is an unnamed value.
/// </summary>
public enum ProductType
{
	Invalid = -1,

	Animal_00 = 15030000,
	Animal_01 = 15030001,
	Animal_02 = 15030002,
	Animal_03 = 15030003,
	Animal_04 = 15030004,
	Animal_05 = 15030005,

	AnimalCustom = 15031000,

	/// <summary>
	/// The last two digits equal the count in the name: AnimalCollection_25 is 15060025.
	/// </summary>
	AnimalCollection_10 = 15060010,
	AnimalCollection_25 = 15060025,
	AnimalCollection_50 = 15060050,

	Candy = 23000000,

	CandyUpgrade = 23500000,

	CurrencyPerkPremium = 24750000,
	CurrencyPerkSoft = 24770000,
	CurrencyPerkExchange = 24800000,

	CurrencySoft_00 = 26000000,
	CurrencySoft_01 = 26000001,

	CurrencySoftExchange = 26500000,

	Egg = 50000000,
	EggAccelerate = 50100000,
	EggHybrid = 50800000,

	FestivalCrateBronze = 65030000,
	FestivalCrateSilver = 65030001,
	FestivalCrateGold = 65030002,

	FestivalVideoCurrency = 65060000,
	FestivalVideoProfit = 65060001,

	GachaBronze = 75000000,
	GachaSilver = 75000001,
	GachaGold = 75000002,

	HabitatPremium = 85000000,
	HabitatSoft = 85000001,
	HabitatSocket = 85000002,

	Perk = 160200000,

	ProfitMultiplier_00 = 165000000,
	ProfitMultiplier_01 = 165000001,

	RewardCrateBronze = 185000000,
	RewardCrateSilver = 185000001,
	RewardCrateGold = 185000002,

	/// <summary>
	/// The thousands digit gives Bronze 0, Silver 1 or Gold 2, and the last two digits give the
	/// count: TokenGachaSilver_05 is 205001005.
	/// </summary>
	TokenGachaBronze_01 = 205000001,
	TokenGachaBronze_03 = 205000003,
	TokenGachaBronze_05 = 205000005,
	TokenGachaBronze_10 = 205000010,
	TokenGachaSilver_01 = 205001001,
	TokenGachaSilver_03 = 205001003,
	TokenGachaSilver_05 = 205001005,
	TokenGachaSilver_10 = 205001010,
	TokenGachaGold_01 = 205002001,
	TokenGachaGold_03 = 205002003,
	TokenGachaGold_05 = 205002005,
	TokenGachaGold_10 = 205002010
}
