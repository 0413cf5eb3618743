using System;

/// <summary>
/// The running effect of an accepted timed lucky event (profit per animal, merge combo XP). Its type,
/// lineage and doubling are saved beside the end time and coefficient, so it survives restarts.
/// </summary>
public class LuckyEventTimedEffect : TimedEffect
{
	private string m_save_key_is_doubled;
	private string m_save_key_lineage_type;
	private string m_save_key_lucky_event_type;

	public LuckyEventTimedEffect(string save_key_base) : base(save_key_base)
	{
		m_save_key_is_doubled = save_key_base + "IsDoubled";
		m_save_key_lineage_type = save_key_base + "LineageType";
		m_save_key_lucky_event_type = save_key_base + "LuckyEventType";
	}

	public bool IsDoubled
	{
		get { return SaveSystem.get_bool(m_save_key_is_doubled, false); }
		private set { SaveSystem.set_bool(m_save_key_is_doubled, value); }
	}

	public LineageType LineageType
	{
		get { return SaveSystem.get_enum(m_save_key_lineage_type, LineageType.Invalid); }
		private set { SaveSystem.set_enum(m_save_key_lineage_type, value); }
	}

	public LuckyEventType LuckyEventType
	{
		get { return SaveSystem.get_enum(m_save_key_lucky_event_type, LuckyEventType.Invalid); }
		private set { SaveSystem.set_enum(m_save_key_lucky_event_type, value); }
	}

	// Takes over the accepted event: its amount becomes the coefficient for its duration.
	public void start(LuckyEvent lucky_event)
	{
		LuckyEventType = lucky_event.LuckyEventType;
		LineageType = lucky_event.LineageType;
		IsDoubled = lucky_event.IsDoubled;
		Coefficient = lucky_event.Amount;
		start(lucky_event.Duration);
	}
}
