using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shop screen: one scrollable list of product rows, in sections (premium packs, premium currency,
/// advisors, soft currency, profit multipliers, then every other shop product) and a footer. The
/// section buttons scroll the list to their section; a product type passed to show scrolls to the
/// row that holds it.
/// </summary>
public class ScreenShop : ScreenScrollable
{
	private const int SECTION_CURRENCY_PREMIUM_PACK = 0;
	private const int SECTION_CURRENCY_PREMIUM = 1;
	private const int SECTION_ANIMAL = 2;
	private const int SECTION_CURRENCY_SOFT = 3;
	private const int SECTION_PROFIT_MULTIPLIER = 4;
	private const int SECTION_OTHER = 5;

	/// <summary>
	/// Products per row; a pack row holds a single pack.
	/// </summary>
	private const int ROW_SIZE = 3;

	/// <summary>
	/// Raised with the product type name of the section a button scrolls to.
	/// </summary>
	public static event Action<string> on_screen_shop_hyperlink_event = null;

	[SerializeField] private WidgetCurrency m_widget_profit_multiplier;
	[SerializeField] private WidgetCurrency m_widget_vip;

	private List<WidgetScrollable> m_widgets_scrollable = new List<WidgetScrollable>(16);
	private List<int> m_row_sections = new List<int>(16);
	private ProductBase m_snap_product;
	private int m_snap_section = -1;
	private Coroutine m_wait_for_vip_expire;

	/// <summary>
	/// The premium product the shop was last opened on, or Invalid when it was opened on none.
	/// </summary>
	public static ProductTypeIAP ProductTypeIAP { get; private set; }

	public WidgetCurrency WidgetProfitMultiplier { get { return m_widget_profit_multiplier; } }
	public WidgetCurrency WidgetVIP { get { return m_widget_vip; } }

	public void on_adivsors_click()
	{
		scroll_to_section(SECTION_ANIMAL, EnumCache.PRODUCT_TYPE[ProductType.Animal_00]);
	}

	public void on_currency_premium_click()
	{
		scroll_to_section(SECTION_CURRENCY_PREMIUM, EnumCache.PRODUCT_TYPE_IAP[ProductTypeIAP.CurrencyPremium50_USD01]);
	}

	public void on_currency_premium_pack_click()
	{
		scroll_to_section(SECTION_CURRENCY_PREMIUM_PACK, EnumCache.PRODUCT_TYPE_IAP[ProductTypeIAP.PackPriceOne_00]);
	}

	public void on_currency_soft_click()
	{
		scroll_to_section(SECTION_CURRENCY_SOFT, EnumCache.PRODUCT_TYPE[ProductType.CurrencySoft_00]);
	}

	public void on_multiplier_click()
	{
		scroll_to_section(SECTION_PROFIT_MULTIPLIER, EnumCache.PRODUCT_TYPE[ProductType.ProfitMultiplier_00]);
	}

	public void on_vip_click()
	{
		dismiss(UISource.ScreenShopButtonVIP);
		ScreenManager.show<ScreenVIP>(UISource.ScreenShopButtonVIP);
	}

	public override void on_purchase_complete(ProductBase product)
	{
		base.on_purchase_complete(product);
		refresh();
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		m_wait_for_vip_expire = null;
	}

	/// <summary>
	/// Showing the shop again while it is open only moves the list to the product asked for.
	/// </summary>
	public override void refresh(params object[] args)
	{
		select_product(args);
		base.refresh(args);
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		// The products on sale change between visits, so the rows are built anew on each show.
		IsDataDirty = true;
		select_product(m_show_args);
		refresh();

		// VIP bonuses show in the shop's prices and amounts, so the list is refreshed when VIP ends.
		if (VIPManager.SecondsRemaining > 0.0)
		{
			this.wait_to_call(on_wait_for_vip_expire_complete, ref m_wait_for_vip_expire, (float)VIPManager.SecondsRemaining);
		}
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		m_snap_product = null;
		m_snap_section = -1;
	}

	protected override ISortable[] build_data()
	{
		IsDataDirty = false;

		List<WidgetScrollableShop.WidgetData> rows = new List<WidgetScrollableShop.WidgetData>(16);
		m_row_sections.Clear();

		List<ProductBase>[] sections = new List<ProductBase>[SECTION_OTHER + 1];
		for (int i = 0; i < sections.Length; ++i)
		{
			sections[i] = new List<ProductBase>();
		}

		ProductCurrencyPremium[] products_iap = ProductManager.get_shop_products_currency_premium();
		for (int i = 0; i < products_iap.Length; ++i)
		{
			ProductCurrencyPremium product = products_iap[i];

			if (product.IsStarterPack)
			{
				continue;
			}

			if (product.IsPack)
			{
				// Packs are offered only while ProductManager allows them.
				if (ProductManager.IsPremiumPackAvailable)
				{
					sections[SECTION_CURRENCY_PREMIUM_PACK].Add(product);
				}
				continue;
			}

			sections[SECTION_CURRENCY_PREMIUM].Add(product);
		}

		ProductStandard[] products_standard = ProductManager.get_shop_products_standard();
		for (int i = 0; i < products_standard.Length; ++i)
		{
			sections[get_section(products_standard[i])].Add(products_standard[i]);
		}

		for (int section = 0; section < sections.Length; ++section)
		{
			List<ProductBase> products = sections[section];
			products.sort(SortType.Weight);

			int row_size = (section == SECTION_CURRENCY_PREMIUM_PACK) ? 1 : ROW_SIZE;
			WidgetScrollableShop.WidgetData row = null;

			for (int i = 0; i < products.Count; ++i)
			{
				if (row == null || row.Products.Count >= row_size)
				{
					row = new WidgetScrollableShop.WidgetData();
					rows.Add(row);
					m_row_sections.Add(section);
				}

				row.add_product(products[i]);
			}
		}

		add_widgets();
		return rows.ToArray();
	}

	/// <summary>
	/// The row that holds the product asked for, else the first row of its section; null when
	/// nothing was asked for, so the list keeps its place. The request is used once, so later
	/// refreshes leave the list where the player scrolled it.
	/// </summary>
	protected override ISortable get_snap_to_data()
	{
		if (m_snap_section < 0)
		{
			return null;
		}

		ISortable[] data = m_scrollable_base.Data;
		ISortable snap_to_data = null;

		for (int i = 0; m_snap_product != null && data != null && i < data.Length; ++i)
		{
			WidgetScrollableShop.WidgetData row = data[i] as WidgetScrollableShop.WidgetData;

			if (row != null && row.Products.Contains(m_snap_product))
			{
				snap_to_data = row;
				break;
			}
		}

		if (snap_to_data == null)
		{
			snap_to_data = get_section_row(m_snap_section);
		}

		m_snap_product = null;
		m_snap_section = -1;
		return snap_to_data;
	}

	/// <summary>
	/// One row widget is made per row, of the kind its section shows, named "00", "01"... in row
	/// order, and the footer comes last.
	/// </summary>
	private void add_widgets()
	{
		for (int i = 0; i < m_widgets_scrollable.Count; ++i)
		{
			m_widgets_scrollable[i].return_to_pool(true);
		}
		m_widgets_scrollable.Clear();

		Transform parent = m_scrollable_base.GridTransform;
		WidgetScrollable widget = null;

		for (int i = 0; i < m_row_sections.Count; ++i)
		{
			switch (m_row_sections[i])
			{
			case SECTION_CURRENCY_PREMIUM_PACK:
				widget = ResourceManager.create<WidgetScrollableShopPack>(UIPrefabReferences.get_resource_id<WidgetScrollableShopPack>(), parent);
				break;
			case SECTION_CURRENCY_PREMIUM:
				widget = ResourceManager.create<WidgetScrollableShopIAP>(UIPrefabReferences.get_resource_id<WidgetScrollableShopIAP>(), parent);
				break;
			case SECTION_ANIMAL:
				widget = ResourceManager.create<WidgetScrollableShopAnimal>(UIPrefabReferences.get_resource_id<WidgetScrollableShopAnimal>(), parent);
				break;
			default:
				widget = ResourceManager.create<WidgetScrollableShop>(UIPrefabReferences.get_resource_id<WidgetScrollableShop>(), parent);
				break;
			}

			m_widgets_scrollable.Add(widget);
			widget.name = i.ToString("00");
		}

		widget = ResourceManager.create<WidgetScrollableShopFooter>(UIPrefabReferences.get_resource_id<WidgetScrollableShopFooter>(), parent);
		m_widgets_scrollable.Add(widget);
		widget.name = m_row_sections.Count.ToString("00");
	}

	private static int get_section(ProductStandard product)
	{
		if (product is ProductAnimal)
		{
			return SECTION_ANIMAL;
		}

		if (product is ProductCurrencySoft)
		{
			return SECTION_CURRENCY_SOFT;
		}

		if (product is ProductProfitMultiplier)
		{
			return SECTION_PROFIT_MULTIPLIER;
		}

		return SECTION_OTHER;
	}

	/// <summary>
	/// The first row of the section, or null when the section has no products.
	/// </summary>
	private ISortable get_section_row(int section)
	{
		ISortable[] data = m_scrollable_base.Data;
		int index = m_row_sections.IndexOf(section);

		return data.is_index_valid(index) ? data[index] : null;
	}

	private void scroll_to_section(int section, string variant_name)
	{
		if (on_screen_shop_hyperlink_event != null)
		{
			on_screen_shop_hyperlink_event(variant_name);
		}

		m_scrollable_base.scroll_to_data(get_section_row(section));
	}

	/// <summary>
	/// Reads the product asked for from the show arguments; the list snaps to its row on the next
	/// refresh.
	/// </summary>
	private void select_product(object[] args)
	{
		ProductTypeIAP = ZooHelper.get_enum(args, ProductTypeIAP.Invalid);
		ProductType product_type = ZooHelper.get_enum(args, ProductType.Invalid);

		if (ProductTypeIAP != ProductTypeIAP.Invalid)
		{
			m_snap_product = ProductManager.get_product(ProductTypeIAP);
			m_snap_section = EnumHelper.is_product_iap_pack(ProductTypeIAP) ? SECTION_CURRENCY_PREMIUM_PACK : SECTION_CURRENCY_PREMIUM;
		}
		else if (product_type != ProductType.Invalid)
		{
			ProductStandard product = ProductManager.get_product(product_type);
			m_snap_product = product;
			m_snap_section = (product != null) ? get_section(product) : SECTION_OTHER;
		}
		else
		{
			m_snap_product = null;
			m_snap_section = -1;
		}
	}

	private void on_wait_for_vip_expire_complete()
	{
		m_wait_for_vip_expire = null;
		set_dirty();
		refresh();
	}
}
