/*
 * Shows the popup for when the player lacks soft currency: it offers a premium-to-soft exchange
 * product and, under some conditions, a rewarded-video offer for a fixed soft-currency amount. A
 * normal show passes a CurrencyDelta and a callback; invoke_show resets the shared static state,
 * and on_show_start picks a variant, counts the showing and fills the labels. A finished video
 * stores the reward and sets IsPending. When show_if_pending reopens the popup, on_show_start
 * passes that reward to PopupManager and dismisses. Per-lineage counts of each variant are saved
 * and zeroed once the saved reset time has passed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupNotEnoughCurrencySoft : PopupProducts
{
	/// <summary>
	/// Invalid means "not chosen yet": assign_variant only runs the waterfall while CurrentVariant
	/// is Invalid.
	/// </summary>
	public enum Variant
	{
		Invalid = -1,
		Default = 0,
		Incent = 1
	}

	/// <summary>
	/// Key pattern for one saved count, with the lineage name and then the variant name appended.
	/// </summary>
	private const string SAVE_KEY_VARIANT_COUNT = "PopupNotEnoughCurrencySoft::VariantCount{0}{1}";

	/// <summary>
	/// Saved time after which every per-lineage, per-variant count is zeroed by get_variant_count.
	/// </summary>
	private const string SAVE_KEY_VARIANT_TIME_RESET = "PopupNotEnoughCurrencySoft::TimeVariantReset";

	/// <summary>
	/// Incent stays available while the count is below 3. Counts 0, 1 and 2 pass; the third showing
	/// raises it to 3 and blocks it until the next reset.
	/// </summary>
	private const int VARIANT_LIMIT = 3;

	/// <summary>
	/// Order in which variants are tried. Default is always available, so the waterfall always ends
	/// on a variant.
	/// </summary>
	private static readonly Variant[] VARIANT_WATERFALL = new Variant[2] { Variant.Incent, Variant.Default };

	/// <summary>
	/// Cache of built save-key strings, so each lineage/variant key string is formatted once.
	/// </summary>
	private static Dictionary<LineageType, Dictionary<Variant, string>> s_save_keys = new Dictionary<LineageType, Dictionary<Variant, string>>(default(EnumEqualityComparer<LineageType>));

	[SerializeField]
	private WidgetStarRarity m_widget_star_rarity;

	[SerializeField]
	private UIButton m_button_debug;

	[SerializeField]
	private GameObject m_display_profit_boost_bonus;

	[SerializeField]
	private GameObject m_display_profit_boost_none;

	[SerializeField]
	private GameObject m_display_profit_boost_bronze;

	[SerializeField]
	private GameObject m_display_profit_boost_silver;

	[SerializeField]
	private GameObject m_display_profit_boost_gold;

	[SerializeField]
	private GameObject m_display_profit_boost_platinum;

	[SerializeField]
	private GameObject m_display_incent_offer;

	[SerializeField]
	private UILabel m_label_incent;

	[SerializeField]
	private UILabel m_label_profit_boost;

	[SerializeField]
	private UILabel m_label_profit_boost_duration;

	[SerializeField]
	private UILabel m_label_profit_boost_multiplier;

	[SerializeField]
	private UILabel m_label_title;

	[SerializeField]
	private UILabel[] m_labels_description;

	/// <summary>
	/// Debug pick, consumed by the next assign_variant in debug builds and then set back to
	/// Invalid.
	/// </summary>
	private Variant m_variant_debug = Variant.Invalid;

	/// <summary>
	/// Run only when the first exchange product is bought, and cleared by clear().
	/// </summary>
	private Action m_callback;

	private CurrencyDelta m_currency_delta;

	private CurrencyDelta m_exchange_price;

	/// <summary>
	/// Non-null means a video finished and its reward waits for the next show.
	/// </summary>
	private RewardCurrency m_incent_reward;

	/// <summary>
	/// These statics are shared by every instance and are reset in invoke_show for each new
	/// request.
	/// </summary>
	public static Variant CurrentVariant { get; private set; }

	public static PriceStatus PriceStatus { get; private set; }

	public static bool IsPending { get; set; }

	public static bool IsDeclined { get; private set; }

	/// <summary>
	/// Requested amount minus the amount held of that currency, e.g. 500 requested with 320 held
	/// gives 180. The value is 0 with no delta and negative if the player already holds more.
	/// </summary>
	public double Shortfall => (m_currency_delta != null) ? (m_currency_delta.Amount - CurrencyManager.get_amount(m_currency_delta.CurrencyType)) : 0.0;

	protected override UISource UISourceDismiss => UISource.PopupNotEnoughCurrencySoftButtonDismiss;

	private double TimeVariantReset
	{
		get
		{
			return SaveSystem.get_double(SAVE_KEY_VARIANT_TIME_RESET);
		}
		set
		{
			SaveSystem.set_double(SAVE_KEY_VARIANT_TIME_RESET, value);
		}
	}

	/// <summary>
	/// Returns whether a show was requested. The flag is cleared after the request, so if show()
	/// runs during it, it still sees IsPending and takes the branch that needs no currency delta.
	/// </summary>
	public static bool show_if_pending(UISource source)
	{
		if (!IsPending)
		{
			return false;
		}
		PopupManager.show<PopupNotEnoughCurrencySoft>(source);
		IsPending = false;
		return true;
	}

	/// <summary>
	/// Clears state and marks the popup as declined before the base dismiss runs.
	/// </summary>
	public override void on_dismiss_click()
	{
		clear();
		IsDeclined = true;
		base.on_dismiss_click();
	}

	/// <summary>
	/// Debug cycling through the waterfall. From the last entry it wraps to the first; otherwise it
	/// picks the next available entry after the current one. CurrentVariant is set to Invalid so
	/// that assign_variant re-chooses it.
	/// </summary>
	public void on_debug_click()
	{
		if (DebugManager.IsReleaseBuild)
		{
			return;
		}
		if (CurrentVariant == VARIANT_WATERFALL.last())
		{
			CurrentVariant = Variant.Invalid;
			m_variant_debug = VARIANT_WATERFALL.first();
		}
		else
		{
			// With CurrentVariant Invalid, IndexOf gives -1, so the search starts at index 0.
			int num = Array.IndexOf(VARIANT_WATERFALL, CurrentVariant) + 1;
			for (int i = num; i < VARIANT_WATERFALL.Length; i++)
			{
				Variant variant = VARIANT_WATERFALL[i];
				if (is_variant_available(variant))
				{
					CurrentVariant = Variant.Invalid;
					m_variant_debug = variant;
					break;
				}
			}
		}
		// The wrapped first entry is not checked for availability in its branch. If it is
		// unavailable, assign_variant falls back to the waterfall. For example, a wrap to an
		// unavailable Incent ends on Default.
		if (!is_variant_available(m_variant_debug))
		{
			m_variant_debug = Variant.Invalid;
		}
		assign_variant();
		refresh();
	}

	public void on_profit_boost_bonus_click()
	{
		clear();
		dismiss(UISource.PopupNotEnoughCurrencySoftButtonProfitBoostBonus);
		PopupManager.show<PopupProfitBoost>(UISource.PopupNotEnoughCurrencySoftButtonProfitBoostBonus);
	}

	/// <summary>
	/// Grants nothing unless the Incent variant is showing and points are positive. The stored
	/// reward uses the same arguments that populate_incent advertises, and IsPending makes
	/// show_if_pending reopen the popup to pay it out.
	/// </summary>
	public override bool on_incent_complete(int points = 0)
	{
		if (CurrentVariant != Variant.Incent)
		{
			return false;
		}
		if (points <= 0)
		{
			return false;
		}
		m_incent_reward = new RewardCurrency(LineageManager.ActiveCurrencySoft, 1800.0, RewardSource.VideoNEC, TierType.Bronze);
		IsPending = true;
		return true;
	}

	public override void on_purchase_complete(ProductBase product)
	{
		base.on_purchase_complete(product);
		// Only a purchase of the first listed product runs the callback and closes the popup. The
		// callback runs before clear() nulls it.
		if (!(product == null) && !(product != m_products.first()))
		{
			if (m_callback != null)
			{
				m_callback();
			}
			clear();
			dismiss(UISource.PopupNotEnoughCurrencySoft);
		}
	}

	public override void refresh()
	{
		base.refresh();
		NGUITools.SetActive(m_button_debug, DebugManager.IsDebugBuild);
		// The incent offer shows only for the Incent variant, so a debug switch away hides it.
		NGUITools.SetActive(m_display_incent_offer, CurrentVariant == Variant.Incent);
		refresh_profit_boost();
	}

	/// <summary>
	/// The pending path needs no arguments. Otherwise more than one argument is required to pull
	/// out the CurrencyDelta and callback; with fewer, nothing is shown.
	/// </summary>
	public override void show(params object[] args)
	{
		if (IsPending)
		{
			base.show(args);
		}
		else if (args.Length > 1)
		{
			invoke_show(ZooHelper.get<CurrencyDelta>(args), ZooHelper.get<Action>(args), args);
		}
	}

	protected override void get_products()
	{
		m_products = ProductManager.get<ProductCurrencySoftExchange>();
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		// The reward path returns before assigning or counting a variant, so paying out does not
		// use up an Incent showing.
		RewardCurrency incent_reward = m_incent_reward;
		if (incent_reward != null)
		{
			handle_reward(incent_reward);
			return;
		}
		// The count is keyed by the current variant and populate_incent checks it, so
		// assign_variant must run first.
		assign_variant();
		increment_variant_count();
		populate_default();
		populate_incent();
		refresh();
	}

	protected override bool populate_widget(WidgetProductBase widget, ProductBase product)
	{
		WidgetProductCurrencySoftExchange widgetProductCurrencySoftExchange = widget as WidgetProductCurrencySoftExchange;
		if (widgetProductCurrencySoftExchange != null)
		{
			widgetProductCurrencySoftExchange.populate(product, Shortfall);
		}
		return base.populate_widget(widget, product);
	}

	/// <summary>
	/// Priority: a pending reward forces Incent, then the debug pick, then an existing non-Invalid
	/// choice, and last the first available waterfall entry.
	/// </summary>
	private void assign_variant()
	{
		if (m_incent_reward != null)
		{
			CurrentVariant = Variant.Incent;
			return;
		}
		if (DebugManager.IsDebugBuild && m_variant_debug != Variant.Invalid)
		{
			CurrentVariant = m_variant_debug;
			m_variant_debug = Variant.Invalid;
		}
		if (CurrentVariant != Variant.Invalid)
		{
			return;
		}
		Variant[] waterfall = VARIANT_WATERFALL;
		foreach (Variant variant in waterfall)
		{
			if (is_variant_available(variant))
			{
				CurrentVariant = variant;
				break;
			}
		}
	}

	private void clear()
	{
		CurrentVariant = Variant.Invalid;
		m_callback = null;
		m_incent_reward = null;
	}

	private int get_variant_count(LineageType lineage_type, Variant variant)
	{
		string text = null;
		// Once the reset time has passed, the next reset moves to Main.Midnight and every
		// lineage/variant count is zeroed before the read.
		if (TimeVariantReset < Main.CurrentTime)
		{
			TimeVariantReset = Main.Midnight;
			for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; i++)
			{
				for (int j = 0; j < EnumList.POPUP_NOT_ENOUGH_CURRENCY_SOFT_VARIANT.Length; j++)
				{
					text = get_variant_save_key(EnumList.LINEAGE_TYPE[i], EnumList.POPUP_NOT_ENOUGH_CURRENCY_SOFT_VARIANT[j]);
					SaveSystem.set_int(text, 0);
				}
			}
		}
		text = get_variant_save_key(lineage_type, variant);
		return SaveSystem.get_int(text);
	}

	private string get_variant_save_key(LineageType lineage_type, Variant variant)
	{
		// Builds the key on first use and caches it per lineage and variant.
		if (!s_save_keys.TryGetValue(lineage_type, out var value))
		{
			value = new Dictionary<Variant, string>(default(EnumEqualityComparer<Variant>));
			s_save_keys[lineage_type] = value;
		}
		if (!value.TryGetValue(variant, out var value2))
		{
			value2 = $"PopupNotEnoughCurrencySoft::VariantCount{EnumCache.LINEAGE_TYPE[lineage_type]}{EnumCache.POPUP_NOT_ENOUGH_CURRENCY_SOFT_VARIANT[variant]}";
			value[variant] = value2;
		}
		return value2;
	}

	private void handle_reward(RewardCurrency reward)
	{
		// State is cleared before dismissal so the reward is not paid out again on a later show.
		clear();
		dismiss(UISource.PopupNotEnoughCurrencySoft);
		PopupManager.handle_reward(reward, false, UISource.PopupNotEnoughCurrencySoft);
	}

	private void increment_variant_count()
	{
		LineageType activeLineageType = LineageManager.ActiveLineageType;
		Variant currentVariant = CurrentVariant;
		string variant_save_key = get_variant_save_key(activeLineageType, currentVariant);
		// get_variant_count may reset first, so the first showing after a rollover saves 1.
		// Default showings are counted too.
		SaveSystem.set_int(variant_save_key, get_variant_count(activeLineageType, currentVariant) + 1);
	}

	private void invoke_show(CurrencyDelta currency_delta, Action callback, params object[] args)
	{
		// The HUD soft-currency display is unlocked before the popup shows.
		HUDTop.set_unlocked(CurrencyType.Soft, true);
		clear();
		CurrentVariant = Variant.Invalid;
		PriceStatus = PriceStatus.Invalid;
		IsDeclined = false;
		m_callback = callback;
		m_currency_delta = currency_delta;
		base.show(args);
	}

	/// <summary>
	/// Default is always available. Incent needs a video ready, no visible profit-boost bonus, and
	/// a count under VARIANT_LIMIT for the active lineage.
	/// </summary>
	private bool is_variant_available(Variant variant)
	{
		if (variant == Variant.Default)
		{
			return true;
		}
		if (!IncentivizeManager.IsVideoAvailable)
		{
			return false;
		}
		if (is_profit_boost_bonus_visible())
		{
			return false;
		}
		return get_variant_count(LineageManager.ActiveLineageType, variant) < VARIANT_LIMIT;
	}

	/// <summary>
	/// Shown when no boost is running, or when one is running and more additions remain.
	/// </summary>
	private bool is_profit_boost_visible()
	{
		LineageType activeLineageType = LineageManager.ActiveLineageType;
		bool is_active = ProfitBoostManager.get_seconds_remaining(activeLineageType) > 0.0;
		return !is_active || ProfitBoostManager.get_num_additions_remaining(activeLineageType) > 0;
	}

	/// <summary>
	/// False when profit boosts are unavailable. The default bonus state counts as visible; any
	/// other state is visible only when Available.
	/// </summary>
	private bool is_profit_boost_bonus_visible()
	{
		if (!ProfitBoostManager.IsAvailable)
		{
			return false;
		}
		ProfitBoostBonus.State bonus_state = ProfitBoostManager.get_bonus_state(LineageManager.ActiveLineageType);
		if (bonus_state != default(ProfitBoostBonus.State))
		{
			return bonus_state == ProfitBoostBonus.State.Available;
		}
		return true;
	}

	private void populate_default()
	{
		if (m_currency_delta == null)
		{
			return;
		}
		CurrencyType activeCurrencySoft = LineageManager.ActiveCurrencySoft;
		// The shortfall is converted to a premium price, and PriceStatus records whether the
		// player can pay it.
		double currency_premium_conversion = ProductCurrencySoftExchange.get_currency_premium_conversion(Shortfall);
		m_exchange_price = new CurrencyDelta(CurrencyType.Premium, currency_premium_conversion, CurrencySource.NotEnoughCurrency);
		PriceStatus = (CurrencyManager.has_amount(m_exchange_price) ? PriceStatus.Affordable : PriceStatus.NotAffordable);
		UIHelper.set_loc(m_label_title, "TITLE_NOT_ENOUGH", StringCache.DISPLAY_NAMES_CURRENCY_TYPE_PLURAL[activeCurrencySoft]);
		double amount = CurrencyManager.get_amount(activeCurrencySoft);
		// With at least 1 held, the text shows the held amount and the price. Below that, for
		// example 0.4, only the exchange price is shown.
		if (amount >= 1.0)
		{
			UIHelper.set_loc(m_labels_description, "DESCRIPTION_NOT_ENOUGH_CURRENCY_SOFT", StringHelper.build_string(activeCurrencySoft, amount), StringHelper.build_string(m_exchange_price));
		}
		else
		{
			UIHelper.set_loc(m_labels_description, "DESCRIPTION_NOT_ENOUGH_CURRENCY_EXCHANGE", StringHelper.build_string(m_exchange_price));
		}
	}

	private void populate_incent()
	{
		if (CurrentVariant != Variant.Incent)
		{
			return;
		}
		NGUITools.SetActive(m_display_incent_offer, value: true);
		CurrencyType activeCurrencySoft = LineageManager.ActiveCurrencySoft;
		RewardCurrency rewardCurrency = new RewardCurrency(activeCurrencySoft, 1800.0, RewardSource.VideoNEC, TierType.Bronze);
		UIHelper.set_loc(m_label_incent, "DESCRIPTION_GET_FREE", StringHelper.build_string(rewardCurrency.CurrencyDelta));
	}

	private void refresh_profit_boost()
	{
		// Everything is hidden first. If the boost section is not visible, the method returns with
		// the labels unchanged.
		NGUITools.SetActive(m_display_profit_boost_bonus, value: false);
		NGUITools.SetActive(m_display_profit_boost_none, value: false);
		NGUITools.SetActive(m_display_profit_boost_bronze, value: false);
		NGUITools.SetActive(m_display_profit_boost_silver, value: false);
		NGUITools.SetActive(m_display_profit_boost_gold, value: false);
		NGUITools.SetActive(m_display_profit_boost_platinum, value: false);
		if (!is_profit_boost_visible())
		{
			return;
		}
		bool flag = is_profit_boost_bonus_visible();
		NGUITools.SetActive(m_display_profit_boost_bonus, flag);
		// The tier is None when the bonus is hidden or missing. The None display then shows even
		// though flag is false. The other tiers can only be reached with flag true.
		TierType tierType = ((!flag || ProfitBoostManager.ProfitBoostBonus == null) ? TierType.None : ProfitBoostManager.ProfitBoostBonus.TierType);
		switch (tierType)
		{
		case TierType.None:
			NGUITools.SetActive(m_display_profit_boost_none, value: true);
			break;
		case TierType.Bronze:
			NGUITools.SetActive(m_display_profit_boost_bronze, flag);
			break;
		case TierType.Silver:
			NGUITools.SetActive(m_display_profit_boost_silver, flag);
			break;
		case TierType.Gold:
			NGUITools.SetActive(m_display_profit_boost_gold, flag);
			break;
		case TierType.Platinum:
			NGUITools.SetActive(m_display_profit_boost_platinum, flag);
			break;
		}
		UIHelper.set_value(m_label_profit_boost, StringCache.DISPLAY_NAMES_PROFIT_BOOST_BONUS[tierType]);
		UIHelper.set_value(m_label_profit_boost_duration, StringHelper.build_timer(ProfitBoostManager.get_duration(LineageManager.ActiveLineageType)));
		UIHelper.set_loc(m_label_profit_boost_multiplier, "LABEL_PROFIT_MULTIPLIER", StringHelper.to_string(ProfitBoostManager.get_multiplier(LineageManager.ActiveLineageType)));
		if (m_widget_star_rarity != null)
		{
			m_widget_star_rarity.populate(tierType);
		}
	}
}
