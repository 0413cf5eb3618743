using System;
using System.Collections.Generic;
using UnityEngine;

// Handles the life cycle of lucky events: after a cooldown a random event becomes available (early,
// on a merge, within the activation window); the player claims it, optionally doubled by a video,
// or lets it expire. Timed events then run as a saved effect until they complete.
public class LuckyEventManager : ManagerSingleton<LuckyEventManager>
{
	// PSA: Modifying these values will delete ALL of your save data.
	const string SAVE_KEY_COOLDOWN					= "LuckyEventManager::Cooldown";
	const string SAVE_KEY_EXPIRED_COUNTER			= "LuckyEventManager::ExpiredCounter";
	const string SAVE_KEY_EXPIRED_SESSION			= "LuckyEventManager::ExpiredSession";
	const string SAVE_KEY_EXPIRED_SESSION_COUNTER	= "LuckyEventManager::ExpiredSessionCounter";
	const string SAVE_KEY_TIMED_EFFECT				= "LuckyEventManager::TimedEffect";
	
	[SerializeField] LuckyEventDefinition[] m_definitions;		// Every lucky event and its values
	
	// Timings
	static Cooldown s_cooldown;
	static Coroutine s_coroutine_available;
	static Coroutine s_wait_for_complete;
	static LuckyEventTimedEffect s_timed_effect;
	
	// Events
	public static event Action<LuckyEvent> on_lucky_event_accepted_event;
	public static event Action<LuckyEvent> on_lucky_event_available_event;
	public static event Action<LuckyEventTimedEffect> on_lucky_event_complete_event;
	public static event Action<LuckyEvent> on_lucky_event_expired_event;
	
	// Properties
	public static LuckyEvent PendingLuckyEvent { get; private set; }	// The event offered to the player, until claimed or expired
	
	public static double ActiveSecondsRemaining						// How long the running timed event lasts
	{
		get { return s_timed_effect != null ? s_timed_effect.SecondsRemaining : 0.0; }
	}
	
	public static LuckyEventTimedEffect ActiveTimedEvent				// The last timed event; it runs while seconds remain
	{
		get { return s_timed_effect; }
	}
	
	public static bool IsIncentAvailable								// Flags whether the pending event can still be doubled by a video
	{
		get
		{
			if (PendingLuckyEvent == null || PendingLuckyEvent.IsDoubled) { return false; }
			string message = string.Empty;
			return IncentivizeManager.is_available(IncentType.Video, out message);
		}
	}
	
	public static bool IsUnlocked
	{
		get { return PlayerManager.Level >= PlayerLevelRequirement; }
	}
	
	public static LuckyEventType PendingLuckyEventType
	{
		get { return PendingLuckyEvent != null ? PendingLuckyEvent.LuckyEventType : LuckyEventType.Invalid; }
	}
	
	public static int PlayerLevelRequirement
	{
		get { return ABVariables.LUCKY_EVENT_LEVEL_REQUIREMENT.Value; }
	}
	
	// Persistent Properties - These values are saved in both the game's memory and disk
	public static int ExpiredCounter								// How many lucky events expired unclaimed
	{
		get { return SaveSystem.get_int(SAVE_KEY_EXPIRED_COUNTER, 0); }
		private set { SaveSystem.set_int(SAVE_KEY_EXPIRED_COUNTER, value); }
	}
	
	public static int ExpiredSessionCounter							// In how many sessions a lucky event expired
	{
		get { return SaveSystem.get_int(SAVE_KEY_EXPIRED_SESSION_COUNTER, 0); }
		private set { SaveSystem.set_int(SAVE_KEY_EXPIRED_SESSION_COUNTER, value); }
	}
	
	
	public static void setup()
	{
		add_listeners();
		
		LuckyEventDefinition[] definitions = ManagerSingleton<LuckyEventManager>.Data.m_definitions;
		for (int i = 0; i < definitions.Length; i++)
		{
			definitions[i].setup();
		}
		
		s_cooldown = new Cooldown(SAVE_KEY_COOLDOWN);
		s_timed_effect = new LuckyEventTimedEffect(SAVE_KEY_TIMED_EFFECT);
		PendingLuckyEvent = null;
	}
	
	// Replay
	public static void refresh()
	{
		start_coroutine(available_coroutine(), ref s_coroutine_available);
		wait_for_complete();
	}
	
	// Pays an instant event or starts a timed one
	public static bool claim(LuckyEvent lucky_event)
	{
		if (lucky_event == null || lucky_event != PendingLuckyEvent) { return false; }
		
		// Claiming without the offered video counts as declining it.
		if (!lucky_event.IsDoubled && IsIncentAvailable)
		{
			lucky_event.apply_incent(false);
		}
		
		if (lucky_event.IsInstant)
		{
			lucky_event.claim();
		}
		else
		{
			// The effect starts before the event is raised, so listeners recomputing profit see it.
			s_timed_effect.start(lucky_event);
			wait_for_complete();
		}
		
		PendingLuckyEvent = null;
		s_cooldown.start(get_cooldown());
		
		if (on_lucky_event_accepted_event != null)
		{ on_lucky_event_accepted_event(lucky_event); }
		return true;
	}
	
	// The pending event goes away unclaimed
	public static void expire_lucky_event()
	{
		LuckyEvent lucky_event = PendingLuckyEvent;
		if (lucky_event == null) { return; }
		
		PendingLuckyEvent = null;
		s_cooldown.start(get_cooldown());
		
		ExpiredCounter++;
		// Each session counts once, however many events expire in it.
		if (SaveSystem.get_int(SAVE_KEY_EXPIRED_SESSION, 0) != Main.Session)
		{
			SaveSystem.set_int(SAVE_KEY_EXPIRED_SESSION, Main.Session);
			ExpiredSessionCounter++;
		}
		
		if (on_lucky_event_expired_event != null)
		{ on_lucky_event_expired_event(lucky_event); }
	}
	
	// Multiplier of the lucky event rewards granted by perks
	public static double get_bonus_coefficient_value(LineageType lineage_type)
	{
		return PerkManager.get_total_value(PerkType.LuckyEventPotency, lineage_type);
	}
	
	// Multiplier of the timed lucky event durations granted by perks
	public static double get_bonus_coefficient_duration(LineageType lineage_type)
	{
		return PerkManager.get_total_value(PerkType.LuckyEventDuration, lineage_type);
	}
	
	// The running coefficient of a timed event type; 1 when that type does not run
	public static double get_coefficient(LuckyEventType lucky_event_type)
	{
		LuckyEventTimedEffect timed_effect = ActiveTimedEvent;
		if (timed_effect == null || timed_effect.SecondsRemaining <= 0.0 || timed_effect.LuckyEventType != lucky_event_type) { return 1.0; }
		return timed_effect.Coefficient;
	}
	
	// The video offered by the pending event was watched
	public static void incent_video_successful()
	{
		if (PendingLuckyEvent == null) { return; }
		PendingLuckyEvent.apply_incent(true);
	}
	
	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		s_coroutine_available = null;
		s_wait_for_complete = null;
	}
	
	
	static void add_listeners()
	{
		// Removing first keeps repeated setup calls from subscribing twice.
		remove_listeners();
		BoardManager.on_candy_merged_event += on_candy_merged_listener;
	}
	
	static void remove_listeners()
	{
		BoardManager.on_candy_merged_event -= on_candy_merged_listener;
	}
	
	// Offers a new lucky event, from the socket it appeared on, if any
	static void make_available(BoardSocket socket)
	{
		LuckyEventDefinition definition = get_definition_next();
		if (definition == null) { return; }
		
		PendingLuckyEvent = new LuckyEvent(definition, LineageManager.ActiveLineageType);
		PendingLuckyEvent.Socket = socket;
		
		if (on_lucky_event_available_event != null)
		{ on_lucky_event_available_event(PendingLuckyEvent); }
	}
	
	// Whether an event can be offered now
	static bool can_make_available()
	{
		return IsUnlocked && PendingLuckyEvent == null;
	}
	
	// A random time within the Dashboard range "min,max"
	static double get_cooldown()
	{
		string[] range = ABVariables.LUCKY_EVENT_COOLDOWN_RANGE.Value.Split(',');
		float min = 0f;
		float max = 0f;
		float.TryParse(range.value_or_default(0), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out min);
		float.TryParse(range.value_or_default(1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out max);
		return UnityEngine.Random.Range(min, Mathf.Max(min, max));
	}
	
	// The first events follow the Dashboard list, then a weighted pick
	static LuckyEventDefinition get_definition_next()
	{
		LuckyEventDefinition[] definitions = ManagerSingleton<LuckyEventManager>.Data.m_definitions;
		
		List<LuckyEventType> initial_types = StringHelper.parse_enums<LuckyEventType>(ABVariables.LUCKY_EVENT_INITIAL_LUCKY_EVENT_TYPES);
		LuckyEventType lucky_event_type = initial_types.value_or_default(Statistics.get_num_lucky_events_collected(), LuckyEventType.Invalid);
		if (lucky_event_type != LuckyEventType.Invalid)
		{
			for (int i = 0; i < definitions.Length; i++)
			{
				if (definitions[i].LuckyEventType == lucky_event_type)
				{ return definitions[i]; }
			}
		}
		
		return definitions.get_random_weighted_entry();
	}
	
	// Waits until the running timed event ends
	static void wait_for_complete()
	{
		stop_coroutine(ref s_wait_for_complete);
		if (ActiveSecondsRemaining <= 0.0) { return; }
		wait_to_call(on_wait_for_complete, ref s_wait_for_complete, ActiveSecondsRemaining);
	}
	
	static void on_wait_for_complete()
	{
		s_wait_for_complete = null;
		// Time added meanwhile keeps the effect running.
		if (ActiveSecondsRemaining > 0.0)
		{
			wait_for_complete();
			return;
		}
		
		if (on_lucky_event_complete_event != null)
		{ on_lucky_event_complete_event(s_timed_effect); }
	}
	
	// Offers an event once the cooldown is over
	static System.Collections.IEnumerator available_coroutine()
	{
		bool is_infinite = true;
		while (is_infinite)
		{
			yield return TimeHelper.get_yield(1.0);
			
			if (!can_make_available() || s_cooldown.IsActive) { continue; }
			make_available(null);
		}
		
		s_coroutine_available = null;
	}
	
	// A merge shortly before the cooldown ends brings the event out on the merged candy
	static void on_candy_merged_listener(CandyMergeData data)
	{
		if (!can_make_available()) { return; }
		if (s_cooldown.SecondsRemaining > ABVariables.LUCKY_EVENT_EARLY_ACTIVATION.Value) { return; }
		make_available(data.SocketTarget);
	}
}
