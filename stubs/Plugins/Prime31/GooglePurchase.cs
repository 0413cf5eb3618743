// Stand-in for Prime31's GooglePurchase: a purchase the Google billing plugin reports, with the
// fields the callers read.
public class GooglePurchase
{
	public string packageName;
	public string orderId;
	public string productId;
	public long purchaseTime;
	public string purchaseToken;
	public string signature;
	public string originalJson;
}
