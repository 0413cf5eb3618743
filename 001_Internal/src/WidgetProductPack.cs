using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// IAP widget for bundle packs: it shows the timer, the price bubble and every item in the pack
/// gift, and can play fly-offs for the gift currencies.
/// </summary>
public class WidgetProductPack : WidgetProductIAP
{
	[SerializeField] private UILabel					m_label_price_bubble;	// speech bubble that prints the IAP price on screen
	[SerializeField] private UILabel					m_label_timer;
	[SerializeField] private GameObject					m_display_default;		// Displayed when Product is not a starter pack
	[SerializeField] private GameObject					m_display_starter_pack;	// Displayed when Product is a starter pack
	[SerializeField] private GameObject					m_speech_bubble;
	[SerializeField] private UIGrid						m_grid;
	[SerializeField] private WidgetProductInfo			m_widget_product_info;
	[SerializeField] private WidgetCurrencyDelta[]		m_widget_currency_delta;
	[SerializeField] private WidgetProductStandard[]	m_widget_product;
	[SerializeField] private WidgetProductAnimal[]		m_widget_product_animal;

	// cached list of all the currencys in gift with purchase, used in show_gift_flyoffs()
	// and in refresh() to get rid of currencys in the pack that have a product
	private List<CurrencyDelta> m_gift_currencys;

	public UILabel	LabelTimer	{ get { return m_label_timer; } }

	public override void	refresh()
	{
		// The base refresh runs first and may hide the widget; the checks below can then hide it
		// again or show it.
		base.refresh();
		m_gift_currencys = null;
		if (Product == null)
		{
			NGUITools.SetActive(this, false);
			return;
		}
		// pack products must contain a pack gift with purchase
		GiftWithPurchase gift = Product.Gifts.find(x => x.GiftWithPurchaseType == GiftWithPurchaseType.Pack);
		if (gift == null)
		{
			NGUITools.SetActive(this, false);
			return;
		}

		ProductCurrencyPremium product_currency_premium = Product as ProductCurrencyPremium;
		bool is_starter_pack = product_currency_premium != null && product_currency_premium.IsStarterPack;

		NGUITools.SetActive(m_display_starter_pack, is_starter_pack);
		// The default display is tied to the starter pack display's actual state, so it still
		// shows when no starter pack object is assigned.
		NGUITools.SetActive(m_display_default, m_display_starter_pack == null || !m_display_starter_pack.activeSelf);
		NGUITools.SetActive(m_widget_currency_delta, false);
		NGUITools.SetActive(m_widget_product, false);
		NGUITools.SetActive(m_widget_product_animal, false);
		NGUITools.SetActive(this, true);

		UIHelper.set_timer(m_label_timer, is_starter_pack ? StarterPack.SecondsRemaining : ProductManager.SecondsRemainingPacks);

		int animal_index = 0;
		int product_index = 0;
		m_gift_currencys = gift.get_currencys();
		for (int i = 0; i < gift.Products.Length; ++i)
		{
			ProductStandard product = gift.Products[i];
			if (product is ProductAnimal)
			{
				// handle animals differently, since there's a separate display for them
				m_widget_product_animal[animal_index++].populate(product as ProductAnimal);
			}
			else
			{
				m_widget_product[product_index++].populate(product);

				// remove currencys that were populated in the products of this pack from the currencys temp list
				m_gift_currencys.RemoveAll(x => x.CurrencyType == product.CurrencyType);
			}
		}
		// Currencies beyond the number of currency delta widgets are not shown.
		for (int i = 0; i < m_gift_currencys.Count && i < m_widget_currency_delta.Length; ++i)
			m_widget_currency_delta[i].populate(m_gift_currencys[i], false);

		if (m_widget_product_info != null)
		{
			m_widget_product_info.dismiss(false);
			m_widget_product_info.populate(Product);
		}
		if (m_grid != null) m_grid.Reposition();
	}
	/// <summary>
	/// Plays the fly-offs one after another and returns the longest single animation duration, not
	/// the total with delays. Example: delay_step 0.25 and three animated currencies start at 0,
	/// 0.25 and 0.5.
	/// </summary>
	public float	show_gift_flyoffs(float delay = 0f, float delay_step = 0.25f)
	{
		// Returns 0 until refresh has cached the gift currencies.
		if (Product == null || m_gift_currencys == null) return 0.0f;

		float longest_animation_duration = 0.0f;
		for (int i = 0; i < m_gift_currencys.Count && i < m_widget_currency_delta.Length; ++i)
		{
			float animation_duration = m_widget_currency_delta[i].show_flyoffs(delay);
			// The delay only grows for widgets that actually animated, so empty ones leave no
			// gaps.
			if (animation_duration > 0.0f)
				delay += delay_step;
			longest_animation_duration = Mathf.Max(animation_duration, longest_animation_duration);
		}

		return longest_animation_duration;
	}

	///////////////////////////////////////////////////////////////////////////
	// protected methods
	///////////////////////////////////////////////////////////////////////////
	protected override void	set_price_text()
	{
		base.set_price_text();
		UIHelper.set_value(m_label_price_bubble, m_label_price != null ? m_label_price.text : string.Empty);
		if (m_label_appraisal != null)
			NGUITools.SetActive(m_speech_bubble, !string.IsNullOrEmpty(m_label_appraisal.text));
		else
			NGUITools.SetActive(m_speech_bubble, false);
	}
}
