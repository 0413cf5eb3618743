/*
 * Festival crate shop. It lists festival crate and video products, plus one premium pack chosen by
 * the player's price tier. Watching a video records the chosen product, and a completed view with
 * points finalizes it and marks the popup pending so show_if_pending can reopen it. Three groups
 * of timer labels count down to festival end, midnight and the video product's expiry. A tick on
 * the product timers refreshes the product widgets. A festival state change dismisses the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PopupFestivalCrates : PopupProducts
{
	#region Editor
#pragma warning disable 0649

	[SerializeField] private WidgetCurrency m_widget_currency_festival;
	[SerializeField] private WidgetProductIAP[] m_widget_product_pack;
	[SerializeField] private GameObject[] m_display_multi;
	[SerializeField] private GameObject[] m_display_single;
	[SerializeField] private UILabel[] m_label_timer_festival;
	[SerializeField] private UILabel[] m_label_timer_midnight;
	[SerializeField] private UILabel[] m_label_timer_product;

#pragma warning restore 0649
	#endregion

	/// <summary>
	/// Set from the chosen pack in get_products, so it reflects the latest fetch.
	/// </summary>
	public static ProductTypeIAP ProductTypeIAP { get; private set; }
	public static bool IsPending { get; set; }

	public WidgetCurrency WidgetFestival
	{
		get { return m_widget_currency_festival; }
	}

	public static bool show_if_pending(UISource source)
	{
		// Guards
		if (!IsPending)
			return false;

		PopupManager.show<PopupFestivalCrates>(source);
		IsPending = false;
		return true;
	}

	/// <summary>
	/// Rewards only a view that earned points and has a recorded video product. The product is
	/// cleared after finalizing so one view finalizes it once.
	/// </summary>
	public override bool on_incent_complete(int points = 0)
	{
		// Guards
		if (points <= 0)
			return false;

		if (m_product_video == null)
			return false;

		m_product_video.finalize_purchase(this);
		m_product_video = null;
		IsPending = true;
		return true;
	}

	/// <summary>
	/// The product is stored before the watch starts so on_incent_complete can finalize it.
	/// </summary>
	public void watch_video(ProductFestivalVideo product)
	{
		// Guards
		if (IsInputDisabled || product == null || product.ProductType == ProductType.Invalid || !product.IsAvailable)
			return;

		m_product_video = product;
		on_watch_video_click();
	}

	protected override void get_products()
	{
		ProductFestivalCrate[] product_crates = ProductManager.get<ProductFestivalCrate>();
		ProductFestivalVideo[] product_videos = ProductManager.get<ProductFestivalVideo>();

		List<ProductBase> products = new List<ProductBase>();
		for (int i = 0; i < product_crates.Length; i++)
			products.Add(product_crates[i]);
		for (int i = 0; i < product_videos.Length; i++)
			products.Add(product_videos[i]);
		// Crates come first and videos after them in the product list.
		m_products = products.ToArray();

		// Price Tier
		PriceTier price_tier = ProductManager.get_price_tier();
		m_product_pack = ProductManager.get_product_festival(price_tier);
		m_product_pack.refresh();
		ProductTypeIAP = m_product_pack.ProductTypeIAP;
	}

	protected override void refresh_widgets_product()
	{
		base.refresh_widgets_product();

		// Widget Product Packs
		for (int i = 0; i < m_widget_product_pack.Length; i++)
			m_widget_product_pack[i].populate(m_product_pack);

		// Toggle Display
		NGUITools.SetActive(m_display_multi, ProductFestivalVideo.IsAnyAvailable);
		// Runs after the multi displays are set, and shows the single layout only when none of
		// them is active.
		NGUITools.SetActive(m_display_single, !ZooHelper.is_any_active(m_display_multi, false));

		// Timers
		start_timer(m_label_timer_festival);
		start_timer(m_label_timer_midnight);
		start_timer(m_label_timer_product);
	}

	protected override double get_timer_seconds(UILabel label)
	{
		// Picks the countdown by which label group holds the label, rounded down to whole seconds.
		// Labels in no group get 0.
		if (CollectionHelper.contains(m_label_timer_festival, label))
			return Math.Floor(FestivalManager.SecondsRemaining);
		if (CollectionHelper.contains(m_label_timer_midnight, label))
			return Math.Floor(Main.SecondsUntilMidnight);
		if (!CollectionHelper.contains(m_label_timer_product, label))
			return 0;

		ProductFestivalVideo product = ProductManager.get_first<ProductFestivalVideo>();
		// The product timer follows the first festival video product, or 0 when there is none.
		return product != null ? Math.Floor(product.SecondsRemaining) : 0;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		FestivalManager.on_festival_state_changed_event -= on_festival_state_changed_listener;
	}

	protected override void on_timer_changed(UILabel label, double seconds)
	{
		base.on_timer_changed(label, seconds);

		// Only product timers refresh the widgets, and that refresh restarts all three timer
		// groups.
		if (CollectionHelper.contains(m_label_timer_product, label))
			refresh_widgets_product();
	}

	private void on_festival_state_changed_listener()
	{
		// Any festival state change closes the shop.
		dismiss(UISource.PopupFestivalCratesFestivalStateChanged);
	}

	#region Private Variables

	private ProductCurrencyPremium m_product_pack;
	private ProductFestivalVideo m_product_video;

	#endregion
}
