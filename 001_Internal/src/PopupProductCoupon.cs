/*
 * Announces a newly acquired coupon. The description depends on where the coupon came from, and
 * the widget shows the premium-currency product it applies to. It is shown through a pending flag,
 * and its button opens the shop on a fixed product.
 */
using UnityEngine;

public class PopupProductCoupon : PopupBase
{
	[SerializeField]
	private WidgetProductIAP m_widget_product;

	[SerializeField]
	private UILabel m_label_description;

	/// <summary>
	/// Product type of the displayed coupon. It is Invalid when no product was found.
	/// </summary>
	public static ProductTypeIAP ProductType { get; private set; }

	public static bool IsPending { get; set; }

	public static bool show_if_pending(UISource source)
	{
		// A coupon that is no longer available cancels a queued showing.
		if (!ProductCoupon.IsAvailable)
		{
			IsPending = false;
		}
		if (!IsPending)
		{
			return false;
		}
		PopupManager.show<PopupProductCoupon>(source);
		IsPending = false;
		return true;
	}

	public void on_get_currency_click()
	{
		dismiss(UISource.PopupProductCouponButtonGet);
		ScreenManager.show<ScreenShop>(ProductTypeIAP.CurrencyPremium50_USD01, UISource.PopupProductCouponButtonGet);
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		switch (ProductCoupon.CouponSource)
		{
		case CouponSource.Animal:
			UIHelper.set_loc(m_label_description, "DESCRIPTION_COUPON_ACQUIRED_ANIMAL");
			break;
		case CouponSource.Debug:
			UIHelper.set_loc(m_label_description, "DESCRIPTION_COUPON_ACQUIRED_ANIMAL");
			break;
		case CouponSource.IAP:
			UIHelper.set_loc(m_label_description, "DESCRIPTION_COUPON_ACQUIRED_IAP");
			break;
		case CouponSource.RewardCrate:
			UIHelper.set_loc(m_label_description, "DESCRIPTION_COUPON_ACQUIRED_REWARD_CRATE");
			break;
		}
		// Reset first, so a failed lookup leaves Invalid instead of a previous coupon's type.
		ProductType = ProductTypeIAP.Invalid;
		// Discount coupons carry their own product; other coupon types look the product up by
		// Target.
		ProductCurrencyPremium productCurrencyPremium = ((ProductCoupon.CouponType != CouponType.Discount) ? ProductManager.get_product(ProductCoupon.Target) : ProductCoupon.DiscountProduct);
		if (productCurrencyPremium == null)
		{
			dismiss(UISource.NullReference);
			return;
		}
		ProductType = productCurrencyPremium.ProductTypeIAP;
		m_widget_product.populate(productCurrencyPremium);
	}
}
