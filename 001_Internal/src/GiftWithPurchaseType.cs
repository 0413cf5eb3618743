/// <summary>
/// Three gift kinds numbered 0 to 2; Invalid is -1.
/// </summary>
public enum GiftWithPurchaseType
{
	Invalid = -1,
	
	Generic = 0,
	Sale    = 1,
	Pack    = 2,
}
