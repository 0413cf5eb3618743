/*
 * Decides which festival, if any, runs for this player and tracks its timed phases. setup tries a
 * habitat festival first, built from the ABVariables habitat entries and the unlocked habitats,
 * and falls back to a seasonal one with configured dates. Whichever is chosen leaves its four
 * boundary dates in static fields, and stale saved progress is wiped before the manager subscribes
 * to game events. update_state maps the current date onto Invalid, Preview, Active or Concluding,
 * schedules itself to run again when the phase runs out, and raises
 * on_festival_state_changed_event when the visible state changes. Counters, video limits and
 * habitat completion flags persist through SaveSystem keys, and count_unclaimed_rewards feeds the
 * Concluding phase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FestivalManager : ManagerSingleton<FestivalManager>
{
	public const FestivalType DEFAULT_FESTIVAL_TYPE = FestivalType.Easter;
	/// <summary>
	/// Seasonal festivals are withheld below this player level; setup skips all festivals before
	/// this session number.
	/// </summary>
	public const Int32 PLAYER_LEVEL_REQUIREMENT = 9;
	public const Int32 SESSION_REQUIREMENT = 2;

	/// <summary>
	/// The {0} in these two formats is filled with the festival type's cached name, so each
	/// festival type keeps its own cached date and completion flag.
	/// </summary>
	private const String SAVE_KEY_DATE_CACHED = "FestivalManager::DateCached{0}";
	private const String SAVE_KEY_HABITAT_COMPLETE = "FestivalManager::HabitatComplete{0}";
	private const String SAVE_KEY_HABITAT_DATE_AVAILABLE = "FestivalManager::HabitatDateAvailable";
	private const String SAVE_KEY_NUM_OBJECTIVES_COMPLETE = "FestivalManager::NumObjectivesComplete";
	private const String SAVE_KEY_NUM_VIDEOS = "FestivalManager::NumVideos";
	private const String SAVE_KEY_SEASONAL_AVAILABLE = "FestivalManager::SeasonalViewed";
	private const String SAVE_KEY_TIME_VIDEO_RESET = "FestivalManager::TimeVideoReset";

	private const Int32 VIDEO_LIMIT = 5;
	/// <summary>
	/// Random.Range with integer bounds excludes the maximum, so incent_video_successful pays
	/// between 100 and 149 inclusive.
	/// </summary>
	private const Int32 VIDEO_REWARD_MIN = 100;
	private const Int32 VIDEO_REWARD_MAX = 150;

	public static FestivalType ActiveFestivalType { get; private set; }
	public static Int32 NumUnclaimedRewards { get; private set; }
	public static Boolean IsAssetBundleOnDisk { get; private set; }

	public static CurrencyType ActiveCurrencyType { get { return EnumHelper.get_currency_type(ActiveFestivalType); } }
	public static RewardSource ActiveRewardSource { get { return EnumHelper.get_reward_source(ActiveFestivalType); } }
	public static DateTime DateActive { get { return s_date_active; } }

	public static DateTime DateHabitatAvailable { get { return SaveSystem.get_date(SAVE_KEY_HABITAT_DATE_AVAILABLE, TimeHelper.DEFAULT_DATE); } private set { SaveSystem.set_date(SAVE_KEY_HABITAT_DATE_AVAILABLE, value); } }
	/// <summary>
	/// Even while s_feature_state holds a live phase, callers see Invalid until a festival is
	/// chosen and its asset bundle is on disk.
	/// </summary>
	public static FeatureState FeatureState { get { return ((ActiveFestivalType == FestivalType.Invalid) || (IsAssetBundleOnDisk == false)) ? FeatureState.Invalid : s_feature_state; } }
	public static Boolean IsAvailable { get { return (FeatureState != FeatureState.Invalid); } }
	/// <summary>
	/// Reading this has a side effect: once the saved reset time has passed, the watched count
	/// drops to 0 and the reset time moves to Main.Midnight before the limit is checked.
	/// </summary>
	public static Boolean IsIncentAvailable { get { if (TimeVideoReset < Main.CurrentTime) { NumVideosWatched = 0; TimeVideoReset = Main.Midnight; } return ((FeatureState == FeatureState.Active) && (NumVideosWatched < VIDEO_LIMIT) && IncentivizeManager.IsVideoAvailable); } }
	public static Boolean IsHabitatFestivalAvailable
	{
		get
		{
			// Once seasonal availability is latched, habitat festivals are never offered again.
			if (IsSeasonalFestivalAvailable == true)
				return false;
			else if (s_habitat_final_festival_type == FestivalType.Invalid)
				return false;

			// s_save_key_habitat_final and s_habitat_final_festival_type are set by
			// get_habitat_definition, which must run before this getter means anything.
			if (SaveSystem.get_bool(s_save_key_habitat_final) == true)
			{
				// Completing the final habitat festival permanently switches the player over to
				// seasonal festivals.
				IsSeasonalFestivalAvailable = true;
				return false;
			}
			else
				return true;
		}
	}
	public static Boolean IsSeasonalFestivalAvailable
	{
		get { return SaveSystem.get_bool(SAVE_KEY_SEASONAL_AVAILABLE); }
		private set { SaveSystem.set_bool(SAVE_KEY_SEASONAL_AVAILABLE, value); }
	}
	/// <summary>
	/// True only in the gap where a festival and phase were chosen but its bundle is not yet on
	/// disk.
	/// </summary>
	public static Boolean IsWaitingForAssetBundle { get { return ((IsAssetBundleOnDisk == true) ? false : ((ActiveFestivalType != FestivalType.Invalid) && (s_feature_state != FeatureState.Invalid))); } }

	public static Int32 NumObjectivesComplete { get { return SaveSystem.get_int(SAVE_KEY_NUM_OBJECTIVES_COMPLETE); } private set { SaveSystem.set_int(SAVE_KEY_NUM_OBJECTIVES_COMPLETE, value); } }
	public static Int32 NumVideosWatched { get { return SaveSystem.get_int(SAVE_KEY_NUM_VIDEOS); } private set { SaveSystem.set_int(SAVE_KEY_NUM_VIDEOS, value); } }

	/// <summary>
	/// Counts down to the boundary that ends the current phase. For example, during Active it
	/// targets s_date_concluding. For Invalid the target stays TimeHelper.DEFAULT_DATE. A target
	/// already in the past yields 0.
	/// </summary>
	public static Double SecondsRemaining
	{
		get
		{
			DateTime target = TimeHelper.DEFAULT_DATE;

			switch (FeatureState)
			{
				case FeatureState.Preview: target = s_date_active; break;
				case FeatureState.Active: target = s_date_concluding; break;
				case FeatureState.Concluding: target = s_date_end; break;
			}
			return (target < Main.Date) ? 0.0 : (target - Main.Date).TotalSeconds;
		}
	}

	/// <summary>
	/// When the video view limit resets
	/// </summary>
	public static Double TimeVideoReset { get { return SaveSystem.get_double(SAVE_KEY_TIME_VIDEO_RESET); } private set { SaveSystem.set_double(SAVE_KEY_TIME_VIDEO_RESET, value); } }

	/// <summary>
	/// The key is per festival type and is only assigned in setup after a definition is found.
	/// </summary>
	private static DateTime DateCached { get { return SaveSystem.get_date(s_save_key_date_cached, TimeHelper.DEFAULT_DATE); } set { SaveSystem.set_date(s_save_key_date_cached, value); } }

	public static event System.Action<Boolean> on_festival_reward_available_event = null;
	public static event System.Action on_festival_state_changed_event = null;

	[SerializeField]
	FestivalDefinition[] m_definitions = null;

	/// <summary>
	/// Lazily filled by get_resource_id and emptied by clear_data, so decorations are looked up
	/// once per festival.
	/// </summary>
	static Dictionary<DecorationType, ResourceID> s_decorations = new Dictionary<DecorationType, ResourceID>(new EnumEqualityComparer<DecorationType>());

	static FestivalDefinition s_definition = null;
	static FeatureState s_feature_state = FeatureState.Invalid;
	static FeatureState s_feature_state_previous = FeatureState.Invalid;

	static FestivalType s_habitat_final_festival_type = FestivalType.Invalid;
	/// <summary>
	/// The four phase boundaries, written by get_habitat_definition or get_seasonal_definition;
	/// update_state requires them in ascending order.
	/// </summary>
	static DateTime s_date_preview;
	static DateTime s_date_active;
	static DateTime s_date_concluding;
	static DateTime s_date_end;

	/// <summary>
	/// Handle for the pending update_state call; cleared when coroutines stop so it never names a
	/// stopped coroutine.
	/// </summary>
	static Coroutine s_wait_to_update_state = null;

	static String s_save_key_date_cached = null;
	static String s_save_key_habitat_final = null;

	public static void setup()
	{
		s_feature_state = FeatureState.Invalid;
		ActiveFestivalType = FestivalType.Invalid;

		// ActiveFestivalType is still Invalid here; update_state repeats this check once the real
		// type is set.
		check_asset_bundle();

		// Before the second session, or with no Earth animals unlocked, the state stays Invalid
		// and no listeners are added.
		if (Main.Session < SESSION_REQUIREMENT || Statistics.get_num_animals_unlocked(LineageType.Earth) == 0)
			return;

		// The seasonal lookup only runs when no habitat festival qualifies.
		FestivalDefinition definition = (get_habitat_definition() ?? get_seasonal_definition());
		FestivalType festival_type = (definition != null) ? definition.FestivalType : FestivalType.Invalid;

		if (definition == null)
			return;
		else
			s_save_key_date_cached = String.Format(SAVE_KEY_DATE_CACHED, EnumCache.FESTIVAL_TYPE[festival_type]);

		// A cached date older than this run's active date means the saved progress belongs to an
		// earlier run. clear_data wipes counters, currency and objective claims, then the new date
		// is stamped. This must precede the assignments below, because clear_data resets
		// ActiveFestivalType and s_definition.
		if (DateCached < s_date_active)
		{
			clear_data(festival_type);
			DateCached = s_date_active;
		}

		ActiveFestivalType = festival_type;
		s_definition = definition;
		s_definition.setup();

		// From here, bundle loads and unpausing rerun update_state, while festival currency
		// changes and festival reward claims recount rewards.
		add_listeners();
		update_state();
		// update_state above reads NumUnclaimedRewards while it still holds its previous value;
		// the fresh count only affects the next update.
		count_unclaimed_rewards();
	}

	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		s_wait_to_update_state = null;
	}

	/// <summary>
	/// Walks the habitat entries from last to first and returns the festival type of the first
	/// well-formed entry whose second field names a known definition. Empty fields are dropped
	/// before the four-field check.
	/// </summary>
	private static FestivalType get_habitat_final_festival_type()
	{
		for (Int32 i = ABVariables.FESTIVAL_HABITAT_PARAMS.Length - 1; i >= 0; --i)
		{
			String[] habitat_params = ABVariables.FESTIVAL_HABITAT_PARAMS[i].Value.Split(new Char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

			if (habitat_params.Length != 4)
				continue;

			FestivalDefinition definition = ManagerSingleton<FestivalManager>.Data.m_definitions.find(x => (x.UniqueID == habitat_params[1]));

			if (definition != null)
				return definition.FestivalType;
		}

		return FestivalType.Invalid;
	}

	static FestivalDefinition get_habitat_definition()
	{
		// The final habitat type is taken from the last well-formed habitat entry; the is_habitat
		// check below falls back to Invalid when that entry is not a habitat festival.
		s_habitat_final_festival_type = get_habitat_final_festival_type();

		if (EnumHelper.is_habitat(s_habitat_final_festival_type) == false)
			s_habitat_final_festival_type = FestivalType.Invalid;

		// Completion flag of the final habitat festival, read by IsHabitatFestivalAvailable.
		s_save_key_habitat_final = String.Format(SAVE_KEY_HABITAT_COMPLETE, EnumCache.FESTIVAL_TYPE[s_habitat_final_festival_type]);

		//Don't check the habitat festivals if a seasonal festival has been viewed
		for (Int32 i = 1; i < EnumList.FESTIVAL_TYPE.Length; ++i)
		{
			FestivalType festival_type = EnumList.FESTIVAL_TYPE[i];
			CurrencyType currency_type = EnumHelper.get_currency_type(festival_type);

			if (EnumHelper.is_seasonal(festival_type) == true && Statistics.get_max_amount(currency_type) > 0)
			{
				IsSeasonalFestivalAvailable = true;
				return null;
			}
		}

		if (IsHabitatFestivalAvailable == false)
			return null;
		else if (DateHabitatAvailable > Main.Date) //If date isn't yet set, it'll be default and so will skip here
			return null;

		HabitatType habitat_type = HabitatType.Invalid;
		FestivalDefinition definition = null;
		Double seconds_preview = 0; //The amount of time in between now and the festival's active time
		Double seconds_active = 0; //The amount of time in the event's active period

		// Entries are tried in order and each usable one is judged. If no start date has been
		// saved yet, the entry is taken. If its end is still ahead, it is taken too. Otherwise it
		// is marked complete and the next entry is tried.
		for (Int32 i = 0; i < ABVariables.FESTIVAL_HABITAT_PARAMS.Length; ++i)
		{
			habitat_type = HabitatType.Invalid;
			definition = null;
			seconds_preview = 0;
			seconds_active = 0;

			// Fields used below: habitat name, definition UniqueID, then two second counts parsed
			// as doubles.
			String[] habitat_params = ABVariables.FESTIVAL_HABITAT_PARAMS[i].Value.Split(new Char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

			if (habitat_params.Length != 4)
				continue;

			habitat_type = EnumHelper.get_habitat_type(habitat_params[0]);

			if (habitat_type == HabitatType.Invalid || HabitatManager.is_unlocked(habitat_type) == false)
				continue;

			definition = ManagerSingleton<FestivalManager>.Data.m_definitions.find(x => (x.UniqueID == habitat_params[1]));

			if (definition == null || EnumHelper.is_habitat(definition.FestivalType) == false)
				continue;

			String save_key_festival_complete = String.Format(SAVE_KEY_HABITAT_COMPLETE, EnumCache.FESTIVAL_TYPE[definition.FestivalType]);

			if (SaveSystem.get_bool(save_key_festival_complete) == true)
				continue;
			else if (Double.TryParse(habitat_params[2], out seconds_preview) == false || Double.TryParse(habitat_params[3], out seconds_active) == false)
				continue;
			else if (DateHabitatAvailable == TimeHelper.DEFAULT_DATE)
				break;

			// Example: a saved start plus 86400 and 604800 seconds ends 8 days later; if now is
			// past that, the flag below is set and the loop moves on.
			DateTime festival_end = DateHabitatAvailable.AddSeconds(seconds_preview).AddSeconds(seconds_active);

			if (festival_end == TimeHelper.DEFAULT_DATE)
				continue;
			else if (festival_end > Main.Date)
				break;

			SaveSystem.set_bool(save_key_festival_complete, true);
		}

		// The locals left over from the last iteration decide the result, so an entry skipped
		// before its durations parsed yields null.
		if (habitat_type == HabitatType.Invalid || definition == null || seconds_preview <= 0 || seconds_active <= 0)
			return null;

		// The first time a habitat festival is picked, its start is persisted as now, keeping
		// later sessions on the same schedule.
		if (DateHabitatAvailable == TimeHelper.DEFAULT_DATE)
			DateHabitatAvailable = Main.Date;

		// Preview spans from install to the start. Concluding is the start plus the first
		// duration, and the end adds the second.
		s_date_preview = Main.InstallDate;
		s_date_active = DateHabitatAvailable;
		s_date_concluding = s_date_active.AddSeconds(seconds_preview);
		s_date_end = s_date_concluding.AddSeconds(seconds_active);

		if (TimeHelper.is_consecutive(s_date_preview, s_date_active, s_date_concluding, s_date_end) == false)
			return null;

		return definition;
	}

	static FestivalDefinition get_seasonal_definition()
	{
		//Can't be both
		if (EnumHelper.is_habitat(ActiveFestivalType) == true)
			return null;
		//Don't enable until the player reaches the required level
		else if (PlayerManager.Level < PLAYER_LEVEL_REQUIREMENT)
			return null;

		// The seasonal dates and festival type come straight from ABVariables and are rejected
		// unless TimeHelper.is_consecutive accepts them.
		s_date_preview = TimeHelper.get_date(ABVariables.FESTIVAL_DATE_PREVIEW);
		s_date_active = TimeHelper.get_date(ABVariables.FESTIVAL_DATE_ACTIVE);
		s_date_concluding = TimeHelper.get_date(ABVariables.FESTIVAL_DATE_CONCLUDING);
		s_date_end = TimeHelper.get_date(ABVariables.FESTIVAL_DATE_END);

		if (TimeHelper.is_consecutive(s_date_preview, s_date_active, s_date_concluding, s_date_end) == false)
			return null;

		FestivalType festival_type = EnumHelper.get_festival_type(ABVariables.FESTIVAL_TYPE.Value);
		FestivalDefinition definition = ManagerSingleton<FestivalManager>.Data.m_definitions.find(x => (x.FestivalType == festival_type));

		return definition;
	}

	public static void check_asset_bundle()
	{
		// The bundle type depends on ActiveFestivalType, so the result changes once a festival is
		// chosen.
		IsAssetBundleOnDisk = AssetBundleManager.is_available_on_disk(EnumHelper.get_asset_bundle_type(ActiveFestivalType));
	}

	public static FestivalObjective[] get_objectives()
	{
		// An empty array when no festival is set lets callers loop without a null check.
		return (s_definition != null) ? s_definition.Objectives : new FestivalObjective[0];
	}

	public static RewardCurrency incent_video_successful()
	{
		// Nothing here checks IsIncentAvailable, so the caller is expected to gate on it; this
		// count is what that limit compares against.
		++NumVideosWatched;

		Double reward = UnityEngine.Random.Range((Int32)VIDEO_REWARD_MIN, (Int32)VIDEO_REWARD_MAX);
		return new RewardCurrency(ActiveCurrencyType, reward, RewardSource.VideoFestival, TierType.Bronze, false);
	}

	public static CurrencyDelta get_currency_festival(RewardBase reward)
	{
		// Festival currency is only granted during the Active phase.
		return ((FeatureState == FeatureState.Active) && (s_definition != null) && (reward != null)) ? s_definition.get_reward_currency(reward) : null;
	}

	/// <summary>
	/// objective_index packs an objective index plus a sub index over ten. For sub j=2 of objective
	/// 1 it returns that sub's goal with index 1.2. For an objective's own reward it sums every sub
	/// goal: subs of 100, 200 and 300 in objective 1 give 600 with index 1.3. With no match it
	/// returns 0 and leaves the index at -1.
	/// </summary>
	public static Double get_currency_festival_required(RewardBase reward, out Single objective_index)
	{
		Double result = 0.0;

		objective_index = -1f;

		//We need to see how much currency we need to obtain to claim this reward
		var objectives = get_objectives();

		for (Int32 i = 0; i < objectives.Length; ++i)
		{
			var objective = objectives[i];
			var sub_objectives = objective.SubObjectives;

			for (Int32 j = 0; j < sub_objectives.Length; ++j)
			{
				var sub_objective = sub_objectives[j];

				//This is our reward, just set the currency needed to complete
				if (reward == sub_objective.Reward)
				{
					objective_index = i + (j / 10f);
					result = sub_objective.Goal;
					break;
				}
				//This is the objective's reward so always add the values
				else if (reward == objective.Reward)
				{
					result += sub_objective.Goal;
					objective_index = i + (sub_objectives.Length / 10f);
				}
			}

			// The search stops at the first objective that produced a match.
			if (objective_index != -1f)
				break;
		}

		return result;
	}

	public static ResourceID get_resource_id(DecorationType decoration_type)
	{
		// IsAvailable can only be true after update_state saw a non-null s_definition, so the
		// lookup below has a definition.
		if (IsAvailable == false)
			return null;

		ResourceID resource_id = null;

		if (s_decorations.TryGetValue(decoration_type, out resource_id) == false)
		{
			resource_id = s_definition.get_resource_id(decoration_type);
			s_decorations[decoration_type] = resource_id;
		}

		return resource_id;
	}

	/// <summary>
	/// Returns the distance to the boundary that opens a state, never negative, with Invalid mapped
	/// to the end date. Asking for Active 30 seconds before or after the active date both give 30.
	/// </summary>
	public static Double get_seconds_until_state(FeatureState feature_state)
	{
		DateTime time = TimeHelper.DEFAULT_DATE;

		switch (feature_state)
		{
			case FeatureState.Preview: time = s_date_preview; break;
			case FeatureState.Active: time = s_date_active; break;
			case FeatureState.Concluding: time = s_date_concluding; break;
			case FeatureState.Invalid: time = s_date_end; break;
		}
		return (time < Main.Date) ? (Main.Date - time).TotalSeconds : (time - Main.Date).TotalSeconds;
	}

	static void clear_data(FestivalType festival_type, Boolean is_silent = false)
	{
		s_definition = null;
		s_decorations.Clear();

		s_feature_state = FeatureState.Invalid;
		s_feature_state_previous = FeatureState.Invalid;

		ActiveFestivalType = FestivalType.Invalid;

		// Wipes both in-memory and saved festival progress and removes the festival's currency
		// from the player.
		NumObjectivesComplete = 0;

		CurrencyManager.remove_all(EnumHelper.get_currency_type(festival_type), EnumHelper.get_currency_source(festival_type));

		SaveSystem.delete_key(SAVE_KEY_NUM_OBJECTIVES_COMPLETE, SaveKeyType.Other);
		SaveSystem.delete_key(SAVE_KEY_NUM_VIDEOS, SaveKeyType.Other);
		SaveSystem.delete_key(SAVE_KEY_TIME_VIDEO_RESET, SaveKeyType.Other);

		//Clear any previous objectives which may have been saved
		FestivalDefinition definition = ManagerSingleton<FestivalManager>.Data.m_definitions.find(x => (x.FestivalType == festival_type));

		if (definition != null)
			definition.clear_data();

		// With the default is_silent, as setup uses, listeners are told the festival was cleared.
		if (is_silent == true)
			return;

		//We cleared a festival, send an event to update any listening UI
		if (on_festival_state_changed_event != null)
			on_festival_state_changed_event();
	}

	static void count_unclaimed_rewards()
	{
		if (s_definition == null)
		{
			NumUnclaimedRewards = 0;
			return;
		}

		Int32 rewards = 0;
		Int32 completes = 0;
		Boolean is_master_reward_ready = false;

		foreach (var objective in s_definition.Objectives)
		{
			rewards += objective.count_unclaimed_rewards();

			if (objective.IsRewardReady == true)
				is_master_reward_ready = true;
		}

		// The event fires only when the count rises: going from 2 to 3 fires, from 3 to 2 does
		// not. The flag tells whether any objective's own reward is ready.
		Int32 reward_delta = (rewards - NumUnclaimedRewards);

		NumUnclaimedRewards = rewards;
		NumObjectivesComplete = completes;

		if (reward_delta <= 0)
			return;

		if (on_festival_reward_available_event != null)
			on_festival_reward_available_event(is_master_reward_ready);
	}

	static void on_wait_to_update_state()
	{
		// Clearing the handle first lets update_state schedule a fresh wait.
		s_wait_to_update_state = null;
		update_state();
	}

	/// <summary>
	/// Does work only when the visible state reads Invalid for a habitat festival whose end date
	/// was set. The first time, it marks the festival complete and opens the next habitat slot one
	/// week later.
	/// </summary>
	static void update_habitat_festival()
	{
		//Check if this is a habitat festival
		if (EnumHelper.is_habitat(ActiveFestivalType) == false)
			return;
		else if (FeatureState != FeatureState.Invalid)
			return;
		else if (s_date_end == TimeHelper.DEFAULT_DATE)
			return;

		String save_key = String.Format(SAVE_KEY_HABITAT_COMPLETE, EnumCache.FESTIVAL_TYPE[ActiveFestivalType]);

		if (SaveSystem.get_bool(save_key) == false)
		{
			SaveSystem.set_bool(save_key, true);
			DateHabitatAvailable = Main.Date.AddSeconds(TimeHelper.SECONDS_IN_WEEK);
		}
		//Are we specifically the final festival?
		if ((ActiveFestivalType == s_habitat_final_festival_type))
			IsSeasonalFestivalAvailable = true;
	}

	/// <summary>
	/// Example: between the concluding and end dates with no unclaimed rewards, the state goes
	/// straight to Invalid, skipping Concluding.
	/// </summary>
	static void update_state()
	{
		check_asset_bundle();

		//Everything keys off the current time
		if (s_definition == null)
			s_feature_state = FeatureState.Invalid;
		else if (Main.Date < s_date_preview)
			s_feature_state = FeatureState.Invalid;
		else if (Main.Date < s_date_active)
			s_feature_state = FeatureState.Preview;
		else if (Main.Date < s_date_concluding)
			s_feature_state = FeatureState.Active;
		else if (Main.Date < s_date_end && NumUnclaimedRewards > 0)
			s_feature_state = FeatureState.Concluding;
		else
			s_feature_state = FeatureState.Invalid;

		if (s_feature_state != FeatureState.Invalid)
			wait_to_call(on_wait_to_update_state, ref s_wait_to_update_state, (Single)SecondsRemaining);

		// Compares the visible FeatureState, which includes the bundle check, so a bundle arriving
		// can also trigger the event.
		if (FeatureState == s_feature_state_previous)
			return;

		s_feature_state_previous = FeatureState;

		//Mark the seasonal festivals as complete
		if (EnumHelper.is_seasonal(ActiveFestivalType) == true && (FeatureState == FeatureState.Concluding || FeatureState == FeatureState.Active))
			IsSeasonalFestivalAvailable = true;
		//We're something else so may be a habitat festival. Check if we're done!
		else
			update_habitat_festival();
		
		if (on_festival_state_changed_event != null)
			on_festival_state_changed_event();
	}

	static void add_listeners()
	{
		DownloadManager.on_bundle_load_succeeded_event += on_bundle_load_succeeded_listener;
		Main.on_main_unpause_event += on_main_unpause_listener;

		Currency.on_currency_festival_changed_event += on_currency_festival_changed_listener;
		RewardBase.on_reward_claim_event += on_reward_claim_listener;
	}

	static void on_bundle_load_succeeded_listener(String bundle_id, AssetBundle bundle)
	{
		// A new bundle may be the festival's, so the disk check and state are recomputed.
		update_state();
	}

	static void on_currency_festival_changed_listener(Currency player_resouce, Double delta, CurrencySource source)
	{
		count_unclaimed_rewards();
	}

	static void on_reward_claim_listener(RewardBase reward)
	{
		// Only rewards from festival sources can change the unclaimed count.
		if (reward != null && EnumHelper.is_festival(reward.RewardSource))
			count_unclaimed_rewards();
	}

	static void on_main_unpause_listener()
	{
		update_state();
	}
}
