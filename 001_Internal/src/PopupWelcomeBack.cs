/*
 * Reports soft currency earned offline for the active lineage and offers a video that doubles it.
 * Offline profit and offline seconds live in static per-lineage dictionaries, padded with zero for
 * every lineage on first access. The popup is pending while the active lineage's profit is above
 * 1. On show, a variant is chosen and a coroutine holds input while a loading display runs. A
 * completed video credits the profit again and doubles the stored figure; collecting or declining
 * zeroes the active lineage's entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupWelcomeBack : PopupBase
{
	public enum Variant
	{
		Invalid = -1,
		Default = 0,
		Incent = 2
	}

	/// <summary>
	/// Session age in seconds below which the loading wait in input_coroutine runs.
	/// </summary>
	private const double BUFFER = 30.0;

	/// <summary>
	/// Seconds after which the loading wait may end, once the game is playable.
	/// </summary>
	private const double TIMEOUT = 5.0;

	private static Dictionary<LineageType, double> s_profit_offline, s_seconds_offline;

	/// <summary>
	/// Static so the success state survives closing and reopening the popup, until collect or clear
	/// resets it.
	/// </summary>
	private static bool s_is_incent_successful;

	[SerializeField]
	private GameObject m_display_content_background;

	[SerializeField]
	private GameObject m_display_loading;

	[SerializeField]
	private GameObject[] m_display_default;

	[SerializeField]
	private GameObject[] m_display_incent_offer;

	[SerializeField]
	private GameObject[] m_display_incent_success;

	[SerializeField]
	private GameObject[] m_display_vip;

	[SerializeField]
	private UILabel[] m_label_profit_lineage;

	[SerializeField]
	private UILabel[] m_label_time;

	[SerializeField]
	private Color m_color_profit_default = Color.white;

	[SerializeField]
	private Color m_color_incent_success = Color.white;

	[SerializeField]
	private Color m_color_vip_profit_default = Color.white;

	[SerializeField]
	private Color m_color_vip_incent_success = Color.white;

	private Coroutine m_coroutine_input_delay;

	public static Variant ActiveVariant
	{
		get;
		private set;
	}

	protected override UISource UISourceVideo
	{
		get
		{
			return UISource.PopupWelcomeBackButtonWatchVideo;
		}
	}

	public static Dictionary<LineageType, double> ProfitOffline
	{
		get
		{
			if (s_profit_offline == null)
			{
				s_profit_offline = new Dictionary<LineageType, double>(new EnumEqualityComparer<LineageType>());
				EnumHelper.pad_missing_enums(s_profit_offline, 0.0, false);
			}
			return s_profit_offline;
		}
	}

	public static bool IsPending
	{
		get
		{
			// Strictly greater than 1, so a profit of exactly 1.0 does not show the popup.
			return ProfitOffline[LineageManager.ActiveLineageType] > 1.0;
		}
	}

	public static Dictionary<LineageType, double> SecondsOffline
	{
		get
		{
			if (s_seconds_offline == null)
			{
				s_seconds_offline = new Dictionary<LineageType, double>(new EnumEqualityComparer<LineageType>());
				EnumHelper.pad_missing_enums(s_seconds_offline, 0.0, false);
			}
			return s_seconds_offline;
		}
	}

	public static bool is_variant_available(Variant variant)
	{
		switch (variant)
		{
		case Variant.Default:
			return true;
		case Variant.Incent:
			return true;
		default:
			return false;
		}
	}

	public static bool show_if_pending(UISource source)
	{
		if (!IsPending)
		{
			return false;
		}
		// Skipped without changing any state while the gacha screen is active, so a later call can
		// still show it.
		if (ScreenManager.is_active<ScreenAnimalGacha>())
		{
			return false;
		}
		PopupManager.show<PopupWelcomeBack>(new object[]
		{
			SecondsOffline,
			source
		});
		return true;
	}

	public void on_collect_click()
	{
		ActiveVariant = Variant.Invalid;
		s_is_incent_successful = false;
		clear();
		dismiss(UISource.PopupWelcomeBackButtonCollect);
	}

	public void on_decline_click()
	{
		ActiveVariant = Variant.Invalid;
		clear();
		dismiss(UISource.PopupWelcomeBackButtonDecline);
	}

	public override bool navigate_backwards()
	{
		// Declines only when the base class accepts back navigation.
		if (base.navigate_backwards())
		{
			on_decline_click();
			return true;
		}
		return false;
	}

	public override bool on_incent_complete(int points = 0)
	{
		// Ignored unless the Incent variant is active.
		if (ActiveVariant != Variant.Incent)
		{
			return false;
		}
		if (points <= 0)
		{
			// Returns true without a reward when the video gave no points.
			return true;
		}
		LineageType activeLineageType = LineageManager.ActiveLineageType;
		CurrencyManager.add_amount(LineageManager.ActiveCurrencySoft, ProfitOffline[activeLineageType], CurrencySource.VideoOfflineProfit);
		// Example: with profit 100, 100 is added now and 200 is stored, and the refreshed label
		// shows 200.
		ProfitOffline[activeLineageType] *= 2.0;
		s_is_incent_successful = true;
		refresh();
		return true;
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		// Drops the reference so the next TimeHelper.start_coroutine call starts the coroutine
		// afresh.
		m_coroutine_input_delay = null;
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		assign_variant();
		TimeHelper.start_coroutine(this, input_coroutine(), ref m_coroutine_input_delay);
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		SessionManager.OnApplicationPauseEvent += on_application_pause_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		SessionManager.OnApplicationPauseEvent -= on_application_pause_listener;
	}

	private void assign_variant()
	{
		// A successful video keeps the Incent variant; otherwise a variant is only chosen when
		// none is set. Because is_variant_available returns true for Incent, that choice always
		// ends on Incent.
		if (s_is_incent_successful)
		{
			ActiveVariant = Variant.Incent;
		}
		else if (ActiveVariant == Variant.Invalid)
		{
			ActiveVariant = Variant.Default;
			if (is_variant_available(Variant.Incent))
			{
				ActiveVariant = Variant.Incent;
			}
			// Only this branch refreshes; the success path relies on the refresh in
			// on_incent_complete.
			refresh();
		}
	}

	private void clear()
	{
		s_is_incent_successful = false;
		// Only the active lineage is zeroed; other lineages keep their amounts and can still make
		// the popup pending later.
		ProfitOffline[LineageManager.ActiveLineageType] = 0.0;
		SecondsOffline[LineageManager.ActiveLineageType] = 0.0;
	}

	private void populate_default()
	{
		NGUITools.SetActive(m_display_content_background, false);
		NGUITools.SetActive(m_display_default, true);
	}

	private void populate_incent()
	{
		// Before success the background and offer show; after success the default and success
		// displays show instead.
		NGUITools.SetActive(m_display_content_background, !s_is_incent_successful);
		NGUITools.SetActive(m_display_default, s_is_incent_successful);
		NGUITools.SetActive(m_display_incent_offer, !s_is_incent_successful);
		NGUITools.SetActive(m_display_incent_success, s_is_incent_successful);
	}

	public override void refresh()
	{
		base.refresh();
		Color color = Color.white;
		// A positive VIP offline coefficient switches both label colours to the VIP pair.
		if (VIPManager.CoefficientOfflineProfit > 0.0)
		{
			color = (s_is_incent_successful ? m_color_vip_incent_success : m_color_vip_profit_default);
		}
		else
		{
			color = (s_is_incent_successful ? m_color_incent_success : m_color_profit_default);
		}
		LineageType activeLineageType = LineageManager.ActiveLineageType;
		UIHelper.set_timer(m_label_time, SecondsOffline[activeLineageType]);
		UIHelper.set_value(m_label_profit_lineage, StringHelper.build_string(EnumHelper.get_currency_type_soft(activeLineageType), ProfitOffline[activeLineageType]), color);
		// Every display is hidden first, and then only the active variant's displays are switched
		// back on; an Invalid variant leaves them all hidden.
		NGUITools.SetActive(m_display_content_background, false);
		NGUITools.SetActive(m_display_default, false);
		NGUITools.SetActive(m_display_incent_offer, false);
		NGUITools.SetActive(m_display_incent_success, false);
		NGUITools.SetActive(m_display_vip, VIPManager.CoefficientOfflineProfit > 0.0);
		switch (ActiveVariant)
		{
		case Variant.Default:
			populate_default();
			break;
		case Variant.Incent:
			populate_incent();
			break;
		}
	}

	private IEnumerator input_coroutine()
	{
		disable_input(this);
		double time_start = Time.unscaledTime;
		// Example: 12 seconds into a session with no success gives 30 steps of one second each
		// (one frame each in the editor). Otherwise the count is 0, and the loading display is
		// hidden at once.
		int count = (Main.SecondsCurrentSession < BUFFER && !s_is_incent_successful) ? 30 : 0;
		NGUITools.SetActive(m_display_loading, true);
		for (int i = 0; i < count; i++)
		{
			if (Application.isEditor)
			{
				yield return null;
			}
			else
			{
				yield return TimeHelper.WAIT_FOR_SECOND;
			}
			// The variant is chosen again on each step until it becomes Incent.
			if (ActiveVariant != Variant.Incent)
			{
				ActiveVariant = Variant.Invalid;
				assign_variant();
			}
			// The wait ends early once the game is playable and either more than 5 seconds have
			// passed or it runs in the editor.
			if (Main.IsGamePlayable && (Time.unscaledTime - time_start > TIMEOUT || Application.isEditor))
			{
				break;
			}
		}
		NGUITools.SetActive(m_display_loading, false);
		enable_input(this);
		m_coroutine_input_delay = null;
	}

	private void on_application_pause_listener(bool is_new_session_on_return)
	{
		// The listener only dismisses; it does not zero the stored profit itself.
		dismiss(UISource.PopupWelcomeBackApplicationPause);
	}

	protected override void Awake()
	{
		base.Awake();
		// Resets the static variant so the first show chooses one.
		ActiveVariant = Variant.Invalid;
	}
}
