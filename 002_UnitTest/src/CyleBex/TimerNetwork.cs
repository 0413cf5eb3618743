/*
 * Counts down against NetworkTime's projected date instead of the local clock, and persists its
 * duration, target date and finished flag under three keys. The target stays at DateTime.MaxValue
 * until a login date is known. It is then set from the projected date at construction or reset,
 * from the last confirmed date in init, or from the first successful network query. Each frame it
 * estimates the seconds since the last confirmed date and, once these cover the confirmed
 * remaining time, asks for a fresh network date. The query's success handler then checks
 * TimeRemaining and raises on_timer_finished_event once.
 */
using System;
using UnityEngine;

namespace CyleBex
{
  public class TimerNetwork : Timer
  {
    private DateTime m_target_date = DateTime.MaxValue;
    private TimeSpan m_original_duration = TimeSpan.Zero;
    private float m_internal_update_timer;
    private bool m_timer_finished;
    
    private const string TIMER_TARGET_NETWORK_DATE_KEY = "TargetNetworkDate";
    private const string TIMER_COMPLETE_KEY = "TimerComplete";
    
    /// <summary>
    /// Raised with the timer id the first time a network date confirms no time remains; reset
    /// clears the finished flag so it can be raised again.
    /// </summary>
    public static Action<string> on_timer_finished_event = null;
        
    /// <summary>
    /// Raised whenever a real target date replaces the MaxValue placeholder or reset recomputes it.
    /// </summary>
    public static Action<string, DateTime> on_timer_target_set_event;
    
    /// <summary>
    /// Used only by load, which fills the fields from storage before calling init.
    /// </summary>
    private TimerNetwork(string timer_id)
    {
      TimerID = timer_id;
    }
    
    public TimerNetwork(string timer_id, TimeSpan duration)
    {
      TimerID = timer_id;
      TimerType = TimerType.Network;
      m_original_duration = duration;
            
      if (NetworkTime.IsLoginDateSet == true)
      {
        // Once a target is set here, init sees a value other than MaxValue and keeps it.
        m_target_date = NetworkTime.ProjectedDate + duration;
        
        if (on_timer_target_set_event != null)
          on_timer_target_set_event(TimerID, m_target_date);
      }

      init();
      // Saved at once so a later load finds this timer's data even if the app stops before the
      // next save.
      save();
    }
        
    public override TimeSpan TimeRemaining
    {
      get
      {
        // While the target is still MaxValue this is a very large positive span, so the timer
        // cannot count as finished before a network date arrives.
        return m_target_date - NetworkTime.ProjectedDate;
      }
    }
    
    public override TimeSpan OriginalDuration
    {
      get
      {
        return m_original_duration;
      }
    }
    
    public override DateTime TargetDate
    {
      get
      {
        return m_target_date;
      }
    }
    
    public static TimerNetwork load(string timer_id)
    {
      TimerNetwork timer = new TimerNetwork(timer_id);
      if (timer.load_timer() == true)
      {
        timer.init();
        return timer;
      }
      
      return null;
    }
    
    private void init()
    {
      IsPersistent = true;
      UnityEventManager.Instance.on_unity_update_event += on_unity_update_listener;
      NetworkTime.on_date_query_success_event += on_network_date_update_listener;
      
      // For a loaded timer the stored target is kept; a stored MaxValue, saved before login, is
      // replaced here using the last confirmed date.
      if (NetworkTime.IsLoginDateSet == true)
      {
        if (m_target_date == DateTime.MaxValue)
        {
          m_target_date = NetworkTime.LastConfirmedDate + OriginalDuration;
          
          if (on_timer_target_set_event != null)
            on_timer_target_set_event(TimerID, m_target_date);
        }
      }
      else
      {
        // Without a login date nothing can be computed yet; the result arrives through
        // on_network_date_update_listener.
        NetworkTime.update_network_date();
      }
    }
    
    public override void reset()
    {
      if (NetworkTime.IsLoginDateSet == true)
      {
        m_target_date = NetworkTime.ProjectedDate + OriginalDuration;
        
        if (on_timer_target_set_event != null)
          on_timer_target_set_event(TimerID, m_target_date);
      }
      else
      {
        //This can't get set until we have a proper initial NetworkTime
        m_target_date = DateTime.MaxValue;
      }
      
      m_timer_finished = false;

      if (Timer.on_timer_reset_event != null)
        Timer.on_timer_reset_event(TimerID);
    }
    
    public override void clear()
    {
      TimeSaver.delete_data(build_save_key() + ":OriginalDuration");
      TimeSaver.delete_data(build_save_key() + ":" + TIMER_TARGET_NETWORK_DATE_KEY);
      
      UnityEventManager.Instance.on_unity_update_event -= on_unity_update_listener;
      NetworkTime.on_date_query_success_event -= on_network_date_update_listener;
    }
    
    private void on_network_date_update_listener(DateTime new_date)
    {
      // A confirmed date restarts the frame estimate, so the update listener can ask again later
      // if time still remains.
      m_internal_update_timer = 0f;

      if (m_target_date == DateTime.MaxValue)
      {
        m_target_date = new_date + OriginalDuration;
        
        if (on_timer_target_set_event != null)
          on_timer_target_set_event(TimerID, m_target_date);
      }
      
      if (m_timer_finished == false)
      {
        if (TimeRemaining.TotalSeconds <= 0d)
        {
          m_timer_finished = true;

          if (on_timer_finished_event != null)
            on_timer_finished_event(TimerID);
        }
      }
    }
    
    /// <summary>
    /// Takes the time since the last confirmed date. When that time reaches the seconds remaining
    /// from that date, it asks for a fresh network date so the finish can be confirmed.
    /// </summary>
    private void on_unity_update_listener(float delta_time)
    {
      if (NetworkTime.IsLoginDateSet == true)
      {
        if (m_timer_finished == false)
        {
          // Example: a target 300 s after the last confirmed date gives 300. When Time.time is 300
          // s past that confirmation, a date is requested. The estimate then stays at 300, so no
          // further requests are made until the query succeeds.
          double confirmed_remaining = (m_target_date - NetworkTime.LastConfirmedDate).TotalSeconds;

          if (m_internal_update_timer < confirmed_remaining)
          {
            m_internal_update_timer = Time.time - NetworkTime.TimeOfLastConfirmedDate;

            if (confirmed_remaining <= m_internal_update_timer )
              NetworkTime.update_network_date();
          }
        }
      }
    }
    
    public override void save()
    {
      save_data();
    }
    
    private void save_data()
    {
      TimeSaver.save_time_span(build_save_key() + ":OriginalDuration", m_original_duration);
      TimeSaver.save_date(build_save_key() + ":" + TIMER_TARGET_NETWORK_DATE_KEY, m_target_date);
      PlayerPrefs.SetInt(build_save_key() + ":" + TIMER_COMPLETE_KEY, ((m_timer_finished == true) ? (1) : (0)));
    }
    
    /// <summary>
    /// Fails when the duration is zero or the target date is missing, so load returns null. The
    /// finished flag is restored, so a completed timer does not fire again.
    /// </summary>
    private bool load_timer()
    {
      m_original_duration = TimeSaver.load_time_span(build_save_key() + ":OriginalDuration", TimeSpan.Zero);
      m_target_date = TimeSaver.load_date(build_save_key() + ":" + TIMER_TARGET_NETWORK_DATE_KEY, default(DateTime));
      m_timer_finished = PlayerPrefs.GetInt(build_save_key() + ":" + TIMER_COMPLETE_KEY, 0) == 1;

      // Set here because the private constructor used by load does not set the type.
      TimerType = TimerType.Network;
      
      if (m_original_duration == TimeSpan.Zero || m_target_date == default(DateTime))
        return false;
      else
        return true;
    }
    
    public override string ToString()
    {
      return base.ToString() + string.Format(", CurrentTargetDate{0}, OriginalDuration={1}s, RemainingDuration={2}s", m_target_date.ToString(), m_original_duration.TotalSeconds, TimeRemaining.TotalSeconds);
    }
  }
}
