/*
 * Shows the daily gift calendar and lets the player open the current day's crate. On show it
 * selects the 7-day calendar, marks the popup as seen and calls refresh. Refresh lays out the
 * claimed and current days and shows either the crate or a countdown to the next gift. Collecting
 * runs a coroutine that plays the claim tweens and the crate opening. It then dismisses the popup
 * and passes the reward to PopupManager.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class PopupDailyGift : PopupBase
{
	/// <summary>
	/// Save key that keeps HasBeenShown across sessions.
	/// </summary>
	private const string SAVE_KEY_HAS_BEEN_SHOWN = "PopupDailyGift::HasBeenShown";

	#region Editor
#pragma warning disable 0649

	[SerializeField] private GameObject        m_display_3_day;
	[SerializeField] private GameObject        m_display_5_day;
	[SerializeField] private GameObject        m_display_7_day;
	[SerializeField] private GameObject        m_display_available;
	[SerializeField] private GameObject        m_display_unavailable;
	[SerializeField] private UILabel           m_label_timer;
	[SerializeField] private UISprite          m_progress_bar;
	[SerializeField] private WidgetRewardCrate m_widget_reward_crate;
	[SerializeField] private Day[]             m_calendar_3_day;
	[SerializeField] private Day[]             m_calendar_5_day;
	[SerializeField] private Day[]             m_calendar_7_day;

#pragma warning restore 0649
	#endregion

	public static bool IsPending { get; set; }

	public static bool HasBeenShown
	{
		get { return SaveSystem.get_bool(SAVE_KEY_HAS_BEEN_SHOWN); }

		private set { SaveSystem.set_bool(SAVE_KEY_HAS_BEEN_SHOWN, value); }
	}

	/// <summary>
	/// If the popup is already open, the pending flag is cleared first. The flag is also used up
	/// when no gift is available, so a pending request is never retried.
	/// </summary>
	public static bool show_if_pending(UISource source)
	{
		if (PopupManager.is_active<PopupDailyGift>())
			IsPending = false;

		if (!IsPending)
			return false;

		IsPending = false;
		if (!DailyGiftManager.IsAvailable)
			return false;

		PopupManager.show<PopupDailyGift>(source);
		return true;
	}

	public void on_collect_click()
	{
		disable_input(this);
		// The handle is stored so on_stop_all_coroutines can clear it.
		TimeHelper.start_coroutine(this, collect_coroutine(), ref m_coroutine_collect);
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		m_coroutine_collect = null;
	}

	public override void refresh()
	{
		base.refresh();

		// Only the 7-day layout is shown, which matches the calendar chosen in on_show_start.
		NGUITools.SetActive(m_display_3_day, false);
		NGUITools.SetActive(m_display_5_day, false);
		NGUITools.SetActive(m_display_7_day, true);
		NGUITools.SetActive(m_display_available, DailyGiftManager.IsAvailable);
		NGUITools.SetActive(m_display_unavailable, !DailyGiftManager.IsAvailable);

		for (int i = 0; i < m_calendar.Length; i++)
		{
			// Days before CurrentDay are shown as claimed, and the day equal to it is marked
			// current. For example, with CurrentDay 2, days 0 and 1 are claimed and day 2 is
			// current.
			NGUITools.SetActive(m_calendar[i].DisplayClaimed, i < DailyGiftManager.CurrentDay);
			NGUITools.SetActive(m_calendar[i].DisplayCurrent, i == DailyGiftManager.CurrentDay);
			UIHelper.play(m_calendar[i].TweensClaimed, i >= DailyGiftManager.CurrentDay, false);
			UIHelper.reset(m_calendar[i].TweensClaimed, true);
		}

		// The crate is filled only while a gift is available. Otherwise the countdown to the next
		// gift runs.
		if (DailyGiftManager.IsAvailable)
		{
			m_widget_reward_crate.populate(DailyGiftManager.CurrentTierType);
			m_widget_reward_crate.play_idle_animation();
		}

		if (!DailyGiftManager.IsAvailable)
			start_timer(m_label_timer);
	}

	protected override double get_timer_seconds(UILabel label)
	{
		return DailyGiftManager.SecondsRemaining;
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		// Must be set before refresh, which loops over m_calendar and would fail on null.
		m_calendar = m_calendar_7_day;

		HasBeenShown = true;
		refresh();
	}

	protected override void on_timer_complete(UILabel label)
	{
		refresh();
	}

	protected override void on_timer_changed(UILabel label, double seconds)
	{
		base.on_timer_changed(label, seconds);

		// Fill is the share of a full day that is still left on the gift countdown.
		m_progress_bar.fillAmount = (float)(DailyGiftManager.SecondsRemaining / TimeHelper.SECONDS_IN_DAY);
	}

	/// <summary>
	/// Claim tweens play first. The popup waits for the crate animation, then dismisses, and only
	/// after that fetches and hands off the reward. Input was already turned off by
	/// on_collect_click.
	/// </summary>
	private IEnumerator collect_coroutine()
	{
		// Claim the day
		UIHelper.play(m_calendar[DailyGiftManager.CurrentDay].TweensClaimed);

		// Open the crate.
		float open_anim_length = m_widget_reward_crate.play_open_animation();
		yield return TimeHelper.get_yield(open_anim_length);

        dismiss(UISource.PopupDailyGiftButtonCollect);

        // Handle reward
		RewardBase reward = DailyGiftManager.get_reward();
		PopupManager.handle_reward(reward, false, UISource.PopupDailyGiftButtonCollect);
 
		m_coroutine_collect = null;
	}

	#region Nested Classes

	/// <summary>
	/// Editor-set visuals for one calendar day: claimed overlay, current-day marker and claim
	/// tweens.
	/// </summary>
	[Serializable]
	private class Day
	{
		#region Editor
#pragma warning disable 0649

		[SerializeField] private GameObject m_display_claimed;
		[SerializeField] private GameObject m_display_current;
		[SerializeField] private UITweener[] m_tweens_claimed;

#pragma warning restore 0649
		#endregion

		public GameObject DisplayClaimed
		{
			get { return m_display_claimed; }
		}

		public GameObject DisplayCurrent
		{
			get { return m_display_current; }
		}

		public UITweener[] TweensClaimed
		{
			get { return m_tweens_claimed; }
		}
	}

	#endregion

	#region Private Variables

	/// <summary>
	/// The calendar array in use. It is set in on_show_start and indexed by CurrentDay in refresh
	/// and the collect coroutine.
	/// </summary>
	private Day[] m_calendar;
	private Coroutine m_coroutine_collect;

	#endregion
}
