/// <summary>
/// Lucky event kinds with spaced explicit values; Invalid is -1.
/// </summary>
public enum LuckyEventType
{
	Invalid = -1,
	
	CandyPlural = 310,
	CandySingle = 311,
	CurrencyPerk = 350,
	CurrencyPremium = 351,
	CurrencySoft = 352,
	EggSingle = 510,
	MergeComboXP = 1350,
	ProfitPerAnimal = 1650,
}
