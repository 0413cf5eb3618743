using UnityEngine;

/// <summary>
/// The soft currency widget
/// </summary>
public class WidgetProductCurrencySoft : WidgetProductCurrency {
	//--------------------------------------------------------------------------
	//Properties

	/// <summary>
	/// Gets the product.
	/// </summary>
	/// <value>The product.</value>
	public ProductCurrencySoft Product { get { return Data as ProductCurrencySoft; } }

	//--------------------------------------------------------------------------
	//Serialized Private Properties

	[SerializeField] protected GameObject[] m_icons_price_soft;

	/// <summary>
	/// Refresh this instance.
	/// </summary>
	public override void refresh() {
		base.refresh();

		CurrencyType currency_type = Product != null ? Product.CurrencyType : CurrencyType.Invalid;

		// The icon index doubles as a lineage index; only the icon whose soft currency matches the
		// product stays active, and all are hidden when Product is null.
		for(int i = 0; i < m_icons_price_soft.Length; i++) {
			GameObject game_object = m_icons_price_soft[i];
			if(game_object == null) {
				continue;
			}

			LineageType lineage_type = EnumHelper.get_lineage_type(i);

			NGUITools.SetActive(game_object, currency_type == EnumHelper.get_currency_type_soft(lineage_type));
		}
	}
}
