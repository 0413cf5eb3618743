/*
 * Runs the top HUD bar. It shows or hides each currency widget from a saved unlock flag per
 * currency. It turns indicator displays for sales, lucky events, profit boosts, video events and
 * tournaments on or off, and keeps the queued-objects widget and the profit-per-second label up to
 * date. refresh is the main entry point: show start, enable, unpause and every popup or screen
 * show or dismiss call it, and it ends by starting a coroutine that, over two frames, moves each
 * currency widget to the foreground or back to its parent. Narrower event listeners refresh single
 * parts, and queue additions launch candy or egg flyoffs that end at the queued-objects widget.
 * Each tick of the base class timer on the premium-sale label switches from periodic pulse tweens
 * to warning tweens near expiry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HUDTop : UIBase
{
	#region Static

	/// <summary>
	/// Maps each currency whose widget can be unlocked to the save key that holds its flag; a
	/// currency missing from this map never counts as unlocked.
	/// </summary>
	private static readonly Dictionary<CurrencyType, string> SAVE_KEYS_IS_WIDGET_CURRENCY_UNLOCKED = new Dictionary<CurrencyType, string>(new EnumEqualityComparer<CurrencyType>())
	{
		{ CurrencyType.Perk,    "HUDTop::IsWidgetCurrencyPerkUnlocked" },
		{ CurrencyType.Premium, "HUDTop::IsWidgetCurrencyPremiumUnlocked" },
		{ CurrencyType.Soft,    "HUDTop::IsWidgetCurrencySoftUnlocked" },
		{ CurrencyType.XP,      "HUDTop::IsWidgetCurrencyXPUnlocked" }
	};

	/// <summary>
	/// Reads the saved unlock flag; a currency with no entry in the key map returns false without
	/// touching the save system.
	/// </summary>
	public static bool is_unlocked(CurrencyType currency_type)
	{
		string save_key = string.Empty;
		if(SAVE_KEYS_IS_WIDGET_CURRENCY_UNLOCKED.TryGetValue(currency_type, out save_key))
		{
			return SaveSystem.get_bool(save_key);
		}

		return false;
	}

	/// <summary>
	/// A currency with no entry in the key map is ignored, so is_unlocked still returns false for
	/// it after this call.
	/// </summary>
	public static void set_unlocked(CurrencyType currency_type, bool is_unlocked)
	{
		string save_key = string.Empty;
		if(SAVE_KEYS_IS_WIDGET_CURRENCY_UNLOCKED.TryGetValue(currency_type, out save_key))
		{
			SaveSystem.set_bool(save_key, is_unlocked);
		}
	}

	#endregion;

	#region Serializable

	/// <summary>
	/// Active exactly when the soft currency is unlocked (see refresh).
	/// </summary>
	[SerializeField] private UITexture       m_background;
	[SerializeField] private GameObject      m_display_currency_premium_sale;
	[SerializeField] private GameObject      m_display_habitat_egg_missing;
	[SerializeField] private GameObject      m_display_lucky_event;
	[SerializeField] private GameObject      m_display_profit_boost;
	[SerializeField] private GameObject      m_display_profit_boost_active;
	[SerializeField] private GameObject      m_display_tournament;
	[SerializeField] private GameObject      m_display_video_event;
	[SerializeField] private UILabel         m_label_profit_per_second;
	[SerializeField] private UILabel         m_label_timer_currency_premium_sale;
	/// <summary>
	/// End point of every candy and egg flyoff. refresh_queue and show_flyoff use it without a null
	/// check, so it must be assigned.
	/// </summary>
	[SerializeField] private WidgetQueuedObjects m_widget_queued_objects;

	/// <summary>
	/// Pulse tweens replay at most once per 30 seconds until the premium button is clicked; warning
	/// tweens play once when fewer than 900 seconds remain; hide_currency_sale resets both sets.
	/// </summary>
	[SerializeField] private UITweener[] m_tweens_currency_premium_sale_pulse;
	[SerializeField] private UITweener[] m_tweens_currency_premium_sale_warning;

	#endregion;

	/// <summary>
	/// Filled once in Awake with every WidgetCurrency under this object, inactive ones included;
	/// get_widget searches it by currency type.
	/// </summary>
	private WidgetCurrency[] m_widgets_currency;

	/// <summary>
	/// Handle of update_widget_coroutine; non-null while it runs and cleared when it finishes or
	/// when all coroutines are stopped.
	/// </summary>
	private Coroutine         m_coroutine_widgets;
	/// <summary>
	/// Reused options for candy flyoffs, created on first use and reset before each use.
	/// </summary>
	private Choreography.Options m_flyoff_options; 

	/// <summary>
	/// Main.CurrentTime of the last pulse, used to space pulses at least 30 seconds apart.
	/// </summary>
	private double            m_time_currency_premium_pulsed;

	/// <summary>
	/// Decimal places for the profit label: 5 in scientific number format, otherwise 2.
	/// </summary>
	private int               m_double_precision;
	/// <summary>
	/// Passes left in update_widget_coroutine; set to 2 at its start, so placement is applied on
	/// two consecutive frames.
	/// </summary>
	private int               m_dirty_count;

	/// <summary>
	/// Set on the first premium button click and never cleared here, so the sale pulse stops for
	/// this component's lifetime.
	/// </summary>
	private bool m_has_clicked_currency_premium;
	/// <summary>
	/// Latches once the warning tween starts, so it plays only once; cleared only by
	/// hide_currency_sale.
	/// </summary>
	private bool m_is_currency_premium_warning;

	#region Properties

	public bool IsUpdatingWidgets
	{
		get { return m_coroutine_widgets != null; }
	}

	public Transform TransformWidgetQueuedObjects
	{
		// Null when no queued-objects widget is assigned.
		get { return m_widget_queued_objects != null ? m_widget_queued_objects.transform : null; }
	}

	public WidgetQueuedObjects WidgetQueuedObjects
	{
		get { return m_widget_queued_objects; }
	}

	#endregion;

	#region Methods

	/// <summary>
	/// Does nothing while the shop or VIP screen is active; otherwise records the click, which
	/// stops further sale pulses, and opens the shop at the premium product.
	/// </summary>
	public void on_add_currency_premium_click()
	{
		if(ScreenManager.is_any_active<ScreenShop, ScreenVIP>())
		{
			return;
		}

		m_has_clicked_currency_premium = true;

		ScreenManager.show<ScreenShop>(ProductTypeIAP.CurrencyPremium50_USD01, UISource.HUDTopButtonCurrencyPremium);
	}

	/// <summary>
	/// Same guard as the premium button, but it has no effect on the sale pulse.
	/// </summary>
	public void on_add_currency_soft_click()
	{
		if(ScreenManager.is_any_active<ScreenShop, ScreenVIP>())
		{
			return;
		}

		ScreenManager.show<ScreenShop>(ProductType.CurrencySoft_00, UISource.HUDTopButtonCurrencySoft);
	}

	public void on_profit_boost_click()
	{
		PopupManager.show<PopupProfitBoost>(UISource.HUDTopButtonProfitBoost);
	}

	/// <summary>
	/// Includes inactive widgets, so a widget that is already hidden still receives the dismiss;
	/// does nothing when no widget matches.
	/// </summary>
	public void dismiss_widget(CurrencyType currency_type)
	{
		WidgetCurrency widget_currency = get_widget(currency_type, true);
		if(widget_currency != null)
		{
			widget_currency.dismiss(false);
		}
	}

	/// <summary>
	/// The first pass returns the first widget whose currency type equals the request. Only if none
	/// matches does a second pass return the first widget in the same category, as
	/// EnumHelper.is_same_category decides. Both passes skip null entries and, unless
	/// include_inactive is set, inactive widgets. An empty or null array returns null.
	/// </summary>
	public WidgetCurrency get_widget(CurrencyType currency_type, bool include_inactive = false)
	{
		if(m_widgets_currency.is_null_empty())
		{
			return null;
		}

		for(int i = 0; i < m_widgets_currency.Length; ++i)
		{
			WidgetCurrency widget_currency = m_widgets_currency.value_or_default(i);
			if(widget_currency == null)
			{
				continue;
			}
			if(!include_inactive && !widget_currency.gameObject.activeInHierarchy)
			{
				continue;
			}

			if(currency_type == widget_currency.CurrencyType)
			{
				return widget_currency;
			}
		}

		// Category fallback, reached only when the exact-match pass found nothing.
		for(int i = 0; i < m_widgets_currency.Length; ++i)
		{
			WidgetCurrency widget_currency = m_widgets_currency.value_or_default(i);
			if(widget_currency == null)
			{
				continue;
			}
			if(!include_inactive && !widget_currency.gameObject.activeInHierarchy)
			{
				continue;
			}

			if(EnumHelper.is_same_category(currency_type, widget_currency.CurrencyType))
			{
				return widget_currency;
			}
		}

		return null;
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();

		// Clears the handle so that IsUpdatingWidgets returns false afterwards.
		m_coroutine_widgets = null;
	}

	/// <summary>
	/// Passes the pause to the active widget for this currency; ignored for a null requester or
	/// when no active widget matches.
	/// </summary>
	public void pause(MonoBehaviour requester, CurrencyType currency_type)
	{
		if(requester == null)
		{
			return;
		}

		WidgetCurrency widget_currency = get_widget(currency_type, false);
		if(widget_currency == null)
		{
			return;
		}

		widget_currency.pause(requester);
	}

	/// <summary>
	/// Pauses only widgets that are active right now; a widget activated later is not paused by
	/// this call.
	/// </summary>
	public void pause_all_widgets(MonoBehaviour requester)
	{
		if(requester == null || m_widgets_currency.is_null_empty())
		{
			return;
		}

		for(int i = 0; i < m_widgets_currency.Length; ++i)
		{
			WidgetCurrency widget_currency = m_widgets_currency.value_or_default(i);
			if(widget_currency == null)
			{
				continue;
			}
			if(!widget_currency.gameObject.activeInHierarchy)
			{
				continue;
			}

			widget_currency.pause(requester);
		}
	}

	public void pull_to_foreground(CurrencyType currency_type)
	{
		WidgetCurrency widget_currency = get_widget(currency_type, false);
		if(widget_currency == null)
		{
			return;
		}

		widget_currency.pull_to_foreground(false);
	}

	/// <summary>
	/// Rebuilds the HUD from manager state: background, profit-boost displays, the sale, egg,
	/// lucky, queue and video helpers, the profit label, then the Premium, Soft and XP widgets
	/// (Perk is not passed to show_widget here). It ends by starting the placement coroutine, which
	/// also sets the tournament display.
	/// </summary>
	public override void refresh()
	{
		base.refresh();

		NGUITools.SetActive(m_background, is_unlocked(CurrencyType.Soft));
		NGUITools.SetActive(m_display_profit_boost, ProfitBoostManager.IsAvailable);
		NGUITools.SetActive(m_display_profit_boost_active, ProfitBoostManager.is_active(LineageManager.ActiveLineageType));

		refresh_currency_premium_sale();
		refresh_egg_mode();
		refresh_lucky_event();
		refresh_queue();
		refresh_video_event();
		set_profit_per_second();
		show_widget(CurrencyType.Premium);
		show_widget(CurrencyType.Soft);
		show_widget(CurrencyType.XP);

		TimeHelper.start_coroutine(this, update_widget_coroutine(), ref m_coroutine_widgets);
	}

	public void restore_parent(CurrencyType currency_type)
	{
		WidgetCurrency widget_currency = get_widget(currency_type, false);
		if(widget_currency == null)
		{
			return;
		}

		widget_currency.restore_parent();
	}

	/// <summary>
	/// A positive balance saves the unlock first, so a currency once held stays shown after its
	/// balance returns to zero. Example: Premium at 0 with no saved flag is dismissed; once the
	/// balance reaches 5 the flag is saved, and a later balance of 0 still shows the widget.
	/// Unlocked widgets are shown even if currently inactive.
	/// </summary>
	public void show_widget(CurrencyType currency_type)
	{
		if(CurrencyManager.get_amount(currency_type) > 0.0)
		{
			set_unlocked(currency_type, true);
		}

		if(!is_unlocked(currency_type))
		{
			dismiss_widget(currency_type);
			return;
		}

		WidgetCurrency widget_currency = get_widget(currency_type, true);
		if(widget_currency != null)
		{
			widget_currency.show(false);
		}
	}

	public void toggle_display_habitat_egg_missing(bool is_visible)
	{
		NGUITools.SetActive(m_display_habitat_egg_missing, is_visible);
	}

	/// <summary>
	/// Mirror of pause: ignored for a null requester or when no active widget matches.
	/// </summary>
	public void unpause(MonoBehaviour requester, CurrencyType currency_type)
	{
		if(requester == null)
		{
			return;
		}

		WidgetCurrency widget_currency = get_widget(currency_type, false);
		if(widget_currency == null)
		{
			return;
		}

		widget_currency.unpause(requester);
	}

	/// <summary>
	/// Like pause_all_widgets, skips inactive widgets.
	/// </summary>
	public void unpause_all_widgets(MonoBehaviour requester)
	{
		if(requester == null || m_widgets_currency.is_null_empty())
		{
			return;
		}

		for(int i = 0; i < m_widgets_currency.Length; ++i)
		{
			WidgetCurrency widget_currency = m_widgets_currency.value_or_default(i);
			if(widget_currency == null)
			{
				continue;
			}
			if(!widget_currency.gameObject.activeInHierarchy)
			{
				continue;
			}

			widget_currency.unpause(requester);
		}
	}

	#endregion;

	#region Overrides

	/// <summary>
	/// Each subscription to these static events is paired in remove_listeners; otherwise the static
	/// events would keep holding delegates to this instance.
	/// </summary>
	protected override void add_listeners()
	{
		base.add_listeners();

		BoardManager.on_candy_box_created_event            += on_candy_box_created_listener;
		BoardManager.on_egg_box_created_event              += on_egg_box_created_listener;
		CurrencyPremiumSale.on_currency_premium_sale_start_event   += on_currency_premium_sale_start_listener;
		HabitatManager.on_habitat_profit_changed_event     += on_habitat_profit_changed_listener;
		LuckyEventManager.on_lucky_event_accepted_event    += on_lucky_event_accepted_listener;
		LuckyEventManager.on_lucky_event_complete_event    += on_lucky_event_complete_listener;
		LuckyEventManager.on_lucky_event_expired_event     += on_lucky_event_expired_listener;
		PopupBase.on_popup_show_event                      += on_popup_show_listener;
		PopupBase.on_popup_dismiss_event                   += on_popup_dismiss_listener;
		QueueManager.on_queue_candy_changed_event          += on_queue_candy_changed_listener;
		QueueManager.on_queue_egg_changed_event            += on_queue_egg_changed_listener;
		ScreenBase.on_screen_show_event                    += on_screen_show_listener;
		ScreenBase.on_screen_dismiss_event                 += on_screen_dismiss_listener;
		ScreenMap.on_screen_map_egg_mode_event             += on_screen_map_egg_mode_listener;
		VideoEventManager.on_video_event_state_changed_event       += on_video_event_state_changed_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		BoardManager.on_candy_box_created_event            -= on_candy_box_created_listener;
		BoardManager.on_egg_box_created_event              -= on_egg_box_created_listener;
		CurrencyPremiumSale.on_currency_premium_sale_start_event   -= on_currency_premium_sale_start_listener;
		HabitatManager.on_habitat_profit_changed_event     -= on_habitat_profit_changed_listener;
		LuckyEventManager.on_lucky_event_accepted_event    -= on_lucky_event_accepted_listener;
		LuckyEventManager.on_lucky_event_complete_event    -= on_lucky_event_complete_listener;
		LuckyEventManager.on_lucky_event_expired_event     -= on_lucky_event_expired_listener;
		PopupBase.on_popup_show_event                      -= on_popup_show_listener;
		PopupBase.on_popup_dismiss_event                   -= on_popup_dismiss_listener;
		QueueManager.on_queue_candy_changed_event          -= on_queue_candy_changed_listener;
		QueueManager.on_queue_egg_changed_event            -= on_queue_egg_changed_listener;
		ScreenBase.on_screen_show_event                    -= on_screen_show_listener;
		ScreenBase.on_screen_dismiss_event                 -= on_screen_dismiss_listener;
		ScreenMap.on_screen_map_egg_mode_event             -= on_screen_map_egg_mode_listener;
		VideoEventManager.on_video_event_state_changed_event       -= on_video_event_state_changed_listener;
	}

	/// <summary>
	/// The base timer on the sale label counts down from the sale's remaining seconds; any other
	/// label gets 0.
	/// </summary>
	protected override double get_timer_seconds(UILabel label)
	{
		if(label == m_label_timer_currency_premium_sale)
		{
			return CurrencyPremiumSale.SecondsRemaining;
		}

		return 0.0;
	}

	/// <summary>
	/// Before the first refresh, every currency in the key map (Perk included) is unlocked if its
	/// balance is positive, and the indicator displays are hidden so that refresh turns on only
	/// those that apply. The active soft widget is then switched to the active lineage's soft
	/// currency, the same currency the profit label is formatted in.
	/// </summary>
	protected override void on_show_start()
	{
		base.on_show_start();

		foreach(KeyValuePair<CurrencyType, string> pair in SAVE_KEYS_IS_WIDGET_CURRENCY_UNLOCKED)
		{
			CurrencyType currency_type = pair.Key;

			if(CurrencyManager.get_amount(currency_type) > 0.0)
			{
				set_unlocked(currency_type, true);
			}
		}

		NGUITools.SetActive(m_display_currency_premium_sale, false);
		NGUITools.SetActive(m_display_lucky_event, false);
		NGUITools.SetActive(m_display_profit_boost, false);
		NGUITools.SetActive(m_display_profit_boost_active, false);
		NGUITools.SetActive(m_display_video_event, false);

		// Only an active soft widget is switched; an inactive one keeps its currency type.
		WidgetCurrency widget_soft = get_widget(CurrencyType.Soft, false);
		if(widget_soft != null)
		{
			if(widget_soft.CurrencyType != LineageManager.ActiveCurrencySoft)
			{
				widget_soft.change_currency_type(LineageManager.ActiveCurrencySoft);
			}
		}

		refresh();
	}

	/// <summary>
	/// On each sale-label tick: a sale that has ended hides the display. Below 900 seconds
	/// remaining, the warning plays once and latches. Otherwise, until the premium button is
	/// clicked, the pulse replays when more than 30 seconds have passed since the last one.
	/// Example: after a pulse at 100, a tick at 120 does nothing (20 ≤ 30), and a tick at 131
	/// pulses again and records 131.
	/// </summary>
	protected override void on_timer_changed(UILabel label, double seconds)
	{
		base.on_timer_changed(label, seconds);

		// Once the warning has started, later ticks are ignored until hide_currency_sale clears
		// the latch.
		if(m_is_currency_premium_warning || label != m_label_timer_currency_premium_sale)
		{
			return;
		}

		if(!CurrencyPremiumSale.IsAvailable)
		{
			hide_currency_sale();

			return;
		}

		if(CurrencyPremiumSale.SecondsRemaining < 900.0)
		{
			m_is_currency_premium_warning = true;
			
			UIHelper.play(m_tweens_currency_premium_sale_warning, true);
		}
		else if(!m_has_clicked_currency_premium && Main.CurrentTime - m_time_currency_premium_pulsed > 30.0)
		{
			m_time_currency_premium_pulsed = Main.CurrentTime;

			UIHelper.play(m_tweens_currency_premium_sale_pulse, true);
		}
	}

	#endregion;

	#region Helpers

	/// <summary>
	/// Resets the display and both tween sets, clears the warning latch, then stops the label
	/// timer.
	/// </summary>
	private void hide_currency_sale()
	{
		NGUITools.SetActive(m_display_currency_premium_sale, false);
		UIHelper.reset(m_tweens_currency_premium_sale_pulse);
		UIHelper.reset(m_tweens_currency_premium_sale_warning);

		m_is_currency_premium_warning = false;

		stop_timer(m_label_timer_currency_premium_sale);
	}

	/// <summary>
	/// check_requirements runs before IsAvailable is read. When the sale is available, the display
	/// is hidden while the shop or VIP screen is open, but the timer starts in either case.
	/// </summary>
	private void refresh_currency_premium_sale()
	{
		CurrencyPremiumSale.check_requirements();

		if(!CurrencyPremiumSale.IsAvailable)
		{
			hide_currency_sale();
			
			return;
		}

		NGUITools.SetActive(m_display_currency_premium_sale, !ScreenManager.is_active<ScreenShop>() && !ScreenManager.is_active<ScreenVIP>());
		start_timer(m_label_timer_currency_premium_sale, CurrencyPremiumSale.SecondsRemaining);
	}

	/// <summary>
	/// Only turns the egg-missing display off; turning it on is left to callers of
	/// toggle_display_habitat_egg_missing.
	/// </summary>
	private void refresh_egg_mode()
	{
		if(!ScreenMap.IsEggMode)
		{
			toggle_display_habitat_egg_missing(false);
		}
	}

	private void refresh_lucky_event()
	{
		// Shown while the profit-per-animal coefficient is above 1.0.
		NGUITools.SetActive(m_display_lucky_event, LuckyEventManager.get_coefficient(LuckyEventType.ProfitPerAnimal) > 1.0);
	}

	private void refresh_queue()
	{
		m_widget_queued_objects.refresh();
	}

	private void refresh_video_event()
	{
		NGUITools.SetActive(m_display_video_event, VideoEventManager.FeatureState == FeatureState.Active);
	}

	private void set_profit_per_second()
	{
		// Formats the habitat profit rate in the active lineage's soft currency, with precision
		// from m_double_precision.
		UIHelper.set_profit_per_second(m_label_profit_per_second, LineageManager.ActiveCurrencySoft, HabitatManager.ProfitPerSecond, 0, m_double_precision, false);
	}

	/// <summary>
	/// Enqueue, LuckyEvent, QuickBuy and Product sources show no flyoff. Video sources show the
	/// video-success flyoff for the candy's definition, and any other source shows the generic
	/// candy-box flyoff. The options have no start transform, end at the queued-objects widget and
	/// carry the text for that source.
	/// </summary>
	private void show_flyoff(QueuedCandy queued_candy)
	{
		if(queued_candy == null)
		{
			return;
		}

		CandySource candy_source = queued_candy.Source;

		if(m_flyoff_options == null)
		{
			m_flyoff_options = new Choreography.Options();
		}

		m_flyoff_options.reset();
		m_flyoff_options.BezierOptions.Start = null;
		m_flyoff_options.BezierOptions.End   = m_widget_queued_objects.transform;
		m_flyoff_options.Text                = StringHelper.get_candy_flyoff_text(candy_source);

		switch(candy_source)
		{
		case CandySource.Enqueue:
		case CandySource.LuckyEvent:
		case CandySource.QuickBuy:
		case CandySource.Product:
			// Do nothing.
			break;

		case CandySource.VideoFree:
		case CandySource.VideoUpgradeProduct:
		case CandySource.VideoUpgradeQuickBuy:
			FlyoffManager.show_candy_flyoff<FlyoffCandyVideoSuccessful>(this, queued_candy.Definition, m_flyoff_options);
			break;

		default:
			FlyoffManager.show_candy_box_flyoff(this, m_flyoff_options);
			break;
		}
	}

	/// <summary>
	/// Enqueue and LuckyEvent eggs show no flyoff. Other sources fly to the queued-objects widget:
	/// hybrids start from the toaster's hybrid-egg origin, everything else from a null origin. A
	/// null Definition is treated as non-hybrid.
	/// </summary>
	private void show_flyoff(QueuedEgg queued_egg)
	{
		if(queued_egg == null)
		{
			return;
		}

		switch(queued_egg.Source)
		{
		case EggSource.Enqueue:
		case EggSource.LuckyEvent:
			// Do nothing.
			break;

		default:
			if(queued_egg.Definition != null && queued_egg.Definition.IsHybrid)
			{
				FlyoffManager.show_egg_flyoff<FlyoffEggBoxHybrid>(this, 0.0f, HUD.Toaster.get_flyoff_origin<ToastEggHybrid>(), m_widget_queued_objects.transform);
			}
			else
			{
				FlyoffManager.show_egg_flyoff<FlyoffEggBox>(this, 0.0f, null, m_widget_queued_objects.transform);
			}
			break;
		}
	}

	/// <summary>
	/// Each pass waits a frame, refreshes the queue, then handles soft, XP and premium in that
	/// order: a widget is pulled to the foreground if a popup or screen requests its currency,
	/// otherwise it is restored to its parent. In a do-while, continue jumps to the loop condition,
	/// so a missing soft widget also skips XP and premium for that pass. After both passes the
	/// tournament display is set and the handle cleared.
	/// </summary>
	private IEnumerator update_widget_coroutine()
	{
		m_dirty_count = 2;

		// Resolved once, before the first frame, from the widgets active at that moment.
		WidgetCurrency widget_premium = get_widget(CurrencyType.Premium, false);
		WidgetCurrency widget_soft    = get_widget(CurrencyType.Soft, false);
		WidgetCurrency widget_xp      = get_widget(CurrencyType.XP, false);

		do
		{
			yield return null;

			refresh_queue();

			if(widget_soft == null)
			{
				continue;
			}

			if(PopupManager.is_currency_soft_requested() || ScreenManager.is_currency_soft_requested())
			{
				widget_soft.pull_to_foreground(false);
			}
			else
			{
				widget_soft.restore_parent();
			}

			if(widget_xp == null)
			{
				continue;
			}

			if(PopupManager.is_currency_xp_requested() || ScreenManager.is_currency_xp_requested())
			{
				widget_xp.pull_to_foreground(false);
			}
			else
			{
				widget_xp.restore_parent();
			}

			if(widget_premium == null)
			{
				continue;
			}

			if(PopupManager.is_currency_premium_requested() || ScreenManager.is_currency_premium_requested())
			{
				widget_premium.pull_to_foreground(false);
			}
			else
			{
				widget_premium.restore_parent();
			}
		}
		while(--m_dirty_count > 0);

		// Shown only when the tournament feature is active, the player is enrolled, and the
		// tournament's lineage is the active one.
		NGUITools.SetActive(m_display_tournament, TournamentManager.FeatureState == FeatureState.Active && TournamentManager.IsEnrolled && TournamentManager.ActiveLineage == LineageManager.ActiveLineageType);

		m_coroutine_widgets = null;
	}

	#endregion;

	#region Listeners

	protected override void on_main_unpause_listener()
	{
		base.on_main_unpause_listener();

		// Resyncs all HUD state after the game unpauses.
		refresh();
	}

	private void on_candy_box_created_listener(BoardSocket board_socket, CandyBox candy_box)
	{
		refresh_queue();
	}

	private void on_egg_box_created_listener(BoardSocket board_socket, EggBox egg_box)
	{
		refresh_queue();
	}

	/// <summary>
	/// is_queued false means a removal: the queue is refreshed either way, but a flyoff plays only
	/// for additions.
	/// </summary>
	private void on_queue_candy_changed_listener(QueuedCandy queued_candy, bool is_queued)
	{
		refresh_queue();

		if(is_queued)
		{
			show_flyoff(queued_candy);
		}
	}

	private void on_queue_egg_changed_listener(QueuedEgg queued_egg, bool is_queued)
	{
		refresh_queue();

		if(is_queued)
		{
			show_flyoff(queued_egg);
		}
	}

	private void on_currency_premium_sale_start_listener()
	{
		refresh_currency_premium_sale();
	}

	private void on_habitat_profit_changed_listener(LineageType lineage_type, double profit_previous, double profit_new)
	{
		set_profit_per_second();
	}

	private void on_lucky_event_accepted_listener(LuckyEvent lucky_event)
	{
		refresh_lucky_event();
	}

	private void on_lucky_event_complete_listener(LuckyEventTimedEffect lucky_event)
	{
		refresh_lucky_event();
	}

	private void on_lucky_event_expired_listener(LuckyEvent lucky_event)
	{
		refresh_lucky_event();
	}

	private void on_number_format_change()
	{
		// Same precision rule as Awake; the profit label is redrawn with it.
		m_double_precision = UIManager.NumberFormat == NumberFormat.Scientific ? 5 : 2;
		set_profit_per_second();
	}

	/// <summary>
	/// Popup and screen changes can alter which currency is requested and whether the shop is open,
	/// so the full refresh runs.
	/// </summary>
	private void on_popup_show_listener(PopupBase popup)
	{
		refresh();
	}

	private void on_popup_dismiss_listener(PopupBase popup)
	{
		refresh();
	}

	private void on_screen_show_listener(ScreenBase screen)
	{
		refresh();
	}

	private void on_screen_dismiss_listener(ScreenBase screen)
	{
		refresh();
	}

	private void on_screen_map_egg_mode_listener(bool is_egg_mode)
	{
		refresh_egg_mode();
	}

	private void on_video_event_state_changed_listener()
	{
		refresh_video_event();
	}

	#endregion;

	#region Engine

	/// <summary>
	/// Unity calls Awake before the first OnEnable, so the widget array is filled before this
	/// refresh.
	/// </summary>
	private void OnEnable()
	{
		refresh();
	}

	protected override void Awake()
	{
		base.Awake();

		// Includes inactive children so that get_widget with include_inactive can find hidden
		// widgets.
		m_widgets_currency  = GetComponentsInChildren<WidgetCurrency>(true);
		m_double_precision  = UIManager.NumberFormat == NumberFormat.Scientific ? 5 : 2;
	}

	#endregion;
}
