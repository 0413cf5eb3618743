using System;

namespace CyleBex
{
  /// <summary>
  /// Base of the timers that count a duration down themselves, in float seconds, and so can be
  /// paused (if pausable) and can start over when they end (if recurring).
  /// </summary>
  public abstract class TimerDuration : Timer
  {
    protected const string TIMER_ORIGINAL_DURATION_KEY = "OriginalDuration";
    protected const string TIMER_REMAINING_DURATION_KEY = "RemainingDuration";
    protected const string TIMER_RECURRING_KEY = "Recurring";
    protected const string TIMER_PAUSABLE_KEY = "Pausable";

    protected float m_original_duration;
    protected float m_remaining_duration;

    public bool IsRecurring { get; protected set; }
    public bool IsPausable { get; protected set; }
    public bool Paused { get; private set; }

    /// <summary>
    /// A timer that is not pausable ignores this and keeps counting.
    /// </summary>
    public void pause_timer(bool paused)
    {
      if (IsPausable == true)
        Paused = paused;
    }

    public override TimeSpan TimeRemaining
    {
      get { return TimeSpan.FromSeconds(Math.Max(0f, m_remaining_duration)); }
    }

    public override TimeSpan OriginalDuration
    {
      get { return TimeSpan.FromSeconds(m_original_duration); }
    }

    /// <summary>
    /// Where the count would end if it ran on from now without pausing.
    /// </summary>
    public override DateTime TargetDate
    {
      get { return DateTime.UtcNow + TimeRemaining; }
    }

    /// <summary>
    /// A cancelled timer sits at zero, so it never reaches its end.
    /// </summary>
    public override void cancel()
    {
      m_remaining_duration = 0;
      base.cancel();
    }

    public override string ToString()
    {
      return base.ToString() + string.Format(", OriginalDuration={0}s, RemainingDuration={1}s, Recurring={2}, Pausable={3}, Paused={4}", m_original_duration, m_remaining_duration, IsRecurring, IsPausable, Paused);
    }
  }
}
