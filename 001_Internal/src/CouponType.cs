/// <summary>
/// Implicit values after Invalid's -1 make BOGO 0 and Discount 1.
/// </summary>
public enum CouponType
{
	Invalid = -1,
	
	BOGO,
	Discount,
}
