/// <summary>
/// Fixed integer codes for IAP products, each family on its own base with the variant in the low
/// digits. Invalid is -1, and no member is 0.
/// </summary>
public enum ProductTypeIAP
{
	Invalid = -1,

	/// <summary>
	/// The last three digits repeat the figure after USD: CurrencyPremium720_USD10 is 35000010.
	/// </summary>
	CurrencyPremium50_USD01 = 35000001,
	CurrencyPremium300_USD05 = 35000005,
	CurrencyPremium720_USD10 = 35000010,
	CurrencyPremium1500_USD20 = 35000020,
	CurrencyPremium4000_USD50 = 35000050,
	CurrencyPremium10000_USD100 = 35000100,

	Discount_00 = 45000000,
	Discount_01 = 45000001,
	Discount_02 = 45000002,
	Discount_03 = 45000003,
	Discount_04 = 45000004,
	Discount_05 = 45000005,
	Discount_06 = 45000006,
	Discount_07 = 45000007,

	PackPriceOne_00 = 165250000,
	PackPriceOne_01 = 165250001,
	PackPriceOne_02 = 165250002,

	PackPriceTwo_00 = 165251000,
	PackPriceTwo_01 = 165251001,
	PackPriceTwo_02 = 165251002,

	/// <summary>
	/// The last three digits equal the price word, but the matching PriceTier members are 0 to 9:
	/// PriceTier.Fifty is 8, not 50.
	/// </summary>
	PackFestivalPriceOne = 165500001,
	PackFestivalPriceTwo = 165500002,
	PackFestivalPriceThree = 165500003,
	PackFestivalPriceFive = 165500005,
	PackFestivalPriceTen = 165500010,
	PackFestivalPriceFifteen = 165500015,
	PackFestivalPriceTwenty = 165500020,
	PackFestivalPriceTwentyFive = 165500025,
	PackFestivalPriceFifty = 165500050,
	PackFestivalPriceHundred = 165500100,

	PackFortuneWheel = 165750000,

	StarterPack_00_Price_00 = 193000000,
	StarterPack_00_Price_01 = 193000001,
	StarterPack_00_Price_02 = 193000002,
	StarterPack_00_Price_03 = 193000003,

	/// <summary>
	/// The thousands digit is the pack number: StarterPack_01_Price_02 is 193001002.
	/// </summary>
	StarterPack_01_Price_00 = 193001000,
	StarterPack_01_Price_01 = 193001001,
	StarterPack_01_Price_02 = 193001002,
	StarterPack_01_Price_03 = 193001003,

	Subscription_00 = 196000000
}
