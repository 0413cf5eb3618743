/*
 * Widget for products paid with soft, premium or token currency, such as animals, eggs, crates and
 * gacha. UISource maps each listed ProductType to its own source and returns Invalid for the rest.
 * A click marks the product as seen, sends animal collections and hybrid eggs shown in the shop to
 * their own popup or screen, shows the not-enough-currency popup when the price can't be paid, and
 * otherwise confirms above-threshold prices or buys directly. set_price_text switches on only one
 * of three price displays, chosen by the price's currency type.
 */
using UnityEngine;

public class WidgetProductStandard : WidgetProductBase
{
	[SerializeField] protected GameObject	m_display_maxed;			// shown when data is maxed
	[SerializeField] protected GameObject	m_display_new;				// shown when data is new
	[SerializeField] protected GameObject	m_display_premium;			// product currency premium
	[SerializeField] protected GameObject	m_display_soft;				// product currency soft
	/// <summary>
	/// Shown in place of the currency icons when the price is paid in tokens.
	/// </summary>
	[SerializeField] protected GameObject	m_display_tokens;
	[SerializeField] protected UILabel		m_label_description;
	[SerializeField] protected UILabel		m_label_timer;
	/// <summary>
	/// The player's current token balance, shown next to a token price.
	/// </summary>
	[SerializeField] protected UILabel		m_label_token_amount;

	///////////////////////////////////////////////////////////////////////////
	// properties
	///////////////////////////////////////////////////////////////////////////
	public override UISource	UISource
	{
		get
		{
			// The switch reads Product.ProductType, so Data must hold a ProductStandard when this
			// is read.
			switch (Product.ProductType)
			{
			// animals
			case ProductType.Animal_00 : return UISource.WidgetProductAnimal_00;
			case ProductType.Animal_01 : return UISource.WidgetProductAnimal_01;
			case ProductType.Animal_02 : return UISource.WidgetProductAnimal_02;
			case ProductType.Animal_03 : return UISource.WidgetProductAnimal_03;
			case ProductType.Animal_04 : return UISource.WidgetProductAnimal_04;
			case ProductType.Animal_05 : return UISource.WidgetProductAnimal_05;
			case ProductType.AnimalCustom : return UISource.WidgetProductAnimalCustom;
			case ProductType.AnimalCollection_10 : return UISource.WidgetProductAnimalCollection_10;
			case ProductType.AnimalCollection_25 : return UISource.WidgetProductAnimalCollection_25;
			case ProductType.AnimalCollection_50 : return UISource.WidgetProductAnimalCollection_50;
			case ProductType.Candy : return UISource.WidgetProductCandy;
			case ProductType.CurrencySoft_00 : return UISource.WidgetProductCurrencySoft_00;
			case ProductType.CurrencySoft_01 : return UISource.WidgetProductCurrencySoft_01;
			case ProductType.EggAccelerate : return UISource.WidgetProductEggAccelerate;
			case ProductType.EggHybrid : return UISource.WidgetProductEggHybrid;
			case ProductType.FestivalCrateBronze : return UISource.WidgetProductFestivalCrateBronze;
			case ProductType.FestivalCrateSilver : return UISource.WidgetProductFestivalCrateSilver;
			case ProductType.FestivalCrateGold : return UISource.WidgetProductFestivalCrateGold;
			case ProductType.FestivalVideoCurrency : return UISource.WidgetProductFestivalVideoCurrency;
			case ProductType.FestivalVideoProfit : return UISource.WidgetProductFestivalVideoProfit;
			case ProductType.GachaBronze : return UISource.WidgetProductGachaBronze;
			case ProductType.GachaSilver : return UISource.WidgetProductGachaSilver;
			case ProductType.GachaGold : return UISource.WidgetProductGachaGold;
			case ProductType.HabitatPremium : return UISource.WidgetProductHabitatButtonPremium;
			case ProductType.HabitatSoft : return UISource.WidgetProductHabitatButtonSoft;
			case ProductType.HabitatSocket : return UISource.WidgetProductHabitatSocket;
			case ProductType.ProfitMultiplier_00 : return UISource.WidgetProductProfitMultiplier_00;
			case ProductType.ProfitMultiplier_01 : return UISource.WidgetProductProfitMultiplier_01;
			case ProductType.RewardCrateBronze : return UISource.WidgetProductRewardCrateBronze;
			case ProductType.RewardCrateSilver : return UISource.WidgetProductRewardCrateSilver;
			case ProductType.RewardCrateGold : return UISource.WidgetProductRewardCrateGold;
			case ProductType.TokenGachaBronze_01 : return UISource.WidgetProductTokenGachaBronze_01;
			case ProductType.TokenGachaBronze_03 : return UISource.WidgetProductTokenGachaBronze_03;
			case ProductType.TokenGachaBronze_05 : return UISource.WidgetProductTokenGachaBronze_05;
			case ProductType.TokenGachaBronze_10 : return UISource.WidgetProductTokenGachaBronze_10;
			case ProductType.TokenGachaSilver_01 : return UISource.WidgetProductTokenGachaSilver_01;
			case ProductType.TokenGachaSilver_03 : return UISource.WidgetProductTokenGachaSilver_03;
			case ProductType.TokenGachaSilver_05 : return UISource.WidgetProductTokenGachaSilver_05;
			case ProductType.TokenGachaSilver_10 : return UISource.WidgetProductTokenGachaSilver_10;
			case ProductType.TokenGachaGold_01 : return UISource.WidgetProductTokenGachaGold_01;
			case ProductType.TokenGachaGold_03 : return UISource.WidgetProductTokenGachaGold_03;
			case ProductType.TokenGachaGold_05 : return UISource.WidgetProductTokenGachaGold_05;
			case ProductType.TokenGachaGold_10 : return UISource.WidgetProductTokenGachaGold_10;
			default : return UISource.Invalid;
			}
		}
	}
	public ProductStandard	Product	{ get { return Data as ProductStandard; } }

	public void	on_coming_soon_click()
	{
		show_flyoff_text(Localization.Get("PHRASE_COMING_SOON"));
	}
	public override void	on_purchase_click()
	{
		// A disabled button, a missing product or a coming-soon product ends the click without any
		// feedback.
		if (!m_button_purchase.IsAvailable || Product == null || Product.IsComingSoon) return;
		// Set before any branch, so the product is marked even when the click ends in a popup or a
		// screen.
		Product.WasAvailable = true;

		// animal collections
		if (Product is ProductAnimalCollection && is_ui_base<ScreenShop>())
		{
			// Inside ScreenShop the collection opens its own popup instead of a purchase;
			// elsewhere it falls through to the price check.
			PopupManager.show<PopupProductAnimalCollection>(UISource);
			return;
		}

		// eggs
		if (Product is ProductEggHybrid && is_ui_base<ScreenShop>())
		{
			// In the shop the hybrid egg opens its own screen; elsewhere it is bought like other
			// products.
			ScreenManager.show<ScreenEggHybrid>(Product, UISource);
			return;
		}

		// others
		if (!CurrencyManager.has_amount(Product.Price))
		{
			show_popup_not_enough_currency(Product.Price);
			return;
		}
		// Prices above the product's threshold go through confirm_purchase with the product's
		// title and two description lines; lower prices are bought at once.
		if (Product.IsAboveThreshold) confirm_purchase(Product.Price);
		else purchase();
	}
	public override bool	is_product_valid(ProductBase product) { return product is ProductStandard; }
	public override void	refresh()
	{
		// Base refresh runs first; a null product then hides the widget.
		base.refresh();
		if (Product == null)
		{
			NGUITools.SetActive(this, false);
			return;
		}
		UIHelper.set_value(m_label_description, Product, LineageManager.ActiveLineageType);
		// The maxed and new markers are cleared on every refresh.
		NGUITools.SetActive(m_display_maxed, false);
		NGUITools.SetActive(m_display_new, false);
		// Input follows IsAvailable on every refresh.
		set_input_enabled(Product.IsAvailable);
	}

	///////////////////////////////////////////////////////////////////////////
	// protected methods
	///////////////////////////////////////////////////////////////////////////
	protected override void	confirm_purchase(CurrencyDelta price)
	{
		// Uses the product's own confirm texts; the product must be set, as it is on the
		// on_purchase_click path.
		confirm_purchase(price, Product.ConfirmTitle, Product.ConfirmDescription_00, Product.ConfirmDescription_01);
	}
	protected override void	set_price_text()
	{
		base.set_price_text();
		ProductStandard product = Product;
		// Without a price, the three currency displays keep whatever state they already had.
		if (product == null || product.Price == null) return;
		CurrencyDelta currency_delta = product.Price;
		NGUITools.SetActive(m_display_premium, false);
		NGUITools.SetActive(m_display_soft, false);
		NGUITools.SetActive(m_display_tokens, false);
		// Token prices show LABEL_FREE plus the current token balance instead of an amount, soft
		// prices show the formatted delta, and every other currency counts as premium.
		if (EnumHelper.is_token(currency_delta.CurrencyType))
		{
			NGUITools.SetActive(m_display_tokens, true);
			UIHelper.set_loc(m_label_price, "LABEL_FREE");
			UIHelper.set_value(m_label_token_amount, CurrencyManager.get_amount(currency_delta.CurrencyType));
		}
		else if (currency_delta.IsCurrencySoft)
		{
			NGUITools.SetActive(m_display_soft, true);
			UIHelper.set_value(m_label_price, StringHelper.build_string(currency_delta));
		}
		else
		{
			// In the shop an animal collection shows LABEL_GET, since its click opens a popup
			// rather than paying here.
			NGUITools.SetActive(m_display_premium, true);
			if (is_ui_base<ScreenShop>() && product is ProductAnimalCollection)
				UIHelper.set_loc(m_label_price, "LABEL_GET");
			else
				UIHelper.set_value(m_label_price, StringHelper.to_string(currency_delta.Amount));
		}

	}
}
