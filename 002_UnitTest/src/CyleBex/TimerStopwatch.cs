/*
 * Counts a local duration down by Unity frame time and, for persistent timers, stores its state as
 * one JSON string under its save key. Each update skips paused or finished timers and publishes
 * the new remaining time. It raises the alert once when the remaining time falls to the alert
 * threshold. On reaching zero it raises finished, then either resets for recurring timers or
 * clamps to zero. Construction subscribes and saves at once; load rebuilds the fields from JSON,
 * with every key validated, before subscribing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CyleBex
{
  public class TimerStopwatch : TimerDuration
  {
    private const string TIMER_ALERT_TIME_KEY = "AlertTime";
    private const string TIMER_ALERT_FIRED_KEY = "AlertFired";
    
    /// <summary>
    /// Seconds of remaining time at which the alert fires; 0 disables it, since the alert branch
    /// runs only while remaining time is above zero.
    /// </summary>
    private float m_alert_time;
    private bool m_alert_has_fired;

    public static Action<string> on_timer_finished_event;
    public static Action<string, float> on_time_updated_event = null;
    
    public static Action<string> on_timer_alert_reached_event;
    
    private TimerStopwatch(string timer_id)
    {
      TimerID = timer_id;
    }
    
    /// <summary>
    /// A target in the past gives a negative duration, which leaves the timer already finished
    /// without raising any event.
    /// </summary>
    public TimerStopwatch(string timer_id, DateTime target, TimeSpan alert_time = new TimeSpan(), bool persists = false, bool pausable = true, bool recurring = false)
      : this(timer_id, target - DateTime.UtcNow, alert_time: alert_time, persists: persists, pausable: pausable, recurring: recurring)
    {
    }
    
    public TimerStopwatch(string timer_id, TimeSpan duration, TimeSpan alert_time = new TimeSpan(), bool persists = false, bool pausable = true, bool recurring = false)
    {
      TimerID = timer_id;
      TimerType = TimerType.Stopwatch;
      IsPersistent = persists;
      IsPausable = pausable;
      IsRecurring = recurring;
      m_original_duration = (float)duration.TotalSeconds;
      m_remaining_duration = (float)duration.TotalSeconds;
      m_alert_time = (float)alert_time.TotalSeconds;
      
      // Example: a 10 s duration with a 15 s alert would alert on the first frame, so the alert is
      // set to 0 and never raised.
      if (m_remaining_duration <= m_alert_time)
        m_alert_time = 0;
      
      init();
      save();
    }

    public static TimerStopwatch load(string timer_id)
    {
      TimerStopwatch timer = new TimerStopwatch(timer_id);
      if (timer.load_timer() == true)
      {
        timer.init();
        return timer;
      }
      
      return null;
    }
    
    private void init()
    {
      UnityEventManager.Instance.on_unity_update_event += on_unity_update_listener;
    }
    
    /// <summary>
    /// Restores the full remaining time and re-arms the alert but does not save; the new state is
    /// stored at the next save call.
    /// </summary>
    public override void reset()
    {
      m_alert_has_fired = false;
      m_remaining_duration = m_original_duration;

      if (Timer.on_timer_reset_event != null)
        Timer.on_timer_reset_event(TimerID);
    }
    
    public override void clear()
    {
      UnityEventManager.Instance.on_unity_update_event -= on_unity_update_listener;
      PlayerPrefs.DeleteKey(build_save_key());
    }
    
    private void on_unity_update_listener(float delta_time)
    {
      if (Paused == true) return;
      
      // A non-recurring timer stays at zero once finished, so this return stops any further
      // events.
      if (m_remaining_duration <= 0)
        return;
      
      m_remaining_duration -= delta_time;
      
      if (on_time_updated_event != null)
        on_time_updated_event(TimerID, m_remaining_duration);

      // Finish and alert exclude each other within one frame. Example: remaining 0.5, alert 1 and
      // delta 0.6 give -0.1, which raises finished and skips the alert.
      if (m_remaining_duration <= 0)
      {
        if (on_timer_finished_event != null)
          on_timer_finished_event(TimerID);

        if (IsRecurring == true)
        {
          // reset puts the full duration back and clears the alert flag, so each cycle can alert
          // again; any overshoot past zero is discarded.
          reset();
        }
        else
        {
          m_remaining_duration = 0;
        }
      }
      else if (m_alert_has_fired == false && m_remaining_duration <= m_alert_time)
      {
        m_alert_has_fired = true;

        if (on_timer_alert_reached_event != null)
          on_timer_alert_reached_event(TimerID);
      }
    }
    
    public override void save()
    {
      if (IsPersistent == true)
        save_data();
    }

    private void save_data()
    {
      string json =
          MiniJsonExtensions.to_json(
              new Dictionary<string, object>()
              {
              {TIMER_ORIGINAL_DURATION_KEY, m_original_duration},
              {TIMER_REMAINING_DURATION_KEY, m_remaining_duration},
              {TIMER_ALERT_TIME_KEY, m_alert_time},
              {TIMER_ALERT_FIRED_KEY, m_alert_has_fired},
              {TIMER_RECURRING_KEY, IsRecurring},
              {TIMER_PAUSABLE_KEY, IsPausable}
              });
        
      PlayerPrefs.SetString(build_save_key(), json);
    }

    private bool load_timer()
    {
      string json_string = string.Empty;
    
      json_string = PlayerPrefs.GetString(build_save_key(), string.Empty);
      if (string.IsNullOrEmpty(json_string) == true)
      {
        return false;
      }

      // Numbers go through Convert.ToSingle so whatever numeric type the parser returns becomes a
      // float; the boolean entries are cast directly.
      Dictionary<string, object> table = MiniJsonExtensions.dictionary_from_json(json_string);
      
      if (table != null)
      {
        if (validate_data(table) == false)
          return false;
        m_original_duration = System.Convert.ToSingle(table[TIMER_ORIGINAL_DURATION_KEY]);
        m_remaining_duration = System.Convert.ToSingle(table[TIMER_REMAINING_DURATION_KEY]);
        m_alert_time = System.Convert.ToSingle(table[TIMER_ALERT_TIME_KEY]);
        m_alert_has_fired = (bool)table[TIMER_ALERT_FIRED_KEY];
        TimerType = TimerType.Stopwatch;
        IsRecurring = (bool)table[TIMER_RECURRING_KEY];
        IsPausable = (bool)table[TIMER_PAUSABLE_KEY];
        // Only persistent timers are ever saved, so a loaded one is marked persistent.
        IsPersistent = true;
        return true;
      }
      else
      {
        return false;
      }
    }
    
    /// <summary>
    /// Every key is checked even after one fails; any missing key makes load reject the whole
    /// record.
    /// </summary>
    private bool validate_data(Dictionary<string, object> table)
    {
      bool success = true;
      if (table.ContainsKey(TIMER_ORIGINAL_DURATION_KEY) == false)
        success = false;
      
      if (table.ContainsKey(TIMER_REMAINING_DURATION_KEY) == false)
        success = false;
      
      if (table.ContainsKey(TIMER_ALERT_TIME_KEY) == false)
        success = false;

      if (table.ContainsKey(TIMER_ALERT_FIRED_KEY) == false)
        success = false;

      if (table.ContainsKey(TIMER_RECURRING_KEY) == false)
        success = false;

      if (table.ContainsKey(TIMER_PAUSABLE_KEY) == false)
        success = false;
      
      return success;
    }
    
    public override string ToString()
    {
      return base.ToString() + string.Format(", Alerts At {0}s remaining", m_alert_time);
    }
  }
}
