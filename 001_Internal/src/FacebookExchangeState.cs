/// <summary>
/// Three exchange states numbered 0 to 2, with no Invalid value.
/// </summary>
public enum FacebookExchangeState
{
	Accept  = 0,
	Request = 1,
	Send    = 2
}
