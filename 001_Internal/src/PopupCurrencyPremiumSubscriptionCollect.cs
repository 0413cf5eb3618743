/*
 * Shows the daily payout of the premium currency subscription and grants it when it is due. On
 * show it loads the subscription product into its widget and calls refresh. When a collection is
 * allowed, refresh fills the reward labels, collects the day's payout, plays premium and VIP
 * flyoffs and dismisses after the longer one. A midnight countdown drives the progress bar and
 * calls refresh again when it ends. A successful purchase of this subscription's offer also calls
 * refresh and then swaps the reward text for an extension message.
 */
using System;
using UnityEngine;

[Serializable]
public class PopupCurrencyPremiumSubscriptionCollect : PopupBase
{
	#region Editor
#pragma warning disable 0649

	[SerializeField] private GameObject m_display_expired;
	[SerializeField] private GameObject m_display_timer;
	[SerializeField] private UILabel m_label_currency_premium;
	[SerializeField] private UILabel m_label_days_remaining;
	[SerializeField] private UILabel m_label_renew;
	[SerializeField] private UILabel m_label_timer;
	[SerializeField] private UILabel m_label_vip;
	[SerializeField] private UISprite m_progress_bar;
	[SerializeField] private Transform m_flyoff_origin_currency_premium;
	[SerializeField] private Transform m_flyoff_origin_vip;
	[SerializeField] private WidgetProductIAP m_widget_product_subscription;

#pragma warning restore 0649
	#endregion

	/// <summary>
	/// Static pair that lets other code defer this popup. show_if_pending opens it with the stored
	/// source and then clears both values.
	/// </summary>
	public static UISource PendingSource { get; set; }
	public static bool     IsPending     { get; set; }

	public static bool show_if_pending(UISource source)
	{
		if (!IsPending)
			return false;

		PopupManager.show<PopupCurrencyPremiumSubscriptionCollect>(PendingSource);
		PendingSource = UISource.Invalid;
		IsPending     = false;
		return true;
	}

	/// <summary>
	/// Calling this collects the payout whenever CanCollect is true, so every path that calls
	/// refresh can grant a reward.
	/// </summary>
	public override void refresh()
	{
		base.refresh();

		start_timer(m_label_timer);

		// Days Remaining
		int    days_remaining = CurrencyPremiumSubscription.DaysRemaining;
		double amount_per_day = CurrencyPremiumSubscription.AmountPerDay;

		UIHelper.set_loc(m_label_days_remaining, "PHRASE_DAYS_REMAINING", days_remaining.ToString("N0"));
		UIHelper.set_loc(m_label_renew, "DESCRIPTION_PRODUCT_CURRENCY_PREMIUM_SUBSCRIPTION_RENEW", StringHelper.build_string(CurrencyType.Premium, amount_per_day));
		// The timer panel shows only while days remain, so zero days shows the expired panel.
		NGUITools.SetActive(m_display_timer, days_remaining > 0);
		// Reads the state set just above, so this line must stay after it.
		NGUITools.SetActive(m_display_expired, !m_display_timer.activeSelf);

		// With no payout due, both reward labels are hidden and the method stops before any
		// collection or flyoff.
		if (!CurrencyPremiumSubscription.CanCollect)
		{
			NGUITools.SetActive(m_label_currency_premium, false);
			NGUITools.SetActive(m_label_vip, false);
			return;
		}

		NGUITools.SetActive(m_label_currency_premium, true);
		NGUITools.SetActive(m_label_vip, true);

		// Label > Currency
		UIHelper.set_loc(m_label_currency_premium, "DESCRIPTION_YOU_GOT", StringHelper.build_string(CurrencyType.Premium, amount_per_day));

		// Label > VIP
		UIHelper.set_value(m_label_vip, CurrencyType.VIP, amount_per_day, 1, 2, true);

		// Give reward
		CurrencyPremiumSubscription.collect();

		// Flyoffs
		disable_input(this);
		// Flyoffs start only after the show tweens finish.
		float shared_delay = UIHelper.get_duration(m_tweens_show);
		float flyoff_delay = FlyoffManager.show_currency_flyoffs(this, CurrencyType.Premium, amount_per_day, shared_delay, m_flyoff_origin_currency_premium);
		      // The VIP flyoff starts 0.5 seconds after the premium one, and the longer delay
		      // wins. For example, returns of 1.2 and 1.7 make the popup wait 1.7.
		      flyoff_delay = Math.Max(flyoff_delay, FlyoffManager.show_currency_flyoffs(this, CurrencyType.VIP, amount_per_day, shared_delay + 0.5f, m_flyoff_origin_vip)); // Delay VIP
		// Input stays off from the line above until this timed dismiss.
		wait_to_dismiss(flyoff_delay, UISource.PopupCurrencyPremiumSubscriptionCollectRefresh);
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		IAPHelper.on_iap_purchase_successful_event += on_iap_purchase_successful_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		IAPHelper.on_iap_purchase_successful_event -= on_iap_purchase_successful_listener;
	}

	/// <summary>
	/// The countdown always targets the next midnight.
	/// </summary>
	protected override double get_timer_seconds(UILabel label)
	{
		return Main.SecondsUntilMidnight;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		// Product
		m_product = ProductManager.get_product_subscription(ProductTypeIAP.Subscription_00);
		m_widget_product_subscription.populate(m_product);

		// Refresh
		refresh();
	}

	protected override void on_timer_changed(UILabel label, double seconds)
	{
		base.on_timer_changed(label, seconds);

		// Fill is the fraction of the day still left, so a quarter of the day remaining gives
		// 0.25.
		m_progress_bar.fillAmount = (float)(Main.SecondsUntilMidnight / TimeHelper.SECONDS_IN_DAY);
	}

	protected override void on_timer_complete(UILabel label)
	{
		base.on_timer_complete(label);
		refresh();
	}

	private void on_iap_purchase_successful_listener(IAPOffer offer)
	{
		// Only a purchase of this popup's own subscription offer is handled, and any null in the
		// chain ignores the event.
		if (m_product == null || m_product.Offer == null || offer == null || offer.OfferID != m_product.Offer.OfferID)
			return;

		// Refresh runs first because it may hide or rewrite the currency label. The lines after it
		// then force the extension message to show.
		refresh();
		NGUITools.SetActive(m_label_currency_premium, true);
		UIHelper.set_loc(m_label_currency_premium, "DESCRIPTION_SUBSCRIPTION_EXTENDED");
	}

	#region Private Variables

	/// <summary>
	/// Filled in on_show_start and used to match incoming purchases.
	/// </summary>
	private ProductSubscription m_product;

	#endregion
}
