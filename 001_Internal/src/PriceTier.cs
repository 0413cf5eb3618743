/// <summary>
/// Price steps valued 0 to 9 by position, so PriceTier.Ten equals 4, not 10.
/// </summary>
public enum PriceTier
{
	One,
	Two,
	Three,
	Five,
	Ten,
	Fifteen,
	Twenty,
	TwentyFive,
	Fifty,
	Hundred
}
