using UnityEngine;

/// <summary>
/// Represents a product that gives reward when a video ad is completed
/// </summary>
public class WidgetProductFestivalVideo : WidgetProductBase {
	/// <summary>
	/// Gets the UI source.
	/// </summary>
	/// <value>The UI source.</value>
	public override UISource UISource {
		get {
			switch(Product.ProductType) {
				case ProductType.FestivalVideoCurrency:	return UISource.WidgetProductFestivalVideoCurrency;
				case ProductType.FestivalVideoProfit:	return UISource.WidgetProductFestivalVideoTap;
				default:								return UISource.Invalid;
			}
		}
	}

	/// <summary>
	/// Gets the product.
	/// </summary>
	/// <value>The product.</value>
	public ProductFestivalVideo Product { get { return Data as ProductFestivalVideo; } }
	
	/// <summary>
	/// The timer button on the widget.
	/// </summary>
	[SerializeField] UIButton m_button_timer;

    [SerializeField] GameObject m_display_activated;

    public override bool is_product_valid(ProductBase product) {
		return product is ProductFestivalVideo;
	}

	public override void on_purchase_click() {
        PopupFestivalCrates popup = PopupManager.get<PopupFestivalCrates>();
        if (popup == null) {
            return;
        }

        popup.watch_video(Product);

        // Removing before adding keeps one subscription when the button is pressed more than once.
        ProductFestivalVideo.on_product_festival_video_purchased_event -= on_product_festival_video_purchased_listener;
        ProductFestivalVideo.on_product_festival_video_purchased_event += on_product_festival_video_purchased_listener;
    }

	public override void refresh () {
		base.refresh ();

		//Only show the timer button when neither the purchase button nor the activated display is shown
		NGUITools.SetActive(m_button_purchase, Product.IsAvailable);
		NGUITools.SetActive(m_display_activated, (Product.SecondsRemaining > 0.0d));
		// Read after the two lines above, so the timer shows only when neither the purchase button
		// nor the activated display is active.
		NGUITools.SetActive(m_button_timer, !ZooHelper.is_active(m_button_purchase, false) && !ZooHelper.is_active(m_display_activated, false));

		switch(Product.ProductType) {
			case ProductType.FestivalVideoCurrency:
				UIHelper.set_value(m_label_amount, StringHelper.to_string(Product.CurrencyDelta.Amount));
				break;
			case ProductType.FestivalVideoProfit:
				UIHelper.set_value(m_label_amount, StringHelper.build_timer(Product.Duration));
				break;
		}
	}

	//--------------------------------------------------------------------------
	//Listener methods
	
	/// <summary>
	/// Callback for when this product is purchased after watching the ad
	/// </summary>
	/// <param name="product">Product.</param>
	void on_product_festival_video_purchased_listener(ProductFestivalVideo product, ValidationBehavior source) {
		if(product != Product)
			return;

		// Unsubscribes after one reward so a later purchase does not reward twice.
		ProductFestivalVideo.on_product_festival_video_purchased_event -= on_product_festival_video_purchased_listener;
		PopupManager.handle_reward(Product.Reward, false, UISource);
	}

	
}
