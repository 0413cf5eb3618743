/*
 * Shows a festival status toast whose panels, currency label and countdown follow
 * FestivalManager.FeatureState. is_relevant decides from that state whether the toast may stay up,
 * and a positive remaining wait always keeps it. refresh either dismisses the toast or switches
 * the panels and starts the timer. on_click sends the player to a popup or screen chosen by state.
 * Listeners call refresh again on festival state changes, and hide the currency name once the
 * balance reaches the threshold.
 */
using UnityEngine;

public class ToastFestivalTimer : ToastBase
{
	private const string SAVE_KEY_TIME_DISMISSED = "ToastFestivalTimer::TimeDismissed";

	protected override string SaveKeyTimeDismissed
	{
		get { return SAVE_KEY_TIME_DISMISSED; }
	}

	[SerializeField] private GameObject m_display_preview;
	[SerializeField] private GameObject m_display_active;
	[SerializeField] private GameObject m_display_concluding;
	[SerializeField] private GameObject m_display_video_available;
	[SerializeField] private WidgetCurrency m_widget_currency;
	/// <summary>
	/// Balance below which the currency widget shows its name; at or above it the name is hidden.
	/// </summary>
	[SerializeField] private int m_threshold_currency;
	[SerializeField] private UILabel[] m_label_timer;

	public override void on_click()
	{
		base.on_click();

		// Check for initializing state
		if (FestivalManager.FeatureState == FeatureState.Invalid)
		{
			PopupManager.show<PopupFestivalState>(UISource.ToastFestivalTimer);
		}
		// Check for concluding state
		else if ((FestivalManager.FeatureState == FeatureState.Concluding) ||
		         ((FestivalManager.NumUnclaimedRewards > 0) && ScreenManager.is_instantiated<ScreenFestivalLauncher>()))
		{
			// Reached when the festival is concluding, or when rewards are unclaimed while the
			// launcher screen is already instantiated, so the player goes to objectives instead of
			// the launcher.
			ScreenManager.show<ScreenFestivalObjectives>(UISource.ToastFestivalTimer);
		}
		// Go to festival!
		else
		{
			ScreenManager.show<ScreenFestivalLauncher>(UISource.ToastFestivalTimer);
		}
	}

	public override bool is_relevant()
	{
		// Check for cleanup
		if (m_remaining_wait > 0f)
		{
			// While the toast's wait still has time left, it stays relevant whatever the festival
			// state.
			return true;
		}

		// Check state
		switch (FestivalManager.FeatureState)
		{
			case FeatureState.Active: return true;
			case FeatureState.Preview: return true;
			case FeatureState.Concluding:
				// A concluding festival keeps the toast only while rewards are unclaimed; Invalid
				// and any other state hide it.
				return FestivalManager.NumUnclaimedRewards > 0;
			default: return false;
		}
	}

	public override void refresh()
	{
		base.refresh();

		// Check for cleanup
		if (!is_relevant())
		{
			// Irrelevance is handled before any display is touched, so a hidden festival never
			// gets its panels updated.
			dismiss(false);
			return;
		}

		// Cache
		var state = FestivalManager.FeatureState;

		// Displays
		NGUITools.SetActive(m_display_preview,         state == FeatureState.Preview);
		NGUITools.SetActive(m_display_active,          state == FeatureState.Active);
		NGUITools.SetActive(m_display_concluding,      state == FeatureState.Concluding);
		NGUITools.SetActive(m_display_video_available, ProductFestivalVideo.IsAnyAvailable);

		var type = FestivalManager.ActiveCurrencyType;
		var amount = type != CurrencyType.Invalid ? CurrencyManager.get_amount(type) : 0d;
		// For example, with a threshold of 100 and a balance of 40 the name shows. An Invalid
		// currency type counts as 0, so the name shows whenever the threshold is positive.
		m_widget_currency.IsNameShowing = amount < m_threshold_currency;

		// Timer
		var seconds = FestivalManager.SecondsRemaining;
		// The timer colour switches once fewer than two days (SECONDS_IN_DAY * 2) remain.
		UIHelper.set_timer_color(m_label_timer, seconds < TimeHelper.SECONDS_IN_DAY * 2f);
		start_timer(m_label_timer);

		// Check for expiration
		if (seconds <= 0d)
		{
			// The timer is started before this check, so an expired festival is dismissed in the
			// same refresh.
			dismiss(false);
		}
	}

	protected override void add_listeners()
	{
		base.add_listeners();

		FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
		Currency.on_currency_festival_changed_event     += on_currency_festival_changed_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		FestivalManager.on_festival_state_changed_event -= on_festival_state_changed_listener;
		Currency.on_currency_festival_changed_event     -= on_currency_festival_changed_listener;
	}

	/// <summary>
	/// Every timer label reads the festival's remaining seconds; the label argument is ignored.
	/// </summary>
	protected override double get_timer_seconds(UILabel label)
	{
		return FestivalManager.SecondsRemaining;
	}

	/// <summary>
	/// Once the festival currency reaches the threshold, this handler unsubscribes itself and hides
	/// the name. Later calls to refresh still recompute the flag from the current balance.
	/// </summary>
	private void on_currency_festival_changed_listener(Currency currency, double delta, CurrencySource source)
	{
		// Check for affordability
		if (currency.Amount < m_threshold_currency)
		{
			return;
		}

		// Remove
		Currency.on_currency_festival_changed_event -= on_currency_festival_changed_listener;

		// Disable
		m_widget_currency.IsNameShowing = false;
	}

	private void on_festival_state_changed_listener()
	{
		// Any festival state change reruns the full refresh, which can also dismiss the toast.
		refresh();
	}
}
