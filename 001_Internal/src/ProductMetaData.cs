public class ProductMetaData
{
	public ProductIAP Product { get; private set; }

	public CouponType CouponType { get; private set; }

	public UISource UISource { get; private set; }

	public double Amount { get; private set; }

	/// <summary>
	/// Empty when there is no product or no offer, so callers get a string and never null.
	/// </summary>
	public string OfferID
	{
		get
		{
			if (Product != null && Product.Offer != null)
			{
				return Product.Offer.OfferID;
			}
			return string.Empty;
		}
	}

	public ProductMetaData(ProductIAP product, UISource source)
		: this(product, CouponType.Invalid, source)
	{
	}

	public ProductMetaData(ProductIAP product, CouponType coupon_type, UISource source)
	{
		Product = product;
		CouponType = coupon_type;
		UISource = source;
		// Amount is the product's premium amount (none without a product, as OfferID is empty then),
		// doubled only when the coupon type's underlying value is 0; CouponType.Invalid from the
		// two-argument constructor is not doubled unless it equals 0.
		Amount = (product == null ? 0.0 : (double)product.get_amount(CurrencyType.Premium, true, true)) * (((int)CouponType == 0) ? 2.0 : 1.0);
	}
}
