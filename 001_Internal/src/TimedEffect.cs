using System;

/// <summary>
/// A coefficient that applies until its end time; the end time and the coefficient live in
/// SaveSystem under the given key base, so a running effect survives restarts.
/// </summary>
public class TimedEffect
{
	private string m_save_key_coefficient;
	private string m_save_key_time_end;

	public TimedEffect(string save_key_base) : this(save_key_base, 1.0)
	{
	}

	public TimedEffect(string save_key_base, double coefficient)
	{
		m_save_key_coefficient = save_key_base + "Coefficient";
		m_save_key_time_end = save_key_base + "TimeEnd";
		// A saved coefficient wins over the given one, so a running effect keeps the value it
		// started with.
		if (!SaveSystem.has_key(m_save_key_coefficient, SaveKeyType.Other))
		{
			Coefficient = coefficient;
		}
	}

	public double Coefficient
	{
		get { return SaveSystem.get_double(m_save_key_coefficient, 1.0); }
		set { SaveSystem.set_double(m_save_key_coefficient, value); }
	}

	public double SecondsRemaining
	{
		get { return Math.Max(0.0, TimeEnd - Main.CurrentTime); }
	}

	public double TimeEnd
	{
		get { return SaveSystem.get_double(m_save_key_time_end, 0.0); }
		private set { SaveSystem.set_double(m_save_key_time_end, value); }
	}

	// Extends a running effect by the given seconds, or starts a new one that lasts them.
	public void add_time(double seconds)
	{
		TimeEnd = Math.Max(TimeEnd, Main.CurrentTime) + seconds;
	}

	// The value scaled by the coefficient while the effect runs at the given time; otherwise the
	// value unchanged.
	public virtual double get_coefficient(double value, double time)
	{
		if (time >= TimeEnd)
		{
			return value;
		}
		return value * Coefficient;
	}

	// Restarts the effect so it lasts exactly the given seconds from now.
	public void start(double seconds)
	{
		TimeEnd = Main.CurrentTime + seconds;
	}

	// Ends the effect now.
	public void stop()
	{
		TimeEnd = 0.0;
	}
}
