/*
 * Shows a reward crate bought with keys: a click buys it when the price is affordable and
 * otherwise opens the not-enough-key popup. Between add_listeners and remove_listeners the widget
 * listens to the static crate purchase event; on a matching purchase it updates the crate's price,
 * refreshes, and hands a random reward from the crate to PopupManager. The UI source follows the
 * crate tier, with Invalid for any other tier.
 */
using UnityEngine;

public class WidgetProductRewardCrate : WidgetProductBase
{
	[SerializeField] private UITweener m_tween_affordable;

	///////////////////////////////////////////////////////////////////////////
	// properties
	///////////////////////////////////////////////////////////////////////////
	public override UISource	UISource	{ get { switch (Product.TierType) { case TierType.Bronze : return UISource.WidgetProductRewardCrateBronze; case TierType.Silver : return UISource.WidgetProductRewardCrateSilver; case TierType.Gold : return UISource.WidgetProductRewardCrateGold; default : return UISource.Invalid; } } }
	public ProductRewardCrate	Product		{ get { return Data as ProductRewardCrate; } }
	public UITweener			TweenAffordable	{ get { return m_tween_affordable; } }

	///////////////////////////////////////////////////////////////////////////
	// public methods
	///////////////////////////////////////////////////////////////////////////
	public override bool	is_product_valid(ProductBase product) { return product is ProductRewardCrate; }
	public override void	on_purchase_click()
	{
		// Affordability is checked here; the purchase itself runs through the base purchase().
		if (CurrencyManager.has_amount(Product.Price)) purchase();
		else PopupManager.show<PopupNotEnoughCrateKey>(UISource);
	}

	///////////////////////////////////////////////////////////////////////////
	// protected methods
	///////////////////////////////////////////////////////////////////////////
	protected override void	add_listeners()
	{
		base.add_listeners();
		// Paired with the removal in remove_listeners, so each add is undone by one remove.
		ProductRewardCrate.on_product_reward_crate_purchased_event += on_product_reward_crate_purchased_listener;
	}
	protected override void	remove_listeners()
	{
		base.remove_listeners();
		ProductRewardCrate.on_product_reward_crate_purchased_event -= on_product_reward_crate_purchased_listener;
	}

	///////////////////////////////////////////////////////////////////////////
	// protected methods
	///////////////////////////////////////////////////////////////////////////
	protected override string	get_probability_info(bool hide_zero_weights = true) { return Product.get_probability_info(true); }

	///////////////////////////////////////////////////////////////////////////
	// event listeners
	///////////////////////////////////////////////////////////////////////////
	private void	on_product_reward_crate_purchased_listener(ProductBase product, ValidationBehavior source)
	{
		// Every crate widget receives every crate purchase; only the widget showing the bought
		// product reacts.
		if (product != Product) return;
		// The price is updated before refresh() so the redrawn widget shows the new price.
		Product.update_price();
		refresh();
		PopupManager.handle_reward(Product.get_random_reward(), true, UISource);
	}
}
