using UnityEngine;

/// <summary>
/// Represents a coupon.
/// </summary>
public class WidgetProductCoupon : WidgetBase {
	//--------------------------------------------------------------------------
	//Properties

	/// <summary>
	/// Gets the type of the coupon.
	/// </summary>
	/// <value>The type of the coupon.</value>
	public CouponType CouponType { get; private set; }

	//--------------------------------------------------------------------------
	// Serialized Private Properties

	[SerializeField] private GameObject m_display_coupon_bogo;
	[SerializeField] private GameObject m_display_coupon_discount;

	[SerializeField] private UILabel m_label_timer;
	[SerializeField] private UILabel m_label_price_discount;
	[SerializeField] private UILabel[] m_label_price_default;
	[SerializeField] private UILabel[] m_label_description;

	//--------------------------------------------------------------------------
	//Private Properties

	private Coroutine m_coroutine_timer;

	//--------------------------------------------------------------------------
	//Methods

	/// <summary>
	/// Callback for when all coroutines are stopped.
	/// </summary>
	public override void on_stop_all_coroutines() {
		base.on_stop_all_coroutines();
		m_coroutine_timer = null;
	}

	//--------------------------------------------------------------------------
	//Methods

	/// <summary>
	/// Populates the display information.
	/// </summary>
	/// <param name="product_premium">Product premium.</param>
	public void populate(ProductCurrencyPremium product_premium) {
		// Stops any countdown left from an earlier populate so two timers never write to the same
		// label.
		TimeHelper.stop_all_coroutines<WidgetProductCoupon>(this);
		// Reset first so every early return below leaves the type as Invalid.
		CouponType = CouponType.Invalid;

		// Hide coupon when invalid
		if(product_premium == null || !ProductCoupon.IsAvailable) {
			NGUITools.SetActive(this, false);
			return;
		}

		// BOGO compares the IAP type against the coupon target, while Discount compares the
		// product instance itself.
		if(ProductCoupon.CouponType == CouponType.BOGO && product_premium.ProductTypeIAP == ProductCoupon.Target) {
			// Show BOGO coupon when it's both valid, and the product is the target
			CouponType = CouponType.BOGO;
			NGUITools.SetActive(this, true);
			NGUITools.SetActive(m_display_coupon_discount, false);
			NGUITools.SetActive(m_display_coupon_bogo, true);
		} else if(ProductCoupon.CouponType == CouponType.Discount && product_premium == ProductCoupon.DiscountProduct) {
			// Show discount coupon when it's both valid, and the product is on sale
			CouponType = CouponType.Discount;
			NGUITools.SetActive(this, true);
			NGUITools.SetActive(m_display_coupon_bogo, false);
			NGUITools.SetActive(m_display_coupon_discount, true);
		} else {
			// Hide coupon when it's not the target
			NGUITools.SetActive(this, false);
			return;
		}

		// The target product supplies the regular price and amount shown beside the discounted
		// one.
		ProductCurrencyPremium product_bogo = ProductManager.get_product(ProductCoupon.Target);

		if (ProductCoupon.CouponType == CouponType.Discount) {
			UIHelper.set_value(m_label_price_discount, ProductCoupon.DiscountProduct.DisplayPrice);
			// In the discount case the target's price is shown as the struck-through default
			// price.
			UIHelper.set_loc(m_label_price_default, "LABEL_AMOUNT_SALE", product_bogo.DisplayPrice);
			UIHelper.set_value(m_label_description, string.Format("{0}\n{1}",
				StringHelper.build_string(CurrencyType.Premium, ProductCoupon.DiscountProduct.get_amount(CurrencyType.Premium)),
				Localization.Format("LABEL_PERCENT_OFF", "50")
				));
		} else {
			UIHelper.set_value(m_label_price_default, product_bogo.DisplayPrice);
			UIHelper.set_value(m_label_description, string.Format("{0}\n{1}",
				StringHelper.build_string(CurrencyType.Premium, product_bogo.get_amount(CurrencyType.Premium)),
				Localization.Get("LABEL_COUPON_BOGO")
				));
		}


        // Passing the field by ref lets the helper track the running timer so it can be replaced
        // or stopped later.
        TimeHelper.start_coroutine<WidgetProductCoupon>(this, timer_coroutine(), ref m_coroutine_timer);
	}

	//--------------------------------------------------------------------------
	//Coroutines

	private System.Collections.IEnumerator timer_coroutine() {
		// The count starts from the remaining time read once and drops by half a second each tick,
		// so it can drift from ProductCoupon.SecondsRemaining; with 3.0 remaining it shows 2.5,
		// 2.0, and so on down to 0.
		for(double seconds = ProductCoupon.SecondsRemaining; seconds > 0.0d; ) {
			seconds -= 0.5d;

			UIHelper.set_timer(m_label_timer, seconds);
			yield return UIManager.WAIT_FOR_TIMER;
		}

		// Cleared on natural completion so a later start does not see a finished coroutine as
		// running.
		m_coroutine_timer = null;
	}
}
