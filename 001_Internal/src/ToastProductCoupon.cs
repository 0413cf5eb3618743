/*
 * Warns that a product coupon is about to end. It is relevant once the coupon is available with a
 * minute or less left. While shown, it picks the BOGO or discount display and updates the timer
 * label on each wait tick. Clicking records the dismissal time and opens the shop on a
 * premium-currency product. The start of a new coupon also records that time.
 */
using UnityEngine;

public class ToastProductCoupon : ToastBase
{
	private const string SAVE_KEY_TIME_DISMISSED = "ToastProductCoupon::TimeDismissed";

	protected override string SaveKeyTimeDismissed
	{
		get { return SAVE_KEY_TIME_DISMISSED; }
	}

	public override float SecondsActive
	{
		get
		{
			// For example, with 42 s left the toast stays 42 s and ends with the coupon; above a
			// minute the base duration applies.
			return ProductCoupon.SecondsRemaining <= TimeHelper.SECONDS_IN_MINUTE ? (float)ProductCoupon.SecondsRemaining : base.SecondsActive;
		}
	}

	[SerializeField] private GameObject m_display_coupon_bogo;
	[SerializeField] private GameObject m_display_coupon_discount;
	[SerializeField] private UILabel m_label_timer;

	public override void on_click()
	{
		base.on_click();

		// Dismiss for a day
		TimeDismissed = Main.CurrentTime;

		// Go to shop
		ScreenManager.show<ScreenShop>(ProductTypeIAP.CurrencyPremium50_USD01, UISource.ToastProductCoupon);
	}

	public override bool is_relevant()
	{
		// Check for cleanup
		if (m_remaining_wait > 0f)
		{
			return true;
		}

		// Check for availability
		if (!ProductCoupon.IsAvailable)
		{
			return false;
		}

		// Check for timer
		return ProductCoupon.SecondsRemaining <= TimeHelper.SECONDS_IN_MINUTE;
	}

	protected override void add_listeners()
	{
		base.add_listeners();

		ProductCoupon.on_product_coupon_start_event += on_product_coupon_start_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		ProductCoupon.on_product_coupon_start_event -= on_product_coupon_start_listener;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		// Switch display
		NGUITools.SetActive(m_display_coupon_bogo,     ProductCoupon.CouponType == CouponType.BOGO);
		NGUITools.SetActive(m_display_coupon_discount, ProductCoupon.CouponType == CouponType.Discount);

		UIHelper.set_timer(m_label_timer, ProductCoupon.SecondsRemaining);
	}

	/// <summary>
	/// The label is set again on every wait tick, so it counts down while the toast is shown.
	/// </summary>
	protected override void on_wait()
	{
		UIHelper.set_timer(m_label_timer, ProductCoupon.SecondsRemaining);
	}

	#region Listeners

	/// <summary>
	/// Starting a coupon stamps the dismissal time, as a click does.
	/// </summary>
	private void on_product_coupon_start_listener()
	{
		TimeDismissed = Main.CurrentTime;
	}

	#endregion
}
