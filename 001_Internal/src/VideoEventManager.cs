/*
 * Runs a one-day video event whose type and start date come from AB variables; only FortuneWheel
 * maps to a currency. setup resolves the type, drops it if not unlocked, sets the window to the
 * start plus one day, and resets saved progress when the start date differs from the cached one.
 * update_state marks the event Active inside that window, schedules itself for the window end, and
 * on a state change clears data when inactive and broadcasts. Each successful video counts against
 * a limit of at least three.
 */
using System;
using UnityEngine;


/*
Video Events:
FortuneWheel <-> Currency.TokenFortuneWheel
*/
public class VideoEventManager : ManagerSingleton<VideoEventManager>
{
	const string SAVE_KEY_CURRENCY_AMOUNT = "VideoEventManager::CurrencyAmount";
	const string SAVE_KEY_DATE_CACHED = "VideoEventManager::DateCached";
	const string SAVE_KEY_NUM_VIDEOS = "VideoEventManager::NumVideos";

	const int MIN_NUM_VIDEOS = 3;

	public static event Action on_video_event_state_changed_event;

#region Properties

	public static CurrencyType ActiveCurrencyType { get; private set; }
	public static VideoEventType ActiveVideoEventType { get; private set; }

	public static double CurrencyAmount
	{
		get { return SaveSystem.get_double(SAVE_KEY_CURRENCY_AMOUNT); }
		private set { SaveSystem.set_double(SAVE_KEY_CURRENCY_AMOUNT, value); }
	}

	public static DateTime DateActive { get { return s_date_active; } }

	public static FeatureState FeatureState
	{
		get
		{
			// Reports Invalid whenever either type is missing, whatever the stored state says.
			if(ActiveVideoEventType == VideoEventType.Invalid || ActiveCurrencyType == CurrencyType.Invalid)
			{
				return FeatureState.Invalid;
			}

			return s_feature_state;
		}
	}

	public static bool IsAvailable { get { return FeatureState != FeatureState.Invalid; } }

	/// <summary>
	/// The limit is the larger of 3 and the AB value; for example, AB 2 with 1 watched leaves 2.
	/// The result is clamped at 0.
	/// </summary>
	public static int NumVideosRemaining { get { return Mathf.Max(0, Mathf.Max(MIN_NUM_VIDEOS, ABVariables.VIDEO_EVENT_LIMIT.Value) - NumVideosWatched); } }

	public static int NumVideosWatched
	{
		get { return SaveSystem.get_int(SAVE_KEY_NUM_VIDEOS); }
		private set { SaveSystem.set_int(SAVE_KEY_NUM_VIDEOS, value); }
	}

	public static double SecondsRemaining
	{
		get
		{
			// Outside Active the end falls back to TimeHelper.DEFAULT_DATE, and any end that has
			// already passed yields 0.
			DateTime seconds_remaining = TimeHelper.DEFAULT_DATE;
			if(FeatureState == FeatureState.Active)
			{
				seconds_remaining = s_date_end;
			}
			if(seconds_remaining < Main.Date)
			{
				return 0d;
			}
			return (seconds_remaining - Main.Date).TotalSeconds;
		}
	}

	private static DateTime DateCached { get { return SaveSystem.get_date(SAVE_KEY_DATE_CACHED, TimeHelper.DEFAULT_DATE); } set { SaveSystem.set_date(SAVE_KEY_DATE_CACHED, value); } }

#endregion // Properties


	public static void setup()
	{
		// Resets every static so setup can be rerun.
		s_date_active = s_date_end = default(DateTime);
		s_feature_state_previous = s_feature_state = FeatureState.Invalid;
		ActiveCurrencyType = CurrencyType.Invalid;
		ActiveVideoEventType = EnumHelper.get_video_event_type(ABVariables.VIDEO_EVENT_TYPE.Value);
		if(!is_unlocked(ActiveVideoEventType))
		{
			ActiveVideoEventType = VideoEventType.Invalid;
		}
		if(ActiveVideoEventType == VideoEventType.Invalid)
		{
			return;
		}

		s_date_active = TimeHelper.get_date(ABVariables.VIDEO_EVENT_DATE_ACTIVE);
		s_date_end = s_date_active.AddDays(1d);
		// The same date keeps the saved watched count and amount across sessions; a new date wipes
		// them and caches again.
		if(s_date_active != DateCached)
		{
			clear_data();
			cache_data();
		}

		// With a zero amount the currency stays Invalid, so FeatureState reports Invalid.
		if(CurrencyAmount > 0d)
		{
			ActiveCurrencyType = get_currency_type(ActiveVideoEventType);
		}

		update_state();
	}

	public static LineageType get_lineage_type()
	{
		return get_lineage_type(ActiveVideoEventType);
	}

	public static LineageType get_lineage_type(VideoEventType video_event_type)
	{
		// Returns Invalid for every type.
		return LineageType.Invalid;
	}

	public static CurrencyType get_currency_type(VideoEventType video_event_type)
	{
		switch(video_event_type)
		{
		case VideoEventType.FortuneWheel: return CurrencyType.TokenFortuneWheel;
		}
		return CurrencyType.Invalid;
	}

	public static RewardCurrency incent_video_successful()
	{
		// No limit check here; is_video_available is the gate.
		NumVideosWatched += 1;
		return new RewardCurrency(ActiveCurrencyType, CurrencyAmount, RewardSource.VideoEvent, TierType.Bronze, false);
	}

	public static bool is_active(VideoEventType video_event_type)
	{
		return video_event_type == ActiveVideoEventType && FeatureState == FeatureState.Active;
	}

	public static bool is_unlocked(VideoEventType video_event_type)
	{
		switch(video_event_type)
		{
		case VideoEventType.FortuneWheel: return FortuneWheelManager.IsAvailable;
		}

		return false;
	}

	public static bool is_video_available(VideoEventType video_event_type)
	{
		if(FeatureState != FeatureState.Active)
		{
			return false;
		}
		if(video_event_type != ActiveVideoEventType)
		{
			return false;
		}
		return NetworkStateManager.isConnected && NumVideosRemaining > 0;
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		s_wait_to_update_state = null;
	}

	static void cache_data()
	{
		DateCached = s_date_active;

		CurrencyType currency_type = CurrencyType.Invalid;
		switch(ActiveVideoEventType)
		{
		case VideoEventType.FortuneWheel: currency_type = CurrencyType.TokenFortuneWheel; break;
		}
		if(currency_type != CurrencyType.Invalid)
		{
			// One token per video for FortuneWheel; other types keep amount 0.
			CurrencyAmount = 1d;
		}
	}

	static void clear_data()
	{
		CurrencyAmount = 0d;
		DateCached = TimeHelper.DEFAULT_DATE;
		NumVideosWatched = 0;
	}

	static void on_wait_to_update_state()
	{
		update_state();
	}

	static void update_state()
	{
		// The window is half-open: from the start up to but not including start plus one day.
		if(Main.Date >= s_date_active && Main.Date < s_date_end)
		{
			s_feature_state = FeatureState.Active;
		}
		else
		{
			s_feature_state = FeatureState.Invalid;
		}
		if(s_feature_state != FeatureState.Invalid)
		{
			// Schedules the next check for the moment the window ends.
			wait_to_call(on_wait_to_update_state, ref s_wait_to_update_state, (float)SecondsRemaining);
		}

		// has the feature state changed
		if(FeatureState == s_feature_state_previous)
		{
			return;
		}
		s_feature_state_previous = FeatureState;

		// clear the data
		if(s_feature_state == FeatureState.Invalid)
		{
			// Leaving the window also resets DateCached, so a later setup with the same date
			// caches fresh data.
			clear_data();
		}

		// broadcast change in states
		if(on_video_event_state_changed_event != null)
		{
			on_video_event_state_changed_event();
		}
	}

#region Private

	private static DateTime s_date_active = default(DateTime);
	private static DateTime s_date_end = default(DateTime);
	private static FeatureState s_feature_state = FeatureState.Invalid;
	private static FeatureState s_feature_state_previous = FeatureState.Invalid;
	private static Coroutine s_wait_to_update_state;

#endregion // Private
}
