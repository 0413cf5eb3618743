/*
 * Persistent cooldown whose start() draws a duration with the float Random.Range over [RangeMin,
 * RangeMax], both ends included. Unlike start(duration), it does not check IsActive, so it
 * restarts a running timer.
 */
using System;
using UnityEngine;

public class CooldownRandom : Cooldown
{
    public CooldownRandom(string save_key_time_reset, float range_min, float range_max) : base(save_key_time_reset)
    {
        this.RangeMin = range_min;
        this.RangeMax = range_max;
    }

    public float RangeMin { get; private set; }

    public float RangeMax { get; private set; }

    public void start()
    {
        float num = UnityEngine.Random.Range(this.RangeMin, this.RangeMax);
        this.TimeReset = Main.CurrentTime + (double)num;
    }
}
