/*
 * Product widget for a single candy level. It is populated with a CandyDefinition but binds the
 * base to a shared candy product. refresh switches between the selected and deselected buttons and
 * between the locked, purchase and free video buttons, and greys out the icon for unavailable
 * candy. Purchase clicks check queue or board space and currency, then either start a video
 * upgrade offer or go through confirm_purchase, passing the definition and candy source along.
 * Listeners for quick-buy selection changes and candy or upgrade purchases keep the selection
 * state and the price current.
 */
using UnityEngine;

public class WidgetProductCandy : WidgetProductStandard
{
	/// <summary>
	/// Grey tint (94 of 255 on each channel) applied to the icon of candy that is not available
	/// yet.
	/// </summary>
	public static readonly Color COLOR_CANDY_LOCKED = new Color(94 / 255f, 94 / 255f, 94 / 255f);
	public static readonly Color COLOR_CANDY_UNLOCKED = Color.white;

	#region Inspector
	[SerializeField] UIButton m_button_selected;
	[SerializeField] UIButton m_button_locked;
	[SerializeField] UIButton m_button_deselected;
	[SerializeField] UIButton m_button_video_free;
	[SerializeField] WidgetIcon2D m_icon_candy;
	[SerializeField] UILabel m_label_level;
	[SerializeField] UILabel m_label_animal_level_requirement;
	[SerializeField] GameObject[] m_display_locked;
	[SerializeField] GameObject[] m_display_unlocked;
	[SerializeField] ParticleSystem[] m_fx_selected;
	[SerializeField] UITweener[] m_tweens_selected;
	#endregion

	public CandyDefinition Definition { get; private set; }
	/// <summary>
	/// Virtual so a subclass can bind a different candy product and source.
	/// </summary>
	public virtual CandySource CandySource { get { return CandySource.Product; } }
	public virtual ProductCandy Product { get { return ProductManager.ProductCandy; } }
	public override UISource UISource { get { return UISource.WidgetProductCandy; } }

	#region Events
	public void on_locked_click()
	{
		show_flyoff_text(Localization.Format("PHRASE_UNLOCKS_AT_ANIMAL_LEVEL_X", CandyManager.get_animal_level_requirement(Definition)));
	}

	public override void on_purchase_click()
	{
		// When queueing is available, only a full queue blocks the purchase. Without queueing, the
		// merge board needs an empty socket.
		var is_queueing_available = ProductManager.is_queueing_available<ProductCandy>();
		if (is_queueing_available && QueueManager.IsMaxed)
		{
			show_flyoff_text(Localization.Get("ERROR_CANDY_QUEUE_MAX"), m_button_purchase);
			return;
		}
		else if (!is_queueing_available && !BoardManager.has_empty_socket())
		{
			show_flyoff_text(Localization.Get("ERROR_MERGE_BOARD_FULL"), m_button_purchase);
			return;
		}

		var ui_base = get_ui_base();

		var price = ProductCandy.get_price(Definition);
		if (!CurrencyManager.has_amount(price))
		{
			show_popup_not_enough_currency(price);
			return;
		}

		VideoOfferProductCandyUpgrade video_offer = null;
		// If the incentive manager starts a video upgrade offer for this candy, its popup is shown
		// instead of the purchase confirmation.
		if (IncentivizeManager.begin_video_offer_product_candy_upgrade(Definition, CandySource, out video_offer))
		{
			PopupManager.show<PopupProductCandyUpgrade>(video_offer, UISource);
		}
		else
		{
			confirm_purchase(price);
		}
	}

	public void on_select_quick_buy_click()
	{
		if (Definition == null)
		{
			return;
		}

		// Picking the candy that is already selected does nothing, so the selection tweens and
		// effects don't replay.
		if (Definition == CandyManager.QuickBuySelectedDefinition)
		{
			return;
		}

		// Selection is stored by level. The resulting level-changed event makes the listening
		// candy widgets refresh.
		CandyManager.set_quick_buy_selected_level(Definition.Level);

		UIHelper.play(m_tweens_selected);
		UIHelper.play(m_fx_selected);
	}
	#endregion

	#region WidgetProductBase
	public override bool is_product_valid(ProductBase product)
	{
		return product is ProductCandy;
	}

	public override void populate(object data)
	{
		// The base is populated with the shared product, not with the passed definition. The
		// base's refresh therefore runs before Definition is set, which is why refresh is called
		// again at the end of this method.
		base.populate(Product);

		Definition = (data as CandyDefinition);
		if (Definition == null)
		{
			NGUITools.SetActive(this, false);
			return;
		}

		// Coming soon is simply the inverse of available for candy.
		var is_available = CandyManager.is_product_available(Definition);
		var is_coming_soon = !is_available;

		NGUITools.SetActive(m_display_locked, is_coming_soon);
		NGUITools.SetActive(m_display_unlocked, is_available);
		m_icon_candy.set_sprite(Definition.SpriteName, Definition.SpriteAtlas);

		// Clears selection tweens and effects left over from earlier use of the widget.
		UIHelper.stop(m_tweens_selected);
		UIHelper.stop(m_fx_selected, true);
		
		if (m_button_selected != null)
		{
			m_button_selected.IsAvailable = is_available;
		}

		if (m_button_deselected != null) 
		{
			m_button_deselected.IsAvailable = is_available;
		}

		UIHelper.set_loc(m_label_animal_level_requirement, "PHRASE_ANIMAL_LEVEL_X", CandyManager.get_animal_level_requirement(Definition));

		UIHelper.set_value(m_label_level, Definition.Level);

		refresh();
	}
	
	public override void refresh()
	{
		base.refresh();

		if (Definition == null)
		{
			return;
		}

		var is_selected = (Definition.Level == CandyManager.QuickBuySelectedLevel);
		var is_available = CandyManager.is_product_available(Definition);
		// The incentive manager's free candy gets the free video button in place of both the
		// locked and the purchase button.
		var is_free = (Definition == IncentivizeManager.get_free_candy());

		NGUITools.SetActive(m_button_selected, is_selected);
		NGUITools.SetActive(m_button_deselected, !is_selected);
		NGUITools.SetActive(m_button_locked, (!is_free && !is_available));
		NGUITools.SetActive(m_button_purchase, (!is_free && is_available));
		NGUITools.SetActive(m_button_video_free, is_free);

		m_icon_candy.set_color(is_available ? COLOR_CANDY_UNLOCKED : COLOR_CANDY_LOCKED);
	}
	#endregion

	#region WidgetProductStandard
	/// <summary>
	/// Every listener added here is removed again in remove_listeners.
	/// </summary>
	protected override void add_listeners()
	{
		base.add_listeners();

		CandyManager.on_quick_buy_selected_level_changed_event += on_quick_buy_selected_level_changed_listener;
		ProductCandy.on_product_candy_purchased_event += on_product_candy_purchased_listener;
		ProductCandyUpgrade.on_product_candy_upgrade_purchased_event += on_product_candy_upgrade_purchased_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		CandyManager.on_quick_buy_selected_level_changed_event -= on_quick_buy_selected_level_changed_listener;
		ProductCandy.on_product_candy_purchased_event -= on_product_candy_purchased_listener;
		ProductCandyUpgrade.on_product_candy_upgrade_purchased_event -= on_product_candy_upgrade_purchased_listener;
	}
	#endregion

	#region WidgetProductBase
	protected override void purchase(params object[] args)
	{
		// C# params packs these into a new array of Definition, CandySource and the original args
		// as one nested element, which the base then forwards to finalize_purchase.
		base.purchase(Definition, CandySource, args);
	}

	protected override void set_price_text()
	{
		if (Product == null)
		{
			UIHelper.set_value(m_label_price, string.Empty);
			return;
		}

		bool affected_by_perk;
		// The price is computed from the definition, and the out flag reports whether a perk
		// affected it.
		CurrencyDelta price = ProductCandy.get_price(Definition, out affected_by_perk);

		NGUITools.SetActive(m_display_is_affected_by_perk, affected_by_perk);
		UIHelper.set_value(m_label_price, price);
	}
	#endregion

	#region Callbacks
	void on_product_candy_purchased_listener(ProductCandy product, CandyBox candy_box, ValidationBehavior source)
	{
		// Only purchases of this widget's own candy update its price label.
		if (product == null || product.Definition != Definition)
		{
			return;
		}

		set_price_text();

		// The queue flyoff needs three things: the purchase came from this widget's own UI, the
		// HUD's queued-objects area is active, and no candy box was returned.
		if (source != get_ui_base())
		{
			return;
		}

		if (!ZooHelper.is_active(HUD.Top.TransformWidgetQueuedObjects, true))
		{
			return;
		}

		if (candy_box == null)
		{
			FlyoffManager.show_candy_flyoff<FlyoffCandyQueue>(this, product.Definition, 0f, m_icon_candy.transform, null);
		}
	}

	void on_product_candy_upgrade_purchased_listener(ProductCandyUpgrade product, ValidationBehavior source)
	{
		// Upgrades are matched by their DefinitionPrice, and only a matching upgrade redraws the
		// price.
		if (product == null || product.DefinitionPrice != Definition)
		{
			return;
		}

		set_price_text();
	}

	void on_quick_buy_selected_level_changed_listener()
	{
		refresh();
	}
	#endregion
}
