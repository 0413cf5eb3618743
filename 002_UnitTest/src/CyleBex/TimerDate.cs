using System;

namespace CyleBex
{
  /// <summary>
  /// Ends at a fixed UTC date, measured against the device clock (DateTime.UtcNow), so it runs on
  /// while the game is closed.
  /// </summary>
  public class TimerDate : Timer
  {
    private const string TIMER_TARGET_DATE_KEY = "TargetDate";
    private const string TIMER_ORIGINAL_DURATION_KEY = "OriginalDuration";

    private DateTime m_target_date;
    private TimeSpan m_original_duration;

    /// <summary>
    /// Used only by load. load_timer fills in the fields.
    /// </summary>
    private TimerDate(string timer_id)
    {
      TimerID = timer_id;
    }

    /// <summary>
    /// Ends the duration from now.
    /// </summary>
    public TimerDate(string timer_id, TimeSpan duration, bool persists = false)
    {
      TimerID = timer_id;
      TimerType = TimerType.Date;
      IsPersistent = persists;
      m_original_duration = duration;
      m_target_date = DateTime.UtcNow + duration;

      save();
    }

    /// <summary>
    /// Zero once the date has passed.
    /// </summary>
    public override TimeSpan TimeRemaining
    {
      get
      {
        TimeSpan remaining = m_target_date - DateTime.UtcNow;
        return (remaining > TimeSpan.Zero) ? remaining : TimeSpan.Zero;
      }
    }

    public override TimeSpan OriginalDuration
    {
      get { return m_original_duration; }
    }

    public override DateTime TargetDate
    {
      get { return m_target_date; }
    }

    public static TimerDate load(string timer_id)
    {
      TimerDate timer = new TimerDate(timer_id);
      if (timer.load_timer() == true)
        return timer;

      return null;
    }

    /// <summary>
    /// The new date is the original duration from now.
    /// </summary>
    public override void reset()
    {
      m_target_date = DateTime.UtcNow + m_original_duration;
      save();

      if (Timer.on_timer_reset_event != null)
        Timer.on_timer_reset_event(TimerID);
    }

    public override void clear()
    {
      TimeSaver.delete_data(build_save_key() + ":" + TIMER_ORIGINAL_DURATION_KEY);
      TimeSaver.delete_data(build_save_key() + ":" + TIMER_TARGET_DATE_KEY);
    }

    public override void save()
    {
      if (IsPersistent == false)
        return;

      TimeSaver.save_time_span(build_save_key() + ":" + TIMER_ORIGINAL_DURATION_KEY, m_original_duration);
      TimeSaver.save_date(build_save_key() + ":" + TIMER_TARGET_DATE_KEY, m_target_date);
    }

    private bool load_timer()
    {
      m_original_duration = TimeSaver.load_time_span(build_save_key() + ":" + TIMER_ORIGINAL_DURATION_KEY, TimeSpan.Zero);
      m_target_date = TimeSaver.load_date(build_save_key() + ":" + TIMER_TARGET_DATE_KEY, default(DateTime));

      TimerType = TimerType.Date;
      // Only persistent timers are saved, so a loaded one is persistent.
      IsPersistent = true;

      return m_original_duration != TimeSpan.Zero && m_target_date != default(DateTime);
    }

    public override string ToString()
    {
      return base.ToString() + string.Format(", TargetDate={0}, OriginalDuration={1}s, RemainingDuration={2}s", m_target_date, m_original_duration.TotalSeconds, TimeRemaining.TotalSeconds);
    }
  }
}
