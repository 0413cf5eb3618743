/*
 * Shows a one-time popup describing the festival's current phase (active, concluding or preview)
 * and records in SaveSystem that this phase has been seen. show_if_pending is the entry point: it
 * needs the IsPending flag, an available festival and no saved viewed flag for the current
 * festival type and state, then shows the popup and clears the flag. On show, the display matching
 * FeatureState is enabled and the countdown starts; on dismiss, the viewed flag is written. The
 * three save keys are cached in static fields and cleared when the festival state changes, so the
 * next lookup rebuilds them.
 */
using UnityEngine;

public class PopupFestivalState : PopupBase
{
	private static string s_save_key_active = string.Empty;
	private static string s_save_key_concluding = string.Empty;
	private static string s_save_key_preview = string.Empty;
	/// <summary>
	/// Produces "PopupFestivalState::" followed by the cached type string, the cached state string
	/// and the short date string of FestivalManager.DateActive, so each festival instance and phase
	/// gets its own key.
	/// </summary>
	private const string SAVE_KEY_BASE = "PopupFestivalState::{0}{1}{2}";

	[SerializeField] private GameObject m_display_active;
	[SerializeField] private GameObject m_display_concluding;
	[SerializeField] private GameObject m_display_preview;
	[SerializeField] private UILabel[] m_label_timer;

	public static bool IsPending { get; set; }

	public static bool show_if_pending(UISource source)
	{
		// When any check below fails, IsPending is left set, so a later call can still show the
		// popup.
		if (!IsPending)
		{
			return false;
		}

		if (!FestivalManager.IsAvailable)
		{
			return false;
		}

		if (is_viewed(FestivalManager.ActiveFestivalType, FestivalManager.FeatureState))
		{
			return false;
		}

		PopupManager.show<PopupFestivalState>(source);
		IsPending = false;

		return true;
	}

	public static bool is_viewed(FestivalType festival_type, FeatureState feature_state)
	{
		return SaveSystem.get_bool(get_save_key(festival_type, feature_state), false);
	}

	private static void set_viewed(FestivalType festival_type, FeatureState feature_state)
	{
		SaveSystem.set_bool(get_save_key(festival_type, feature_state), true);
	}

	private static string get_save_key(FestivalType festival_type, FeatureState feature_state)
	{
		// All three keys are built from the festival type of the call that finds the cache empty.
		// Later calls reuse them whatever type is passed, until on_festival_state_changed_listener
		// empties the cache.
		if (string.IsNullOrEmpty(s_save_key_active))
		{
			s_save_key_active = build_save_key(festival_type, FeatureState.Active);
			s_save_key_concluding = build_save_key(festival_type, FeatureState.Concluding);
			s_save_key_preview = build_save_key(festival_type, FeatureState.Preview);
		}

		switch (feature_state)
		{
			case FeatureState.Active:
				return s_save_key_active;
			case FeatureState.Concluding:
				return s_save_key_concluding;
			case FeatureState.Preview:
				return s_save_key_preview;
			default:
				return string.Empty;
		}
	}

	private static string build_save_key(FestivalType festival_type, FeatureState feature_state)
	{
		return string.Format(SAVE_KEY_BASE, EnumCache.FESTIVAL_TYPE[festival_type], EnumCache.FEATURE_STATE[feature_state], TimeHelper.to_short_long_string(FestivalManager.DateActive));
	}

	public override void refresh()
	{
		base.refresh();

		// The timer is coloured when fewer than 172800 seconds (two days) remain.
		UIHelper.set_timer_color(m_label_timer, FestivalManager.SecondsRemaining < 172800d);
		start_timer(m_label_timer);
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		FeatureState feature_state = FestivalManager.FeatureState;
		NGUITools.SetActive(m_display_active, feature_state == FeatureState.Active);
		NGUITools.SetActive(m_display_concluding, feature_state == FeatureState.Concluding);
		NGUITools.SetActive(m_display_preview, feature_state == FeatureState.Preview);
		refresh();
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();

		set_viewed(FestivalManager.ActiveFestivalType, FestivalManager.FeatureState);
	}

	/// <summary>
	/// Every timer label counts down the festival's remaining seconds.
	/// </summary>
	protected override double get_timer_seconds(UILabel label)
	{
		return FestivalManager.SecondsRemaining;
	}

	protected override void add_listeners()
	{
		base.add_listeners();

		FestivalManager.on_festival_state_changed_event += on_festival_state_changed_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();

		FestivalManager.on_festival_state_changed_event -= on_festival_state_changed_listener;
	}

	private void on_festival_state_changed_listener()
	{
		// The popup closes, and the cached keys are emptied so that the next get_save_key rebuilds
		// them from the new festival type and DateActive.
		dismiss(UISource.PopupFestivalStateFestivalStateChanged);
		s_save_key_active = string.Empty;
		s_save_key_concluding = string.Empty;
		s_save_key_preview = string.Empty;
	}
}
