namespace CyleBex
{
  /// <summary>
  /// The kind of a timer. TimerManager saves the integer value with each persistent timer's
  /// id, so the values must not change.
  /// </summary>
  public enum TimerType
  {
    Stopwatch = 0,
    Date = 1,
    Network = 2,
    Daily = 3
  }
}
