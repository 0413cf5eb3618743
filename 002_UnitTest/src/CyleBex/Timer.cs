using System;

namespace CyleBex
{
  /// <summary>
  /// Base of the timers TimerManager keeps by id. A timer knows how long is left, how long it ran
  /// for in all and when it ends; a persistent one saves itself under keys built from its id so
  /// it can be loaded after a restart.
  /// </summary>
  public abstract class Timer
  {
    private const string TIMER_SAVE_KEY_PREFIX = "Timer::";

    public static Action<string> on_timer_reset_event;

    public string TimerID { get; protected set; }
    public TimerType TimerType { get; protected set; }
    public bool IsPersistent { get; protected set; }

    public abstract TimeSpan TimeRemaining { get; }
    public abstract TimeSpan OriginalDuration { get; }
    public abstract DateTime TargetDate { get; }

    /// <summary>
    /// Starts the timer over with its original duration.
    /// </summary>
    public abstract void reset();

    /// <summary>
    /// Deletes the timer's saved data.
    /// </summary>
    public abstract void clear();

    /// <summary>
    /// Writes the timer's state, if it is persistent.
    /// </summary>
    public abstract void save();

    /// <summary>
    /// Stops the timer for good and deletes its saved data.
    /// </summary>
    public virtual void cancel()
    {
      clear();
    }

    /// <summary>
    /// The prefix of every save key of this timer, e.g. "Timer::DailyGift".
    /// </summary>
    protected string build_save_key()
    {
      return TIMER_SAVE_KEY_PREFIX + TimerID;
    }

    public override string ToString()
    {
      return string.Format("TimerID={0}, TimerType={1}, Persistent={2}", TimerID, TimerType, IsPersistent);
    }
  }
}
