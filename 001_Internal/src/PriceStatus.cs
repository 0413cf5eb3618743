/// <summary>
/// Affordability of a price. An unset value, default(PriceStatus), is Affordable (0), not Invalid.
/// </summary>
public enum PriceStatus
{
	Invalid = -1,

	Affordable,
	NotAffordable
}
