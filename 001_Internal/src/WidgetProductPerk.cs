/*
 * Shows one perk as a purchasable item: the widget's product is always the shared
 * ProductManager.ProductPerk, while the PerkDefinition passed to populate selects the perk, its
 * lock state and its price. A click goes to confirmation with the price from
 * ProductPerk.get_price, and the definition is passed first in the purchase arguments.
 */
using UnityEngine;

public class WidgetProductPerk : WidgetProductStandard
{
	[SerializeField] private UIButton		m_button_locked;
	[SerializeField] private GameObject[]	m_display_default;
	[SerializeField] private GameObject[]	m_display_locked;
	[SerializeField] private GameObject[]	m_display_unlocked;

	public PerkDefinition	Definition		{ get; private set; }
	public ProductPerk		Product			{ get { return this.Data as ProductPerk; } }
	public override UISource	UISource	{ get { return UISource.WidgetProductPerk; } }

	public void	on_locked_widget_click()
	{
		show_flyoff_text(Localization.Format("PHRASE_UNLOCKS_AT_LEVEL_X", Definition.SortWeight));
	}
	public override void	on_purchase_click()
	{
		CurrencyDelta price = ProductPerk.get_price(Definition);
		confirm_purchase(price);
	}
	public override bool	is_product_valid(ProductBase product) { return product is ProductPerk; }
	public override void	populate(object data)
	{
		// The widget's data is the shared perk product, not the argument; the definition is kept
		// separately below.
		base.populate(ProductManager.ProductPerk);

		Definition = data as PerkDefinition;
		if (Definition == null)
		{
			NGUITools.SetActive(this, false);
			return;
		}
		// Locked and unlocked displays are exclusive, and the locked button is only available
		// while the perk is locked.
		bool is_locked = !Definition.IsAvailable;
		NGUITools.SetActive(m_display_locked, is_locked);
		NGUITools.SetActive(m_display_unlocked, !is_locked);
		if (m_button_locked != null) m_button_locked.IsAvailable = is_locked;
		refresh();
	}

	///////////////////////////////////////////////////////////////////////////
	// protected methods
	///////////////////////////////////////////////////////////////////////////
	protected override void	purchase(params object[] args) { base.purchase(Definition, args); }
	protected override void	set_price_text()
	{
		if (Product == null)
		{
			UIHelper.set_value(m_label_price, string.Empty);
			return;
		}
		bool is_affected_by_perk = false;
		// Free purchases show LABEL_FREE and hide m_display_default; the perk-effect display
		// follows the flag returned by get_price.
		CurrencyDelta price = ProductPerk.get_price(Definition, out is_affected_by_perk);
		if (IsPurchaseFree)
			UIHelper.set_loc(m_label_price, "LABEL_FREE");
		else
			UIHelper.set_value(m_label_price, StringHelper.to_string(price.Amount));
		NGUITools.SetActive(m_display_default, !IsPurchaseFree);
		NGUITools.SetActive(m_display_is_affected_by_perk, is_affected_by_perk);
	}
}
