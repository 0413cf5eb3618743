/*
 * Announces an active video event once per event, showing its currency reward and remaining time.
 * Whether it was seen is a saved bool under a key built from the event type, the Active state and
 * the event's activation date. That key is cached in a static field until the state-change
 * listener clears it. Dismissing marks the event viewed. The Go button dismisses and moves the map
 * to the event's lineage.
 */
using UnityEngine;

public class PopupVideoEventState : PopupBase
{
	private const string SAVE_KEY_BASE = "PopupVideoEventState::{0}{1}{2}";

	/// <summary>
	/// Cache for the viewed key; once set, it is returned for any event type until cleared.
	/// </summary>
	private static string s_save_key_active = string.Empty;

	[SerializeField]
	private UILabel m_label_timer;

	[SerializeField]
	private WidgetCurrencyDelta m_widget_currency;

	public static bool IsPending
	{
		get;
		set;
	}

	public static bool show_if_pending(UISource source)
	{
		if (!IsPending)
		{
			return false;
		}
		// IsPending stays set when this or the viewed check returns false, so a later call checks
		// again.
		if (VideoEventManager.FeatureState != FeatureState.Active)
		{
			return false;
		}
		if (is_viewed(VideoEventManager.ActiveVideoEventType, VideoEventManager.FeatureState))
		{
			return false;
		}
		PopupManager.show<PopupVideoEventState>(new object[]
		{
			source
		});
		IsPending = false;
		return true;
	}

	public static bool is_viewed(VideoEventType video_event_type, FeatureState feature_state)
	{
		return SaveSystem.get_bool(get_save_key(video_event_type));
	}

	private static void set_viewed(VideoEventType video_event_type, FeatureState feature_state)
	{
		SaveSystem.set_bool(get_save_key(video_event_type), true);
	}

	private static string get_save_key(VideoEventType video_event_type)
	{
		// The key is built once, from the type passed on the first call, and reused until
		// on_video_event_state_changed_listener empties it.
		if (string.IsNullOrEmpty(s_save_key_active))
		{
			// Always built with the Active state, so the saved key does not depend on the
			// feature_state passed to is_viewed or set_viewed.
			s_save_key_active = build_save_key(video_event_type, FeatureState.Active);
		}
		return s_save_key_active;
	}

	private static string build_save_key(VideoEventType video_event_type, FeatureState feature_state)
	{
		return string.Format("PopupVideoEventState::{0}{1}{2}", EnumCache.VIDEO_EVENT_TYPE[video_event_type], EnumCache.FEATURE_STATE[feature_state], TimeHelper.to_short_long_string(VideoEventManager.DateActive));
	}

	public void on_go_click()
	{
		dismiss(UISource.PopupVideoEventStateButtonGo);
		VideoEventType activeVideoEventType = VideoEventManager.ActiveVideoEventType;
		// An Invalid event opens the fortune wheel screen, and execution still continues to the
		// lineage check below.
		if (activeVideoEventType == VideoEventType.Invalid)
		{
			ScreenManager.show<ScreenFortuneWheel>(new object[]
			{
				UISource.PopupVideoEventStateButtonGo
			});
		}
		LineageType lineage_type = VideoEventManager.get_lineage_type(activeVideoEventType);
		if (lineage_type != LineageManager.ActiveLineageType)
		{
			ScreenMap screenMap = ScreenManager.get<ScreenMap>();
			// The lineage only switches when the map screen is present; otherwise the active
			// lineage is left unchanged.
			if (!(screenMap == null))
			{
				screenMap.switch_lineage(lineage_type);
				LineageManager.set_active_lineage(lineage_type);
			}
		}
	}

	public override void refresh()
	{
		base.refresh();
		start_timer(m_label_timer);
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		m_widget_currency.populate(new CurrencyDelta(VideoEventManager.ActiveCurrencyType, VideoEventManager.CurrencyAmount, CurrencySource.VideoEvent), false);
		// refresh starts the countdown on m_label_timer.
		refresh();
	}

	protected override void on_dismiss_start()
	{
		base.on_dismiss_start();
		set_viewed(VideoEventManager.ActiveVideoEventType, VideoEventManager.FeatureState);
	}

	protected override double get_timer_seconds(UILabel label)
	{
		return VideoEventManager.SecondsRemaining;
	}

	protected override void add_listeners()
	{
		base.add_listeners();
		VideoEventManager.on_video_event_state_changed_event += on_video_event_state_changed_listener;
	}

	protected override void remove_listeners()
	{
		base.remove_listeners();
		VideoEventManager.on_video_event_state_changed_event -= on_video_event_state_changed_listener;
	}

	private void on_video_event_state_changed_listener()
	{
		dismiss(UISource.PopupVideoEventStateVideoEventStateChanged);
		// Emptied after the dismiss, so the next event rebuilds the key with its own type and
		// date.
		s_save_key_active = string.Empty;
	}
}
