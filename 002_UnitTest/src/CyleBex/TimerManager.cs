/*
 * Keeps one static registry of timers keyed by id, and is where callers create, query, reset and
 * remove them. Each public add method converts its arguments and passes them to add_timer, which
 * checks them, builds the concrete timer and stores it. init runs once: it rebuilds persisted
 * timers from a PlayerPrefs list of id and type pairs. It also hooks the session pause and quit
 * events, which call save_data to rewrite that list and have each persistent timer save itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CyleBex;

namespace CyleBex
{
  public static class TimerManager
  {
    /// <summary>
    /// The stored value is a comma-separated list of "id~type" entries, with each type written as
    /// its integer value.
    /// </summary>
    private const string TIMER_IDS_LIST_KEY = "CurrentTimerIds";
    
    /// <summary>
    /// Shared by every method here; a timer leaves it only through cancel_timer or clear_timer.
    /// </summary>
    private static Dictionary<string, Timer> s_timers = new Dictionary<string, Timer>();
    /// <summary>
    /// Guards init so a second call neither reloads data nor subscribes the pause and quit
    /// listeners a second time.
    /// </summary>
    private static bool s_inited = false;
    
    public static void init()
    {
      if (s_inited == true) return;
      s_inited = true;
      
      load_data();
      SessionManager.OnApplicationPauseEvent += on_application_paused_listener;
      SessionManager.OnApplicationQuitEvent += on_application_quit_listener;
    }
    
    /// <summary>
    /// The target is turned into a span from now, so a date already past gives a non-positive span
    /// and add_timer returns null.
    /// </summary>
    public static TimerDate add_date_timer(string timer_id, DateTime target_date, bool persistent = true)
    {
      return add_timer(TimerType.Date, timer_id, target_date - DateTime.UtcNow, persistent: persistent) as TimerDate;
    }
    
    public static TimerStopwatch add_stopwatch_timer(string timer_id, DateTime target, TimeSpan alert_time = new TimeSpan(), bool persistent = true, bool pausable = true, bool recurring = false)
    {
      return add_timer(TimerType.Stopwatch, timer_id, target - DateTime.UtcNow, alert_time: alert_time, persistent: persistent, pausable: pausable, recurring: recurring) as TimerStopwatch;
    }
    
    public static TimerStopwatch add_stopwatch_timer(string timer_id, TimeSpan duration, TimeSpan alert_time = new TimeSpan(), bool persistent = true, bool pausable = true, bool recurring = false)
    {
      return add_timer(TimerType.Stopwatch, timer_id, duration, alert_time: alert_time, persistent: persistent, pausable: pausable, recurring: recurring) as TimerStopwatch;
    }

    /// <summary>
    /// Only the id and duration reach TimerNetwork's constructor; the pausable flag set here is not
    /// passed to it.
    /// </summary>
    public static TimerNetwork add_network_timer(string timer_id, TimeSpan duration)
    {
      return add_timer(TimerType.Network, timer_id, duration, pausable: false) as TimerNetwork;
    }
    
    /// <summary>
    /// Daily timers take no duration; add_timer skips its positive-duration check for this type
    /// only.
    /// </summary>
    public static TimerDaily add_daily_timer(string timer_id, int hour_utc, int minute_utc, bool is_network_reliant, bool recurring)
    {
      return add_timer(TimerType.Daily, timer_id, hour_utc: hour_utc, minute_utc: minute_utc, is_network_reliant: is_network_reliant, recurring: recurring) as TimerDaily;
    }
    
    /// <summary>
    /// Returns null for an empty id, for a non-positive duration on any type but Daily, and for an
    /// unknown type. Callers cast with as, so an id already held by a timer of another type makes
    /// the typed add method return null while the stored timer stays.
    /// </summary>
    private static Timer add_timer(TimerType type, string timer_id, TimeSpan duration = new TimeSpan(), TimeSpan alert_time = new TimeSpan(), bool persistent = true, bool pausable = true, bool recurring = false, int hour_utc = 0, int minute_utc = 0, bool is_network_reliant = false)
    {
      if (string.IsNullOrEmpty(timer_id) == true) return null;
      
      if (type != TimerType.Daily && duration.TotalSeconds <= 0d) return null;
      
      // A repeated id does not replace or restart the existing timer; that timer is returned in
      // its current state.
      if (s_timers.ContainsKey(timer_id)) return s_timers[timer_id];
      
      Timer timer = null;
      
      switch (type)
      {
        case TimerType.Stopwatch:
          timer = new TimerStopwatch(timer_id, duration, alert_time: alert_time, persists: persistent, pausable: pausable, recurring: recurring);
          break;
        case TimerType.Date:
          timer = new TimerDate(timer_id, duration, persists: persistent);
          break;
        case TimerType.Network:
          timer = new TimerNetwork(timer_id, duration);
          break;
        case TimerType.Daily:
          timer = new TimerDaily(timer_id, hour_utc, minute_utc, is_network_reliant, recurring);
          break;
        default:
          return null;
      }
      
      s_timers[timer.TimerID] = timer;
      
      return timer;
    }
    
    private static Timer get_timer(string timer_id)
    {
      Timer timer = null;
      if (s_timers.TryGetValue(timer_id, out timer) == true) return timer;
      
      return null;
    }
    
    /// <summary>
    /// Unknown ids give TimeSpan.Zero, so callers cannot tell a missing timer from one with zero
    /// time left.
    /// </summary>
    public static TimeSpan get_time_remaining(string timer_id)
    {
      Timer timer = get_timer(timer_id);
      if (timer != null) return s_timers[timer_id].TimeRemaining;
      
      return TimeSpan.Zero;
    }
    
    public static TimeSpan get_original_duration(string timer_id)
    {
      Timer timer = get_timer(timer_id);
      if (timer != null) return s_timers[timer_id].OriginalDuration;
      
      return TimeSpan.Zero;
    }
    
    /// <summary>
    /// An unknown id yields the current UTC time rather than a distinct marker value.
    /// </summary>
    public static DateTime get_target_date(string timer_id)
    {
      Timer timer = get_timer(timer_id);
      if (timer != null) return s_timers[timer_id].TargetDate;
      
      return DateTime.UtcNow;
    }
    
    /// <summary>
    /// Both cancel_timer and clear_timer drop the entry after calling the timer's own method; they
    /// differ only in whether cancel or clear runs.
    /// </summary>
    public static void cancel_timer(string timer_id)
    {
      Timer timer = get_timer(timer_id);
      if (timer != null)
      {
        s_timers[timer_id].cancel();
        s_timers.Remove(timer_id);
      }
    }
    
    public static void clear_timer(string timer_id)
    {
      if (s_timers.ContainsKey(timer_id) == false) return;
      
      if (get_time_remaining(timer_id).TotalSeconds > 0)
      {
      }
      
      s_timers[timer_id].clear();
      s_timers.Remove(timer_id);
    }
    
    public static void reset_timer(string timer_id)
    {
      if (s_timers.ContainsKey(timer_id) == false) return;
      
      s_timers[timer_id].reset();
    }
    
    /// <summary>
    /// Only timers that are TimerDuration instances receive the flag; any others keep running.
    /// </summary>
    public static void pause_timers(bool paused)
    {
      if (s_timers.Count > 0)
      {
        foreach (string timer_id in s_timers.Keys)
        {
          TimerDuration duration = s_timers[timer_id] as TimerDuration;
          if (duration != null)
            duration.pause_timer(paused);
        }
      }
    }
    
    /// <summary>
    /// Non-persistent timers are neither saved nor listed, so they are gone after the next load. An
    /// empty registry writes an empty list, from which load_data restores nothing.
    /// </summary>
    public static void save_data()
    {
      string ids_list = string.Empty;
      if (s_timers.Count > 0)
      {
        foreach (string timer_id in s_timers.Keys )
        {
          if (s_timers[timer_id].IsPersistent)
          {
            s_timers[timer_id].save();
            
            // For a persistent timer "chest" whose type casts to 2 this appends "chest~2,"; the
            // trailing comma is trimmed after the loop.
            ids_list += timer_id;
            ids_list += '~';
            ids_list += (int)s_timers[timer_id].TimerType;
            ids_list += ',';
          }
        }
        
        ids_list = ids_list.TrimEnd(',');
      }
      
      PlayerPrefs.SetString("TimerManager::" + TIMER_IDS_LIST_KEY, ids_list);
    }
    
    /// <summary>
    /// An entry is skipped if it lacks exactly one '~', has a type that does not parse, has an
    /// empty id, or names an id already registered. Separators are not escaped, so an id containing
    /// ',' or '~' fails the two-part check.
    /// </summary>
    private static void load_data()
    {
      string ids_list = string.Empty;
      ids_list = PlayerPrefs.GetString("TimerManager::" + TIMER_IDS_LIST_KEY, string.Empty);
      
      if (string.IsNullOrEmpty(ids_list) == false)
      {
        string[] split_timers = ids_list.Split(',');

        foreach (string id_string in split_timers)
        {
          string[] ids_array = id_string.Split('~');
          
          if (ids_array.Length != 2)
            continue;

          string timerId = ids_array[0];
          
          TimerType type;
          try
          {
            // Enum.Parse accepts the numeric text written by save_data; a number outside the named
            // values parses without error, falls to the default case and leaves timer null.
            type = (TimerType)Enum.Parse(typeof(TimerType), ids_array[1]);
          }
          catch
          {
            continue;
          }
          
          if (string.IsNullOrEmpty(timerId) == true) continue;
          
          if (s_timers.ContainsKey(timerId)) continue;

          Timer timer = null;
          switch (type)
          {
            case TimerType.Stopwatch:
              timer = TimerStopwatch.load(timerId);
              break;
            case TimerType.Date:
              timer = TimerDate.load(timerId);
              break;
            case TimerType.Network:
              timer = TimerNetwork.load(timerId);
              break;
            case TimerType.Daily:
              timer = TimerDaily.load(timerId);
              break;
            default:
              break;
          }
          
          // A null result from the type's load leaves that id out of the registry.
          if (timer != null)
            s_timers[timerId] = timer;
        }
      }
    }
    
    /// <summary>
    /// Saves on both pausing and resuming, since the flag is ignored.
    /// </summary>
    private static void on_application_paused_listener(bool paused)
    {
      save_data();
    }
    
    private static void on_application_quit_listener()
    {
      save_data();
    }
    
    [System.Diagnostics.Conditional("DEBUG")]
    public static void log_detailed_output()
    {
      if (s_timers.Count > 0)
      {
        foreach (string timerId in s_timers.Keys)
        {
        }
      }
      else
      {
      }
    }
    
    [System.Diagnostics.Conditional("DEBUG")]
    public static void log_detailed_output(string timer_id)
    {
      Timer timer = get_timer(timer_id);
      if (timer == null)
        return;
    }
  }
}
