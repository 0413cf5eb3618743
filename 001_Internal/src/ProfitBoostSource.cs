/// <summary>
/// Where a profit boost comes from. Values run 0 to 3, and Invalid is -1.
/// </summary>
public enum ProfitBoostSource
{
	Invalid = -1,

	CurrencyPremium = 0,

	TokenProfitBoost,

	Video,

	CurrencySoft,
}
