// Stand-in for Prime31's GoogleSkuInfo: a product's store listing, with the fields the callers read.
public class GoogleSkuInfo
{
	public string productId;
	public string price;
	public long priceAmountMicros;
	public string priceCurrencyCode;
}
