/*
 * Timer measured against Main.CurrentTime: TimeReset holds the absolute end time, and 0 means
 * cleared; subclasses choose where it is stored. start is ignored while active and add only
 * extends an active timer. Example: start(30) at time 100 sets TimeReset to 130, so at time 120
 * SecondsRemaining is 10.
 */
using System;

public abstract class CooldownBase
{
    protected CooldownBase()
    {
    }

    public abstract double TimeReset { get; protected set; }

    public bool IsActive
    {
        get
        {
            return this.SecondsRemaining > 0.0;
        }
    }

    public double SecondsRemaining
    {
        get
        {
            if (this.TimeReset <= 0.0)
            {
                return 0.0;
            }
            return Math.Max(0.0, this.TimeReset - Main.CurrentTime);
        }
    }

    public void add(double seconds)
    {
        if (!this.IsActive)
        {
            return;
        }
        this.TimeReset += seconds;
    }

    public void clear()
    {
        this.TimeReset = 0.0;
    }

    public void start(double duration)
    {
        if (this.IsActive)
        {
            return;
        }
        this.TimeReset = Main.CurrentTime + duration;
    }
}
