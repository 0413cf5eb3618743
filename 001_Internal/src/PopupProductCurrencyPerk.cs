using UnityEngine;

/// <summary>
/// Perk-currency shop popup that offers the single product from ProductManager and renews its offer
/// after each purchase.
/// </summary>
public class PopupProductCurrencyPerk : PopupProducts
{
	[SerializeField] private UITweener[] m_tweens_purchase;

	public ProductCurrencyPerk Product { get { return ProductManager.ProductCurrencyPerkPremium; } }

	protected override UISource UISourceDismiss { get { return UISource.PopupProductCurrencyPerkButtonDismiss; } }

	//PRODUCT_TYPE
	protected override void get_products()
	{
		m_products = ProductManager.get<ProductCurrencyPerk>();
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();

		HUD.Top.dismiss_widget(CurrencyType.Perk);
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		if (Product == null)
		{
			Log.error("Product is invalid");
			dismiss(UISource.NullReference);
			return;
		}

		FlyoffManager.prep_currency_flyoffs(this, CurrencyType.Perk);
		Product.refresh();

		refresh();
	}

	public override void on_purchase_complete(ProductBase product)
	{
		base.on_purchase_complete(product);

		ProductCurrencyPerk product_currency_perk = product as ProductCurrencyPerk;

		// Ignores completions of any product other than this popup's current one.
		if (product_currency_perk == null || product_currency_perk != Product)
		{
			return;
		}

		// Flyoffs only for a positive granted amount.
		if (Product.Delta != null && 0d < Product.Delta.Amount)
		{
			FlyoffManager.show_currency_flyoffs(this, CurrencyType.Perk, Product.Delta.Amount, 0f, transform);
		}

		UIHelper.play(m_tweens_purchase, true);

		// A new offer is prepared after each purchase so the shown offer is never the one just
		// bought.
		Product.refresh();
		refresh();
	}
}
