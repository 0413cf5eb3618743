using System;
using UnityEngine;

namespace CyleBex
{
  /// <summary>
  /// Ends at a time of day (UTC). A recurring one moves on to the same time the next day once
  /// that time has passed. A network-reliant one measures against NetworkTime.ProjectedDate
  /// instead of the device clock, and does not end before a network date is known.
  /// </summary>
  public class TimerDaily : Timer
  {
    private const string TIMER_HOUR_KEY = "HourUTC";
    private const string TIMER_MINUTE_KEY = "MinuteUTC";
    private const string TIMER_NETWORK_RELIANT_KEY = "NetworkReliant";
    private const string TIMER_RECURRING_KEY = "Recurring";
    private const string TIMER_TARGET_DATE_KEY = "TargetDate";

    private int m_hour_utc;
    private int m_minute_utc;
    private bool m_is_network_reliant;
    private bool m_is_recurring;
    private DateTime m_target_date;

    /// <summary>
    /// Used only by load. load_timer fills in the fields.
    /// </summary>
    private TimerDaily(string timer_id)
    {
      TimerID = timer_id;
    }

    /// <summary>
    /// Daily timers are always persistent. The first end is the next time the clock shows the
    /// hour and minute, e.g. created at 18:00 for 09:30, it ends at 09:30 the next day.
    /// </summary>
    public TimerDaily(string timer_id, int hour_utc, int minute_utc, bool is_network_reliant, bool recurring)
    {
      TimerID = timer_id;
      TimerType = TimerType.Daily;
      IsPersistent = true;
      m_hour_utc = Mathf.Clamp(hour_utc, 0, 23);
      m_minute_utc = Mathf.Clamp(minute_utc, 0, 59);
      m_is_network_reliant = is_network_reliant;
      m_is_recurring = recurring;
      m_target_date = get_next_target_date(TargetBaseDate);

      save();
    }

    /// <summary>
    /// The current UTC date the timer measures against; for a network-reliant timer without a
    /// network date this is DateTime.MinValue, so the timer does not end.
    /// </summary>
    private DateTime Now
    {
      get
      {
        if (m_is_network_reliant == true)
          return NetworkTime.IsLoginDateSet ? NetworkTime.ProjectedDate : DateTime.MinValue;

        return DateTime.UtcNow;
      }
    }

    /// <summary>
    /// The date a new target is counted from: Now, or the device clock while a network-reliant
    /// timer has no network date yet.
    /// </summary>
    private DateTime TargetBaseDate
    {
      get
      {
        DateTime now = Now;
        return (now != DateTime.MinValue) ? now : DateTime.UtcNow;
      }
    }

    public override TimeSpan TimeRemaining
    {
      get
      {
        DateTime now = Now;
        advance_recurring_target(now);

        TimeSpan remaining = m_target_date - now;
        return (remaining > TimeSpan.Zero) ? remaining : TimeSpan.Zero;
      }
    }

    public override TimeSpan OriginalDuration
    {
      get { return TimeSpan.FromDays(1); }
    }

    public override DateTime TargetDate
    {
      get
      {
        advance_recurring_target(Now);
        return m_target_date;
      }
    }

    public static TimerDaily load(string timer_id)
    {
      TimerDaily timer = new TimerDaily(timer_id);
      if (timer.load_timer() == true)
        return timer;

      return null;
    }

    public override void reset()
    {
      m_target_date = get_next_target_date(TargetBaseDate);
      save();

      if (Timer.on_timer_reset_event != null)
        Timer.on_timer_reset_event(TimerID);
    }

    public override void clear()
    {
      PlayerPrefs.DeleteKey(build_save_key() + ":" + TIMER_HOUR_KEY);
      PlayerPrefs.DeleteKey(build_save_key() + ":" + TIMER_MINUTE_KEY);
      PlayerPrefs.DeleteKey(build_save_key() + ":" + TIMER_NETWORK_RELIANT_KEY);
      PlayerPrefs.DeleteKey(build_save_key() + ":" + TIMER_RECURRING_KEY);
      TimeSaver.delete_data(build_save_key() + ":" + TIMER_TARGET_DATE_KEY);
    }

    public override void save()
    {
      PlayerPrefs.SetInt(build_save_key() + ":" + TIMER_HOUR_KEY, m_hour_utc);
      PlayerPrefs.SetInt(build_save_key() + ":" + TIMER_MINUTE_KEY, m_minute_utc);
      PlayerPrefs.SetInt(build_save_key() + ":" + TIMER_NETWORK_RELIANT_KEY, m_is_network_reliant ? 1 : 0);
      PlayerPrefs.SetInt(build_save_key() + ":" + TIMER_RECURRING_KEY, m_is_recurring ? 1 : 0);
      TimeSaver.save_date(build_save_key() + ":" + TIMER_TARGET_DATE_KEY, m_target_date);
    }

    private bool load_timer()
    {
      if (TimeSaver.has_data(build_save_key() + ":" + TIMER_TARGET_DATE_KEY) == false)
        return false;

      m_hour_utc = PlayerPrefs.GetInt(build_save_key() + ":" + TIMER_HOUR_KEY, 0);
      m_minute_utc = PlayerPrefs.GetInt(build_save_key() + ":" + TIMER_MINUTE_KEY, 0);
      m_is_network_reliant = PlayerPrefs.GetInt(build_save_key() + ":" + TIMER_NETWORK_RELIANT_KEY, 0) == 1;
      m_is_recurring = PlayerPrefs.GetInt(build_save_key() + ":" + TIMER_RECURRING_KEY, 0) == 1;
      m_target_date = TimeSaver.load_date(build_save_key() + ":" + TIMER_TARGET_DATE_KEY, default(DateTime));

      TimerType = TimerType.Daily;
      IsPersistent = true;

      return m_target_date != default(DateTime);
    }

    /// <summary>
    /// Once a recurring timer's time has passed, its target moves on to the next day's time.
    /// </summary>
    private void advance_recurring_target(DateTime now)
    {
      if (m_is_recurring == true && now != DateTime.MinValue && now >= m_target_date)
        m_target_date = get_next_target_date(now);
    }

    /// <summary>
    /// The first time after the given date that the clock shows the hour and minute.
    /// </summary>
    private DateTime get_next_target_date(DateTime after)
    {
      DateTime target = new DateTime(after.Year, after.Month, after.Day, m_hour_utc, m_minute_utc, 0, DateTimeKind.Utc);
      if (target <= after)
        target = target.AddDays(1);

      return target;
    }

    public override string ToString()
    {
      return base.ToString() + string.Format(", TimeUTC={0:00}:{1:00}, NetworkReliant={2}, Recurring={3}, TargetDate={4}", m_hour_utc, m_minute_utc, m_is_network_reliant, m_is_recurring, m_target_date);
    }
  }
}
