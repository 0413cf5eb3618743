/// <summary>
/// Keys of the localized names that UIManager caches for the labels (UILocalize.s_cache).
/// </summary>
public enum LocalizationCacheType
{
	CurrencyFestivalDisplayName,
	CurrencyFestivalDisplayNameMultiple,
	CurrencySoftDisplayName,
	CurrencySoftDisplayNameMultiple,
	EventDisplayName,
	EventProfitDisplayName,
	LeagueDisplayName,
	LineageDisplayName,
	LineageLeaderboardDisplayName,
	VideoEventCurrencyDisplayName,
	VideoEventCurrencyDisplayNameMultiple,
	VideoEventDisplayName,
}
