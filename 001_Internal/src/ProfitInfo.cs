using System;

/// <summary>
/// Per-lineage profit figures that HabitatManager updates each tick. The maximum rates and the time
/// of the last tick are saved, so a new session measures its first tick from the last one played.
/// </summary>
public class ProfitInfo
{
	private const string SAVE_KEY_BASE = "ProfitInfo::";

	private string m_save_key_max_profit_per_second;
	private string m_save_key_max_profit_per_second_no_timed_bonus;
	private string m_save_key_previous_tick_time;

	public ProfitInfo(LineageType lineage_type)
	{
		LineageType = lineage_type;
		string lineage_string = EnumCache.LINEAGE_TYPE[lineage_type];
		m_save_key_max_profit_per_second = SAVE_KEY_BASE + "MaxProfitPerSecond" + lineage_string;
		m_save_key_max_profit_per_second_no_timed_bonus = SAVE_KEY_BASE + "MaxProfitPerSecondNoTimedBonus" + lineage_string;
		m_save_key_previous_tick_time = SAVE_KEY_BASE + "PreviousTickTime" + lineage_string;
		// A new session starts as a first tick, paused since the last tick played.
		IsFirstTick = true;
		TimePaused = PreviousTickTime;
	}

	public bool IsFirstTick { get; set; }

	public LineageType LineageType { get; private set; }

	public double MaxProfitPerSecond
	{
		get { return SaveSystem.get_double(m_save_key_max_profit_per_second, 0.0); }
		set { SaveSystem.set_double(m_save_key_max_profit_per_second, value); }
	}

	public double MaxProfitPerSecondNoTimedBonus
	{
		get { return SaveSystem.get_double(m_save_key_max_profit_per_second_no_timed_bonus, 0.0); }
		set { SaveSystem.set_double(m_save_key_max_profit_per_second_no_timed_bonus, value); }
	}

	public double OfflineProfit { get; set; }

	public double PreviousTickBalance { get; set; }

	public double PreviousTickProfitPerSecond { get; set; }

	public double PreviousTickTime
	{
		get { return SaveSystem.get_double(m_save_key_previous_tick_time, 0.0); }
		set { SaveSystem.set_double(m_save_key_previous_tick_time, value); }
	}

	public double ProfitPerSecond { get; set; }

	public double ProfitPerSecondNoTimedBonus { get; set; }

	public double TimeEventSent { get; set; }

	public double TimePaused { get; set; }
}
