/// <summary>
/// How an item is obtained. Default is 0, so an unset value reads as Default.
/// </summary>
public enum PurchaseType
{
	Invalid = -1,

	Default,
	Free,
	Gift,
	Token
}
