/// <summary>
/// Three incentive sources numbered 0 to 2; Invalid is -1.
/// </summary>
public enum IncentType
{
	Invalid = -1,
	
	IronSource = 0,
	Tapjoy = 1,
	Video = 2,
}
