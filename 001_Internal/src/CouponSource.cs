/// <summary>
/// Implicit values follow Invalid's -1, so Animal is 0 and RewardCrate 3.
/// </summary>
public enum CouponSource
{
	Invalid = -1,
	
	Animal,
	Debug,
	IAP,
	RewardCrate,
}
