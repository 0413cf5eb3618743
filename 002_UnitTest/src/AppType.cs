/// <summary>
/// The apps and pages URLData keeps a store URL and package for.
/// </summary>
public enum AppType
{
	BrickBreakerHero,
	DogRacer,
	HorseFrenzy,
	ClashTactics,
	CoinDozer,
	CoinDozerPro,
	CoinDozerHalloween,
	CoinDozerHalloweenPro,
	CoinDozerSeasons,
	CoinDozerSeasonsPro,
	CoinDozerWorldTour,
	CoinDozerWorldTourPro,
	CookieDozer,
	CookieDozerPro,
	CookieDozerThanksgiving,
	FrogToss,
	Paplinko,
	PrizeClaw,
	PrizeClawTwo,
	PrizeClawSeasons,
	Songz,
	Moviez,
	Slotz,
	CoinDozerCasino,
	CoinDozerHaunted,
	TapsToRiches,
	TermsOfService,
	PrivacyPolicy
}
