using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
    /// Manager for a tournament, a weekly event where users compete for bragging rights.
    /// 
    /// Tournaments are now Lineage specific, but we still check if we've got a tournament unlocked. Downloads all dates/infos
    /// from the server. 
    /// </summary>
public class TournamentManager : ManagerSingleton<TournamentManager>
{
    /// <summary>
    /// check_asset_bundle asks AssetBundleManager whether this bundle type is on disk, and the
    /// public FeatureState reports Invalid until it is.
    /// </summary>
    public const AssetBundleType  ASSET_BUNDLE_TYPE = AssetBundleType.Tournaments;

    /// <summary>
    /// Holds the id of the tournament the player enrolled in; IsEnrolled compares it with the id
    /// the server currently reports, so an id saved during an earlier tournament reads as not
    /// enrolled.
    /// </summary>
    public const string SAVE_KEY_TOURNAMENT_ID = "TournamentManager::ID";
    /// <summary>
    /// Set to the server's tournament id when a reset asks to enroll and cleared by enroll;
    /// send_enrollment returns without sending while it is empty, which is what stops its 60 second
    /// resend loop.
    /// </summary>
    public const string SAVE_KEY_TOURNAMENT_PENDING = "TournamentManager::Pending";

    /// <summary>
    /// IsUnlocked requires a player level of at least 16 and a session count of at least 2; a level
    /// 15 player stays locked unless already enrolled or holding an earlier tournament reward.
    /// </summary>
    public const int PLAYER_LEVEL_REQUIREMENT = 16;
    public const int SESSION_REQUIREMENT = 2;


    /// <summary>
    /// One definition per lineage; static code reaches this list through Data and looks entries up
    /// by LineageType with Find, so the first entry for a lineage wins.
    /// </summary>
    [SerializeField]
    List<TournamentDefinition> m_tournament_definitions;

    /// <summary>
    /// Pause the heartbeat takes after each profit post, so profit and percentile calls go out at
    /// most once per 120 seconds while Active; the instance is static and reused.
    /// </summary>
    private static readonly YieldInstruction WAIT_FOR_HEARTBEAT = new WaitForSeconds(120f);

    /// <summary>
    /// Weekdays parsed from ABVariables.TOURNAMENT_DAYS by clear_dates; update_state forces the
    /// phase to Invalid when the active date falls on a day not in this list.
    /// </summary>
    private static List<DayOfWeek> s_days = new List<DayOfWeek>(7);
    /// <summary>
    /// Definition of the active lineage, set by assign_definition and cleared by clear_data; the
    /// reward getters return null or an empty array while it is null.
    /// </summary>
    private static TournamentDefinition s_definition = null;

    /// <summary>
    /// Phase computed locally from the dates by update_state; the public FeatureState returns it
    /// only when it matches the server's phase or the manager is emulating.
    /// </summary>
    private static FeatureState s_feature_state = FeatureState.Invalid;
    /// <summary>
    /// Last public FeatureState that update_state acted on, so the heartbeat restart and the state
    /// changed event happen only when that value changes.
    /// </summary>
    private static FeatureState s_feature_state_previous = FeatureState.Invalid;
    /// <summary>
    /// Phase reported by the server in the last state response; while it differs from the local
    /// phase, FeatureState is Invalid and SecondsRemaining returns the out-of-sync marker.
    /// </summary>
    private static FeatureState s_feature_state_server = FeatureState.Invalid;

    /// <summary>
    /// Phase boundaries: Preview runs from preview to active, Active to scoring, Scoring to
    /// concluding and Concluding to end; clear_dates resets each to TimeHelper.DEFAULT_DATE.
    /// </summary>
    private static DateTime s_date_preview = new DateTime();
    private static DateTime s_date_active = new DateTime();
    private static DateTime s_date_concluding = new DateTime();
    private static DateTime s_date_scoring = new DateTime();
    private static DateTime s_date_end = new DateTime();

    /// <summary>
    /// Scales the minimum gap between out-of-sync date requests: process_out_of_sync requires 60
    /// seconds times this value since the last request, then adds one, so retries come after 60,
    /// then 120, then 180 seconds; it returns to 1 when SecondsRemaining finds a future boundary.
    /// </summary>
    private static double s_out_of_sync_multiplier = 0.0;

    /// <summary>
    /// Id of the current tournament as reported by the server, or the emulator type's name; while
    /// it is null or empty, is_enroll_available returns false and requests an out-of-sync refresh.
    /// </summary>
    private static string s_active_tournament_id = null;
    /// <summary>
    /// Comma-joined friend ids followed by the player's own id, built on the first leaderboard
    /// request and rebuilt whenever friends finish loading; sent with each leaderboard request.
    /// </summary>
    private static string s_friend_ids = null;
    /// <summary>
    /// Cached result of SaveKey; it is reset to empty whenever SaveKey finds no valid phase or
    /// active date.
    /// </summary>
    private static string s_save_key = null;
    /// <summary>
    /// Lineage-specific save keys, rebuilt by the ActiveLineage setter whenever the lineage
    /// changes; the date key is also built directly in setup_coroutine.
    /// </summary>
    private static string s_save_key_current_sub_tier = null;
    private static string s_save_key_current_tier_type = null;
    private static string s_save_key_date_cached = null;
    private static string s_save_key_profit_per_second_max = null;
    private static string s_save_key_profit_per_second_start = null;

    /// <summary>
    /// Main.CurrentTime values of the last leaderboard and date requests; the heartbeat asks for a
    /// new leaderboard only 600 seconds after the previous request, and process_out_of_sync
    /// throttles on the date stamp.
    /// </summary>
    private static double s_time_of_request_leaderboard = 0.0;
    private static double s_time_of_request_dates = 0.0;

    /// <summary>
    /// Number of server calls sent but not yet answered: send_server_call increments it and
    /// validate_response decrements it, clamped at zero; while positive, setup_coroutine waits,
    /// IsWaitingForServer is true and out-of-sync retries are skipped.
    /// </summary>
    private static int s_server_call_counter = 0;

    private static bool s_debug_enroll_contestants = false;
    /// <summary>
    /// Set by the ProfitPerSecondMax setter when the peak rises; the heartbeat posts profit and
    /// requests the percentile only while it is set, then clears it.
    /// </summary>
    private static bool s_is_dirty = false;

    /// <summary>
    /// Coroutine handles passed by ref to start_coroutine and wait_to_call; on_stop_all_coroutines
    /// and the on_wait_* handlers set them back to null.
    /// </summary>
    private static Coroutine s_coroutine_heartbeat = null;
    private static Coroutine s_coroutine_debug_enroll_contestants = null;
    private static Coroutine s_coroutine_setup = null;
    private static Coroutine s_wait_to_request_dates = null;
    private static Coroutine s_wait_to_send_enrollment = null;
    private static Coroutine s_wait_to_update_state = null;

    /// <summary>
    /// Holds only the most recent leaderboard caller, so if a second request goes out before the
    /// first answers, both responses reach the newer callback.
    /// </summary>
    private static Action<TournamentLeaderboard> on_request_leaderboard_callback = null;
    /// <summary>
    /// Replaced only when request_current_percentile receives a non-null callback, and kept
    /// afterwards; the response handler invokes whatever is stored after each successful percentile
    /// response.
    /// </summary>
    private static Action on_request_current_percentile_callback = null;

    /// <summary>
    /// Raised by assign_league and at the end of setup_coroutine.
    /// </summary>
    public static event Action on_tournament_assign_league_event = null;
    /// <summary>
    /// Raised by enroll after the enrollment values are stored.
    /// </summary>
    public static event Action on_tournament_enroll_event = null;
    /// <summary>
    /// Raised by update_state when the public FeatureState changes, and by clear_data unless called
    /// silently.
    /// </summary>
    public static event Action on_tournament_state_changed_event = null;

    #region base
    #region keys
    private const string DEFAULT_USER_ID = "null";

    /// <summary>
    /// Field names for request payloads and response dictionaries; KEY_TOURNAMENT_ID is written
    /// into each request by send_server_call and read back from the enroll and state responses.
    /// </summary>
    private const string KEY_ABOVE                  = "above";
    private const string KEY_ACTION                 = "action";
    private const string KEY_BELOW                  = "below";
    private const string KEY_BOOL_FALSE             = "false";
    private const string KEY_BOOL_TRUE              = "true";
    private const string KEY_COUNTRY_CODE           = "country_id";
    private const string KEY_DATE_ACTIVE            = "date_active";
    private const string KEY_DATE_CONCLUDING        = "date_concluding";
    private const string KEY_DATE_END               = "date_end";
    private const string KEY_DATE_PREVIEW           = "date_preview";
    private const string KEY_DATE_SCORING           = "date_scoring";
    private const string KEY_DISPLAY_NAME           = "display_name";
    private const string KEY_GLOBAL                 = "global";
    private const string KEY_FRIENDS                = "friends";
    private const string KEY_PROFIT_PER_SECOND      = "profit_per_second";
    private const string KEY_IS_DEBUG               = "is_debug";
    /// <summary>
    /// Names the list of global contestants ranked near the player, read from inside the global
    /// section of a leaderboard response.
    /// </summary>
    private const string KEY_NEIGHBORS              = "same";
    private const string KEY_PERCENTILE             = "percentile";
    private const string KEY_RESULTS                = "results";
    private const string KEY_STATE                  = "state";
    private const string KEY_SUB_TIER               = "sub_tier";
    private const string KEY_TIER_TYPE              = "tier_type";                     
    private const string KEY_TOURNAMENT             = "tournament";
    private const string KEY_TOURNAMENT_ID          = "token";
    private const string KEY_USER_ID                = "user_id";
    private const string KEY_USER_SUB_ID            = "user_sub_id";

    /// <summary>
    /// The {0} placeholder receives the lineage name, so each lineage keeps its own cached date,
    /// tier, sub tier and profit values.
    /// </summary>
    private const string SAVE_KEY_DATE_CACHED               = "TournamentManager::DateCached{0}";
    private const string SAVE_KEY_FRIEND_INDEX              = "TournamentManager::FriendIndex";
    private const string SAVE_KEY_FRIEND_INDEX_PREVIOUS     = "TournamentManager::FriendIndexPrevious";

    private const string SAVE_KEY_PROFIT_MAX            = "TournamentManager::ProfitMax{0}";
    private const string SAVE_KEY_PROFIT_START          = "TournamentManager::ProfitStart{0}";
    private const string SAVE_KEY_IS_DEBUG_SERVER       = "TournamentManager::IsDebugServer";
    private const string SAVE_KEY_IS_EMULATING          = "TournamentManager::IsEmulating";
    private const string SAVE_KEY_LINEAGE_TYPE          = "TournamentManager::LineageType";
    private const string SAVE_KEY_PERCENTILE            = "TournamentManager::Percentile";
    private const string SAVE_KEY_PERCENTILE_PREVIOUS   = "TournamentManager::PercentilePrevious";
    private const string SAVE_KEY_REWARD_CLAIMED        = "TournamentManager::RewardClaimed";
    private const string SAVE_KEY_SUB_TIER              = "TournamentManager::SubTier{0}";
    private const string SAVE_KEY_TIER_TYPE             = "TournamentManager::TierType{0}";


    #endregion
    #region magic_numbers
    /// <summary>
    /// Also compared against s_time_of_request_leaderboard, which is stamped when a request is
    /// made, not when it is answered.
    /// </summary>
    private const double LEADERBOARD_DELAY = 600.0; // 10 min in order not to overwhelm the system
    /// <summary>
    /// Returned by SecondsRemaining as a marker when phases disagree or a boundary has passed, used
    /// as the base out-of-sync retry gap, and as the delay between enrollment resends.
    /// </summary>
    private const double OUT_OF_SYNC_SECONDS = 60.0;

    private const float HEARTBEAT_DELAY = 120.0f;

    /// <summary>
    /// Marks that no friend position has been recorded; parse_leaderboard copies the current index
    /// into the previous one only while the previous still holds this value.
    /// </summary>
    private const int DEFAULT_FRIEND_INDEX = 10000;
    #endregion
    #endregion
    #region properties
    #region getter/setter
    #region static
    /// <summary>
    /// Set by assign_definition and assign_league from the saved tier and sub tier of the active
    /// lineage.
    /// </summary>
    public static TournamentLeauge CurrentLeague { get; private set; }
    /// <summary>
    /// Both start as Invalid in Awake; assign_league uses them only in debug builds and only when
    /// both are set.
    /// </summary>
    public static TierType DebugTierType { get; private set; }
    public static SubTier DebugSubTier { get; private set; }
    public static int DebugDurationPreview { get; private set; }
    public static int DebugDurationActive { get; private set; }
    /// <summary>
    /// Refreshed by check_asset_bundle, which setup and update_state call.
    /// </summary>
    public static bool IsAssetBundleOnDisk { get; private set; }
    

    /// <summary>
    /// Persisted in SaveSystem; the setter also rebuilds every lineage-suffixed key.
    /// </summary>
    public static LineageType ActiveLineage
    {
        get
        {
            return SaveSystem.get_enum(SAVE_KEY_LINEAGE_TYPE, LineageType.Invalid);
        }
        private set
        {
            // Skipping an unchanged value also skips rebuilding the keys, so they only change when
            // the lineage does.
            if(value == ActiveLineage)
            {
                return;
            }
                
            SaveSystem.set_enum(SAVE_KEY_LINEAGE_TYPE, value);

            // The lineage's cached name becomes the {0} suffix of each per-lineage key format.
            string name = EnumCache.LINEAGE_TYPE[value];

            s_save_key_current_sub_tier = string.Format(SAVE_KEY_SUB_TIER, name);
            s_save_key_current_tier_type = string.Format(SAVE_KEY_TIER_TYPE, name);
            s_save_key_date_cached = string.Format(SAVE_KEY_DATE_CACHED, name);
            s_save_key_profit_per_second_max = string.Format(SAVE_KEY_PROFIT_MAX, name);
            s_save_key_profit_per_second_start = string.Format(SAVE_KEY_PROFIT_START, name);
        }
    }

    /// <summary>
    /// Index of the player's own entry in the friends leaderboard, written by parse_leaderboard;
    /// reads 10000 when nothing has been saved.
    /// </summary>
    public static int CurrentFriendIndex
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_FRIEND_INDEX, DEFAULT_FRIEND_INDEX);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_FRIEND_INDEX, value);
        }
    }

    /// <summary>
    /// Percentile bracket last reported by the server or emulator; reads Invalid when nothing has
    /// been saved.
    /// </summary>
    public static Percentile CurrentPercentile
    {
        get
        {
            return SaveSystem.get_enum(SAVE_KEY_PERCENTILE, Percentile.Invalid);
        }
        private set
        {
            // Writing the same value again returns early, so PreviousPercentile only moves when
            // the bracket actually changes.
            if (value == CurrentPercentile)
            {
                return;
            }

            // The old bracket has to be copied before it is overwritten, since it is read back
            // from the same save key.
            PreviousPercentile = CurrentPercentile;

            SaveSystem.set_enum(SAVE_KEY_PERCENTILE, value);
        }
    }

    /// <summary>
    /// Checks run in order: no bundle or locked gives Invalid; any festival state other than
    /// Invalid hides the tournament; emulation returns the local phase; otherwise the local phase
    /// is returned only if the server agrees, so local Active with server Scoring yields Invalid
    /// until a new server response matches.
    /// </summary>
    public static FeatureState FeatureState
    {
        get
        {
            if (!IsAssetBundleOnDisk || !IsUnlocked)
            {
                return FeatureState.Invalid;
            }

            if (FestivalManager.FeatureState != FeatureState.Invalid)
            {
                return FeatureState.Invalid;
            }

            if (IsEmulating)
            {
                return s_feature_state;
            }

            if (s_feature_state != s_feature_state_server)
            {
                return FeatureState.Invalid;
            }

            return s_feature_state;
        }
    }

    /// <summary>
    /// True whenever the public FeatureState is anything other than Invalid, so it carries all the
    /// bundle, unlock, festival and server agreement checks.
    /// </summary>
    public static bool IsAvailable
    {
        get
        {
            return FeatureState != FeatureState.Invalid;
        }
    }

    /// <summary>
    /// Checked by setup, so a blacklisted player never starts setup_coroutine and the feature stays
    /// Invalid.
    /// </summary>
    public static bool IsBlacklisted
    {
        get
        {
            // if general blacklists checks trigger
            if (Main.IsTimeCheater)
            {
                return true;
            }

            // the player has way too many premiums- so he's not a tournament candidate
            if (Statistics.get_num_acquired(CurrencyType.Premium) >= 1000000)
            {
                return true;
            }

            // if the player has way too many premiums- we know he's not a tournament candidate
            if (CurrencyManager.get_amount(CurrencyType.Premium) >= 100000)
            {
                return true;
            }

            return false;
        }
    }

    public static bool IsDebugServer
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// In builds where DebugManager.IsDebugBuild is false this returns false whatever flag is
    /// saved.
    /// </summary>
    public static bool IsEmulating
    {
        get
        {
            return DebugManager.IsDebugBuild ? SaveSystem.get_bool(SAVE_KEY_IS_EMULATING) : false;
        }
        private set
        {
            SaveSystem.set_bool(SAVE_KEY_IS_EMULATING, value);
        }
    }

    /// <summary>
    /// Example: saved TournamentID "A" with server id "B" gives false, as does any saved id while
    /// the server id is null or empty.
    /// </summary>
    public static bool IsEnrolled
    {
        get
        {
            return !string.IsNullOrEmpty(s_active_tournament_id) && TournamentID == s_active_tournament_id;
        }
    }

    /// <summary>
    /// Set by claim_reward and reset by clear_data when a newer tournament's active date arrives.
    /// </summary>
    public static bool IsRewardClaimed
    {
        get
        {
            return SaveSystem.get_bool(SAVE_KEY_REWARD_CLAIMED);
        }
        private set
        {
            SaveSystem.set_bool(SAVE_KEY_REWARD_CLAIMED, value);
        }
    }

    /// <summary>
    /// Enrollment or an earlier tournament reward unlocks the feature immediately, skipping the day
    /// string, level, session, Earth animal and festival checks below.
    /// </summary>
    public static bool IsUnlocked
    {
        get
        {
            if (IsEnrolled)
            {
                return true;
            }

            if (Statistics.NumTournamentRewards > 0)
            {
                return true;
            }

            // An empty day string means no tournament days are configured, so the feature stays
            // locked.
            if (string.IsNullOrEmpty(ABVariables.TOURNAMENT_DAYS.Value))
            {
                return false;
            }

            if(PlayerManager.Level < PLAYER_LEVEL_REQUIREMENT || Main.Session < SESSION_REQUIREMENT)
            {
                return false;
            }

            // At least one Earth lineage animal must be unlocked.
            if(Statistics.get_num_animals_unlocked(LineageType.Earth) == 0)
            {
                return false;
            }

            // A habitat festival keeps a new player locked out; the FeatureState getter separately
            // hides the tournament during any festival.
            if(FestivalManager.IsHabitatFestivalAvailable)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// True when the bundle is not on disk but a lineage has been chosen and a local phase exists,
    /// meaning the tournament is only held back by the download.
    /// </summary>
    public static bool IsWaitingForAssetBundle
    {
        get
        {
            if(IsAssetBundleOnDisk)
            {
                return false;
            }

            return ActiveLineage != LineageType.Invalid && s_feature_state != FeatureState.Invalid;
        }
    }

    /// <summary>
    /// While emulating nothing waits on the server; otherwise calls in flight, a phase mismatch, or
    /// SecondsRemaining returning the marker all count as waiting, and the heartbeat skips its work
    /// while this is true.
    /// </summary>
    public static bool IsWaitingForServer
    {
        get
        {
            if (IsEmulating)
            {
                return false;
            }

            if (s_server_call_counter > 0)
            {
                return true;
            }

            // If either phase is still Invalid there is nothing to compare, so this reports not
            // waiting.
            if (s_feature_state == FeatureState.Invalid || s_feature_state_server == FeatureState.Invalid)
            {
                return false;
            }

            // Reading SecondsRemaining here can itself call process_out_of_sync and schedule a
            // date request when a boundary has passed.
            return s_feature_state != s_feature_state_server || SecondsRemaining == OUT_OF_SYNC_SECONDS;
        }
    }

    /// <summary>
    /// Stored per lineage; the setter only accepts increases, so stored 50 then 40 keeps 50, while
    /// 60 is stored and marks s_is_dirty.
    /// </summary>
    public static double ProfitPerSecondMax
    {
        get
        {
            return SaveSystem.get_double(s_save_key_profit_per_second_max);
        }
        set
        {
            if(value > ProfitPerSecondMax)
            {
                SaveSystem.set_double(s_save_key_profit_per_second_max, value);
                s_is_dirty = true;
            }
        }
    }

    /// <summary>
    /// Stored per lineage; enroll resets it to 0.
    /// </summary>
    public static double ProfitPerSecondStart
    {
        get
        {
            return SaveSystem.get_double(s_save_key_profit_per_second_start);
        }
        set
        {
            SaveSystem.set_double(s_save_key_profit_per_second_start, value);
        }
    }

    /// <summary>
    /// Snapshot of CurrentFriendIndex taken by cache_previous_values; reset to 10000 on enroll and
    /// in clear_data.
    /// </summary>
    public static int PreviousFriendIndex
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_FRIEND_INDEX_PREVIOUS, DEFAULT_FRIEND_INDEX);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_FRIEND_INDEX_PREVIOUS, value);
        }
    }
    
    /// <summary>
    /// Reads TopHundred when nothing has been saved; enroll and clear_data write TopHundred back.
    /// </summary>
    public static Percentile PreviousPercentile
    {
        get
        {
            return SaveSystem.get_enum(SAVE_KEY_PERCENTILE_PREVIOUS, Percentile.TopHundred);
        }
        private set
        {
            SaveSystem.set_enum(SAVE_KEY_PERCENTILE_PREVIOUS, value);
        }
    }

    /// <summary>
    /// Seconds until the current phase ends: Preview ends at active, Active at scoring, Scoring at
    /// concluding and Concluding at end. Example: Active with scoring 3600 seconds after Main.Date
    /// returns 3600 and resets the retry multiplier to 1.
    /// </summary>
    public static double SecondsRemaining
    {
        get
        {
            // A phase mismatch returns the marker at once, before the public FeatureState is
            // consulted.
            if(s_feature_state != s_feature_state_server)
            {
                return OUT_OF_SYNC_SECONDS; // the server is out of sync
            }

            DateTime date = s_date_preview;

            switch(FeatureState)
            {
                case FeatureState.Preview:
                    date = s_date_active;
                    break;
                case FeatureState.Active:
                    date = s_date_scoring;
                    break;
                case FeatureState.Scoring:
                    date = s_date_concluding;
                    break;
                case FeatureState.Concluding:
                    date = s_date_end;
                    break;
                case FeatureState.Invalid:
                    return 604800.0; // one week
            }

            // A boundary still ahead means the schedule is current, so the retry multiplier
            // returns to 1.
            if(date > Main.Date)
            {
                s_out_of_sync_multiplier = 1.0;
                return (date - Main.Date).TotalSeconds;
            }

            // The boundary has already passed but no newer state has arrived, so a throttled date
            // request is scheduled and the marker returned.
            process_out_of_sync();
            return OUT_OF_SYNC_SECONDS;
        }
    }

    /// <summary>
    /// Persisted id of the tournament the player enrolled in; enroll sets it and clear_data empties
    /// it.
    /// </summary>
    public static string TournamentID
    {
        get
        {
            return SaveSystem.get_string(SAVE_KEY_TOURNAMENT_ID);
        }
        private set
        {
            SaveSystem.set_string(SAVE_KEY_TOURNAMENT_ID, value);
        }
    }

    /// <summary>
    /// Persisted id awaiting enrollment; set by the reset listener and cleared by enroll and
    /// clear_data.
    /// </summary>
    public static string TournamentPending
    {
        get
        {
            return SaveSystem.get_string(SAVE_KEY_TOURNAMENT_PENDING);
        }
        private set
        {
            SaveSystem.set_string(SAVE_KEY_TOURNAMENT_PENDING, value);
        }
    }
    #endregion
    #region hybrid
    /// <summary>
    /// Saved under the lineage key and defaults to Bronze; the setter ignores any tier below the
    /// stored one, so within a lineage the tier only rises.
    /// </summary>
    private static TierType CurrentTierType
    {
        get
        {
            return SaveSystem.get_enum(s_save_key_current_tier_type, TierType.Bronze);
        }
        set
        {
            if(value < CurrentTierType)
            {
                return;
            }

            SaveSystem.set_enum(s_save_key_current_tier_type, value);
        }
    }

    /// <summary>
    /// Saved under the lineage key and defaults to _00; unlike the tier, the setter has no guard,
    /// so assign_league compares before writing.
    /// </summary>
    private static SubTier CurrentSubTier
    {
        get
        {
            return SaveSystem.get_enum(s_save_key_current_sub_tier, SubTier._00);
        }
        set
        {
            SaveSystem.set_enum(s_save_key_current_sub_tier, value);
        }
    }

    /// <summary>
    /// Active date of the last tournament whose data was kept; setup_coroutine calls clear_data
    /// when the server reports a later active date.
    /// </summary>
    private static DateTime DateCached
    {
        get
        {
            return SaveSystem.get_date(s_save_key_date_cached, TimeHelper.DEFAULT_DATE);
        }
        set
        {
            SaveSystem.set_date(s_save_key_date_cached, value);
        }
    }

    /// <summary>
    /// Per-tournament key built from the active date; empty while the phase is Invalid or no active
    /// date is known.
    /// </summary>
    private static string SaveKey
    {
        get
        {
            if(FeatureState == FeatureState.Invalid || s_date_active.Equals(TimeHelper.DEFAULT_DATE))
            {
                s_save_key = string.Empty;
            }
            else if(string.IsNullOrEmpty(s_save_key))
            {
                // Built only once per tournament and reused until a reset to empty.
                s_save_key = string.Format("TournamentManager::{0}", s_date_active.ToShortDateString());
            }    

            return s_save_key;
        }
    }
    #endregion
    #endregion
    #region functions
    #region static
    /// <summary>
    /// Sets the tournament manager up. Pulls the first lineage it finds in the definition file
    /// </summary>
    public static void setup()
    {
        // Dropping listeners and stopping coroutines first means a repeated setup neither doubles
        // event handlers nor leaves an old wait or heartbeat running.
        remove_listeners();
        stop_all_coroutines();

        check_asset_bundle();
        
        //NOTE: this clears all data - so be mindful if you plan on adding calls to setup() elsewhere
        clear_dates();

        // With the local phase reset, the public FeatureState stays Invalid until setup_coroutine
        // finishes and update_state runs.
        s_out_of_sync_multiplier = 1.0;
        s_feature_state = FeatureState.Invalid;

        // Leaves the lineage unset, which makes setup_coroutine pick one and build its date key
        // directly.
        ActiveLineage = LineageType.Invalid;

        // Returning here leaves dates and phase reset, so a blacklisted or locked player sees the
        // feature as Invalid.
        if (IsBlacklisted || !IsUnlocked)
        {
            return;
        }

        start_coroutine(setup_coroutine(), ref s_coroutine_setup);
    }
    /// <summary>
    /// Cache previous friend index and percentile values. 
    /// Used to determine individual post animation specifics.
    /// </summary>
    public static void cache_previous_values()
    {
        PreviousFriendIndex = CurrentFriendIndex;
        PreviousPercentile = CurrentPercentile;
    }

    /// <summary>
    /// percent is a fraction of the field and each bound is inclusive: 0.01 gives TopOne, 0.05
    /// gives TopTen, 0.95 gives TopHundred, and zero or negative values give TopOne.
    /// </summary>
    public static Percentile calculate_percentile(float percent)
    {
        if (percent <= 0.01f)
        {
            return Percentile.TopOne;
        }

        if (percent <= 0.02f)
        {
            return Percentile.TopTwo;
        }

        if (percent <= 0.03f)
        {
            return Percentile.TopThree;
        }

        if (percent <= 0.1f)
        {
            return Percentile.TopTen;
        }

        if (percent <= 0.25f)
        {
            return Percentile.TopTwentyFive;
        }

        if (percent <= 0.5f)
        {
            return Percentile.TopFifty;
        }

        if (percent <= 0.8f)
        {
            return Percentile.TopEighty;
        }

        if (percent <= 0.9f)
        {
            return Percentile.TopNinety;
        }

        return Percentile.TopHundred;
    }

    public static void check_asset_bundle()
    {
        IsAssetBundleOnDisk = AssetBundleManager.is_available_on_disk(ASSET_BUNDLE_TYPE);
    }

    /// <summary>
    /// Returns false when get_unclaimed_reward finds nothing; the claimed flag is set after the
    /// claim, so a second call in the same tournament returns false.
    /// </summary>
    public static bool claim_reward()
    {
        TournamentReward reward = get_unclaimed_reward();

        if(reward == null)
        {
            return false;
        }

        reward.claim();
        IsRewardClaimed = true;
        return true;
    }

    /// <summary>
    /// Returns the first lineage in EnumList order that is_lineage_available accepts; since only
    /// Earth is accepted, this gives Earth if it is listed, otherwise Invalid.
    /// </summary>
    public static LineageType find_available_lineage()
    {
        for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
        {
            LineageType lineage_type = EnumList.LINEAGE_TYPE[i];

            if(is_lineage_available(lineage_type))
            {
                return lineage_type;
            }
        }

        return LineageType.Invalid;
    }
    
    /// <summary>
    /// Reads the saved tier and sub tier for any lineage straight from its own keys, without
    /// touching the active lineage's cached keys; unsaved values default to Bronze and _00.
    /// </summary>
    public static TournamentLeauge get_current_league(LineageType lineage_type)
    {
        if(lineage_type == LineageType.Invalid)
        {
            return null;
        }

        TournamentDefinition definition = Data.m_tournament_definitions.Find(x => x.LineageType == lineage_type);

        if(definition == null)
        {
            return null;
        }

        string name = EnumCache.LINEAGE_TYPE[lineage_type];

        string key_sub_tier = string.Format(SAVE_KEY_SUB_TIER, name);
        string key_tier_type = string.Format(SAVE_KEY_TIER_TYPE, name);

        TierType tier = SaveSystem.get_enum(key_tier_type, TierType.Bronze);
        SubTier sub_tier = SaveSystem.get_enum(key_sub_tier, SubTier._00);

        return definition.get_league(tier, sub_tier);
    }

    /// <summary>
    /// Builds the lineage's date key itself, so this works for lineages other than the active one.
    /// </summary>
    public static DateTime get_date_cached(LineageType lineage_type)
    {
        if(lineage_type == LineageType.Invalid)
        {
            return TimeHelper.DEFAULT_DATE;
        }

        string key = string.Format(SAVE_KEY_DATE_CACHED, EnumCache.LINEAGE_TYPE[lineage_type]);

        return SaveSystem.get_date(key, TimeHelper.DEFAULT_DATE);
    }
    
    /// <summary>
    /// Invalid returns 0; any other lineage reads its own saved peak, which is 0 if none was saved.
    /// </summary>
    public static double get_profit_per_second_max(LineageType lineage_type)
    {
        if(lineage_type == LineageType.Invalid)
        {
            return 0f;
        }

        string key = string.Format(SAVE_KEY_PROFIT_MAX, EnumCache.LINEAGE_TYPE[lineage_type]);

        return SaveSystem.get_double(key);
    }

    public static AnimalDefinition get_random_animal_definition(Percentile percentile)
    {
        if(s_definition == null)
        {
            return null;
        }

        return s_definition.get_random_animal_definition(percentile);
    }

    /// <summary>
    /// Uses the active definition and CurrentLeague; returns null before a definition is assigned.
    /// </summary>
    public static TournamentReward get_reward(Percentile percentile)
    {
        if(s_definition == null)
        {
            return null;
        }

        return s_definition.get_reward(CurrentLeague, percentile);
    }

    public static TournamentReward get_reward(TournamentLeauge league, Percentile percentile)
    {
        if(s_definition == null)
        {
            return null;
        }

        return s_definition.get_reward(league, percentile);
    }

    /// <summary>
    /// Looks the definition up by lineage instead of using the active one, so rewards of other
    /// lineages can be read.
    /// </summary>
    public static TournamentReward get_reward(LineageType lineage_type, TournamentLeauge league, Percentile percentile)
    {
        TournamentDefinition definition = Data.m_tournament_definitions.Find(x => x.LineageType == lineage_type);

        if(definition == null)
        {
            return null;
        }

        return definition.get_reward(league, percentile);
    }

    /// <summary>
    /// Returns the shared empty array rather than null when no definition is assigned.
    /// </summary>
    public static TournamentReward[] get_rewards(TournamentLeauge league)
    {
        if(s_definition == null)
        {
            return TournamentReward.EMPTY_ARRAY;
        }

        return s_definition.get_rewards(league);
    }

    /// <summary>
    /// Returns the absolute distance to the date where the given phase starts, with Invalid mapped
    /// to the end date; a boundary 30 seconds ago and one 30 seconds ahead both return 30.
    /// </summary>
    public static double get_seconds_until_state(FeatureState feature_state)
    {
        DateTime date = TimeHelper.DEFAULT_DATE;

        switch (feature_state)
        {
            case FeatureState.Preview:
                date = s_date_preview;
                break;
            case FeatureState.Active:
                date = s_date_active;
                break;
            case FeatureState.Scoring:
                date = s_date_scoring;
                break;
            case FeatureState.Concluding:
                date = s_date_concluding;
                break;
            case FeatureState.Invalid:
                date = s_date_end;
                break;
        }

        if (date < Main.Date)
        {
            return (Main.Date - date).TotalSeconds;
        }

        return (date - Main.Date).TotalSeconds;
    }
    
    /// <summary>
    /// Returns the last four characters of the id, or the whole id when shorter: "123456" gives
    /// "3456" and "12" gives "12"; find_friend matches entries against this suffix.
    /// </summary>
    public static string get_sub_id(GCFacebookFriend user)
    {
        if(user == null)
        {
            return string.Empty;
        }

        return user.Id.Substring(Math.Max(0, user.Id.Length - 4));
    }

    /// <summary>
    /// A reward is only offered while enrolled, during Concluding, with a definition assigned and
    /// before claiming; it comes from the current league and percentile.
    /// </summary>
    public static TournamentReward get_unclaimed_reward()
    {
        if (s_definition == null || !IsEnrolled || FeatureState != FeatureState.Concluding || IsRewardClaimed)
        {
            return null;
        }

        var definition = s_definition.get_reward(CurrentLeague, CurrentPercentile);
        return definition;
    }
    
    /// <summary>
    /// Emulation allows enrollment in all cases; without a server tournament id this returns false
    /// after requesting a throttled refresh; already enrolled, a different lineage, or no user id
    /// also return false.
    /// </summary>
    public static bool is_enroll_available(LineageType lineage_type = LineageType.Invalid)
    {
        if (IsEmulating)
        {
            return true;
        }

        if (string.IsNullOrEmpty(s_active_tournament_id))
        {
            process_out_of_sync();
            return false;
        }

        if (IsEnrolled)
        {
            return false;
        }
        
        if (lineage_type != LineageType.Invalid && lineage_type != ActiveLineage)
        {
            return false;
        }
        
        return !string.IsNullOrEmpty(PlayerManager.UserID);
    }

    public static bool is_lineage_available(LineageType lineage_type)
    {
        switch(lineage_type)
	    {
            case LineageType.Earth:
                return true;
            default:
                return false;
	    }
    }

    /// <summary>
    /// Nulls the handles after the base stops the coroutines, so they no longer refer to stopped
    /// coroutines.
    /// </summary>
    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();

        s_wait_to_send_enrollment = null;
        s_coroutine_heartbeat = null;
        s_coroutine_setup = null;

        s_wait_to_request_dates = null;
        s_wait_to_update_state = null;
    }

    /// <summary>
    /// The emulator path fills the dates and recomputes the phase at once; the server path stamps
    /// the request time for the out-of-sync throttle and sends an empty payload, to which
    /// send_server_call adds the token and user id.
    /// </summary>
    public static void request_dates()
    {
        if(IsEmulating)
        {
            set_emulator_dates();
            update_state();
            return;
        }

        s_time_of_request_dates = Main.CurrentTime;

        Dictionary<string, object> data = new Dictionary<string, object>();
        send_server_call(RESTfulActionType.TournamentGetState, data, on_get_tournament_state_result);
    }

    /// <summary>
    /// The time is stamped before either path, so the heartbeat's 600 second gap counts from the
    /// request, not the response.
    /// </summary>
    public static void request_leaderboard(Action<TournamentLeaderboard> callback)
    {
        s_time_of_request_leaderboard = Main.CurrentTime;

        if (IsEmulating)
        {
            var leaderboard = TournamentEmulator.get_leaderboard();
            parse_leaderboard(leaderboard);

            if (callback != null)
            {
                callback.Invoke(leaderboard);
            }
        }
        else
        {
            if (s_friend_ids == null)
            {
                build_friend_ids();
            }
            on_request_leaderboard_callback = callback;
            var data = new Dictionary<string, object>
            {
                { KEY_FRIENDS, s_friend_ids }
            };
            send_server_call(RESTfulActionType.TournamentGetLeaderboard, data, on_request_leaderboard_result);
        }
    }

    /// <summary>
    /// When not enrolled the callback runs at once and no request is sent.
    /// </summary>
    public static void request_current_percentile(Action callback = null)
    {
        if(!IsEnrolled)
        {
            if(callback != null)
            {
                callback();
            }
            return;
        }

        if (IsEmulating)
        {
            // The emulator derives the bracket from the stored peak profit, and the callback runs
            // synchronously.
            CurrentPercentile = TournamentEmulator.get_percentile(ProfitPerSecondMax);

            if (callback != null)
            {
                callback();
            }
            return;
        }

        if (callback != null)
        {
            on_request_current_percentile_callback = callback;
        }
        // The peak profit is sent as a string; the response is handled by
        // on_request_current_percentile_result.
        var data = new Dictionary<string, object>
        {
            { KEY_PROFIT_PER_SECOND, ProfitPerSecondMax.ToString() }
        };
        send_server_call(RESTfulActionType.TournamentGetPercentile, data, on_request_current_percentile_result);
    }
    #endregion
    /// <summary>
    /// Derives all dates from the emulator's active date: active at Monday 12:00 gives preview
    /// Sunday 12:00, scoring Tuesday 12:00, concluding Tuesday 12:01 and end Friday 12:01.
    /// </summary>
    private static void set_emulator_dates()
    {
        s_active_tournament_id = typeof(TournamentEmulator).ToString();
        s_date_active = TournamentEmulator.DateActive;
        s_date_preview = s_date_active.Subtract(new TimeSpan(24, 0, 0));
        s_date_scoring = s_date_active.AddDays(1.0);
        s_date_concluding = s_date_scoring.AddMinutes(1.0);
        s_date_end = s_date_concluding.AddDays(3.0);
    }

    private static void add_listeners()
    {
        // Removing first keeps a handler from being subscribed twice when add_listeners runs
        // again.
        remove_listeners();

        Animal.on_animal_profit_changed_event += on_animal_profit_changed_listener;
        DownloadManager.on_bundle_load_succeeded_event += on_bundle_load_succeeded_listener;
        GCFacebookManager.on_friends_loaded_event += on_friends_loaded_listener;
        Main.on_main_unpause_event += on_main_unpause_listener;
    }

    private static void remove_listeners()
    {
        Animal.on_animal_profit_changed_event -= on_animal_profit_changed_listener;
        DownloadManager.on_bundle_load_succeeded_event -= on_bundle_load_succeeded_listener;
        GCFacebookManager.on_friends_loaded_event -= on_friends_loaded_listener;
        Main.on_main_unpause_event -= on_main_unpause_listener;
    }

    /// <summary>
    /// A passed definition for a different lineage is discarded and the list is searched instead;
    /// an unset lineage is filled with find_available_lineage before the search.
    /// </summary>
    private static void assign_definition(TournamentDefinition definition = null)
    {
        if(definition != null && definition.LineageType != ActiveLineage)
        {
            definition = null;
        }
        
        if (ActiveLineage == LineageType.Invalid)
        {
            ActiveLineage = find_available_lineage();
        }

        s_definition = definition ?? Data.m_tournament_definitions.Find(x => x.LineageType == ActiveLineage);
        // Rewards are built before the league lookup, on every assignment.
        s_definition.build_rewards();
        CurrentLeague = s_definition.get_league(CurrentTierType, CurrentSubTier);
    }

    /// <summary>
    /// Picks a league from the debug tier (debug builds only) or from peak profit, falling back to
    /// the habitat's maximum profit per second while no peak is recorded, then only promotes: a
    /// higher tier replaces tier and sub tier, a higher sub tier in the same tier replaces the sub
    /// tier, and a lower result is ignored.
    /// </summary>
    private static void assign_league()
    {
        if(s_definition == null)
        {
            assign_definition();
        }

        TournamentLeauge league = null;

        if(DebugManager.IsDebugBuild && DebugTierType != TierType.Invalid && DebugSubTier != SubTier.Invalid)
        {
            league = s_definition.get_league(DebugTierType, DebugSubTier);
        }
        else
        {
            double profit_per_second = ProfitPerSecondMax > 0f
                ? ProfitPerSecondMax
                : HabitatManager.MaxProfitPerSecond;

            league = s_definition.get_league(profit_per_second);
        }

        if(league != null)
        {
            if(league.TierType > CurrentTierType)
            {
                CurrentTierType = league.TierType;
                CurrentSubTier = league.SubTier;
            }
            else if(league.TierType == CurrentTierType && league.SubTier > CurrentSubTier)
            {
                CurrentSubTier = league.SubTier;
            }
        }

        // Reloads from the saved values, so CurrentLeague shows the kept league even when the
        // computed one was lower.
        CurrentLeague = s_definition.get_league(CurrentTierType, CurrentSubTier);

        if(IsEmulating)
        {
            TournamentEmulator.build_contestants(CurrentLeague);
        }

        if(on_tournament_assign_league_event != null)
        {
            on_tournament_assign_league_event();
        }
    }

    /// <summary>
    /// Returns null when the display name is empty, the profit is exactly 0 or the percentile text
    /// does not parse; a friend matched by sub id becomes a friend-based contestant, otherwise one
    /// built from sub id and display name.
    /// </summary>
    private static TournamentContestant build_contestant(Dictionary<string, object> data)
    {
        if(data == null)
        {
            return null;
        }

        string display = string.Empty;
        string percentile = string.Empty;
        string user_sub_id = string.Empty;
        double profit_per_second = 0.0;

        CollectionHelper.try_get_string(data, KEY_DISPLAY_NAME, out display, false);
        CollectionHelper.try_get_double(data, KEY_PROFIT_PER_SECOND, out profit_per_second, false);
        CollectionHelper.try_get_string(data, KEY_PERCENTILE, out percentile, false);
        CollectionHelper.try_get_string(data, KEY_USER_SUB_ID, out user_sub_id, false);

        Percentile p = EnumHelper.get_percentile(percentile);

        if(string.IsNullOrEmpty(display) || profit_per_second == 0.0 || p == Percentile.Invalid)
        {
            return null; // something is wrong
        }

        GCFacebookFriend fb_friend = find_friend(user_sub_id);

        if(fb_friend != null)
        {
            return new TournamentContestant(fb_friend, profit_per_second, p);
        }
        else
        {
            return new TournamentContestant(user_sub_id, display, profit_per_second, p);
        }
    }

    /// <summary>
    /// A null list gives an empty list; entries that are not dictionaries become null through the
    /// as cast and are skipped along with any build_contestant rejects.
    /// </summary>
    private static List<TournamentContestant> build_contestants(List<object> list)
    {
        List<TournamentContestant> contestants = new List<TournamentContestant>();

        if (list == null)
        {
            return contestants;
        }

        for(int i = 0; i < list.Count; ++i)
        {
            var data = list[i] as Dictionary<string, object>;
            var contestant = build_contestant(data);

            if(contestant == null)
            {
                continue; // something is wrong
            }

            contestants.Add(contestant); 
        }

        return contestants;
    }

    /// <summary>
    /// Friends "a" and "b" with current user "c" give "a,b,c"; without a current user only the
    /// friends are joined.
    /// </summary>
    private static void build_friend_ids()
    {
        List<string> friend_ids = new List<string>(GCFacebookManager.Instance.FriendIds);

        if (GCFacebookManager.Instance.CurrentUser != null)
        {
            friend_ids.Add(GCFacebookManager.Instance.CurrentUser.Id);
        }
        
        s_friend_ids = string.Join(",", friend_ids.ToArray());
    }

    /// <summary>
    /// Wipes state tied to one tournament but leaves tier, sub tier, peak profit, friend index and
    /// the cached date untouched.
    /// </summary>
    private static void clear_data(bool is_silent = false)
    {
        s_definition = null;
        s_feature_state = FeatureState.Invalid;
        s_feature_state_previous = FeatureState.Invalid;
        s_feature_state_server = FeatureState.Invalid;
        s_out_of_sync_multiplier = 1.0;

        ActiveLineage = LineageType.Invalid;
        // Clearing the percentile writes the old bracket into PreviousPercentile through the
        // setter, so PreviousPercentile is reset after it.
        CurrentPercentile = Percentile.Invalid;

        IsRewardClaimed = false;

        PreviousFriendIndex = DEFAULT_FRIEND_INDEX;
        PreviousPercentile = Percentile.TopHundred;

        TournamentID = string.Empty;
        TournamentPending = string.Empty;

        if(is_silent)
        {
            return;
        }

        if (on_tournament_state_changed_event != null)
        {
            on_tournament_state_changed_event();
        }
    }

    /// <summary>
    /// Tokens must match English day names exactly and case-sensitively; unknown tokens are
    /// ignored, so "Monday|Friday" yields Monday and Friday.
    /// </summary>
    private static void clear_dates()
    {
        s_days.Clear();

        string[] text = ABVariables.TOURNAMENT_DAYS.Value.Split('|');

        foreach (string day in text)
        {
            switch (day)
            {
                case "Sunday":
                    s_days.Add(DayOfWeek.Sunday);
                    break;
                case "Monday":
                    s_days.Add(DayOfWeek.Monday);
                    break;
                case "Tuesday":
                    s_days.Add(DayOfWeek.Tuesday);
                    break;
                case "Wednesday":
                    s_days.Add(DayOfWeek.Wednesday);
                    break;
                case "Thursday":
                    s_days.Add(DayOfWeek.Thursday);
                    break;
                case "Friday":
                    s_days.Add(DayOfWeek.Friday);
                    break;
                case "Saturday":
                    s_days.Add(DayOfWeek.Saturday);
                    break;
            }
        }

        s_date_active = TimeHelper.DEFAULT_DATE;
        s_date_preview = TimeHelper.DEFAULT_DATE;
        s_date_concluding = TimeHelper.DEFAULT_DATE;
        s_date_scoring = TimeHelper.DEFAULT_DATE;
        s_date_end = TimeHelper.DEFAULT_DATE;
        // Zeroing the request time lets the next out-of-sync check pass its throttle immediately.
        s_time_of_request_dates = 0.0;
    }

    /// <summary>
    /// Enrollment only happens during Active and only once per tournament; otherwise nothing
    /// changes and TournamentPending stays set, so the resend loop keeps going.
    /// </summary>
    private static void enroll(string tournament_id)
    {
        if(IsEnrolled || FeatureState != FeatureState.Active)
        {
            return;
        }

        CurrentPercentile = Percentile.TopHundred;
        ProfitPerSecondStart = 0f;

        PreviousFriendIndex = DEFAULT_FRIEND_INDEX;
        PreviousPercentile = Percentile.TopHundred;
        TournamentID = tournament_id;
        TournamentPending = string.Empty;

        // Written through SaveSystem directly because the ProfitPerSecondMax setter only accepts
        // increases and could not reset the peak to 0.
        SaveSystem.set_double(s_save_key_profit_per_second_max, 0.0);

        // A league is assigned here when none is set, so the emulator and listeners see a league
        // after enrolling.
        if(CurrentLeague == null)
        {
            assign_league();
        }

        if(IsEmulating)
        {
            TournamentEmulator.build_contestants(CurrentLeague);
        }

        if(on_tournament_enroll_event != null)
        {
            on_tournament_enroll_event();
        }
    }

    /// <summary>
    /// The player's own account is checked first, then friends in list order, and the first id
    /// ending with sub_id wins; an empty sub_id matches any id, so it returns the current user if
    /// one exists.
    /// </summary>
    private static GCFacebookFriend find_friend(string sub_id)
    {
        GCFacebookFriend fb_friend = GCFacebookManager.Instance.CurrentUser;

        // is fb friend actually the user?
        if (fb_friend != null && fb_friend.Id.EndsWith(sub_id))
        {
            return fb_friend;
        }

        List<GCFacebookFriend> friend_list = GCFacebookManager.Instance.Friends;

        // we want the sub_id last 4 chars of the fb friend id
        for (int i = 0; i < friend_list.Count; ++i)
        {
            fb_friend = friend_list[i];

            if (fb_friend == null)
            {
                continue; // ignore null entries
            }

            // this is a fb friend of the user
            if(fb_friend.Id.EndsWith(sub_id))
            {
                return fb_friend;
            }
        }

        return null;
    }

    /// <summary>
    /// Each handler nulls its handle before calling on, so the called method can schedule a fresh
    /// wait of the same kind.
    /// </summary>
    private static void on_wait_to_request_dates()
    {
        s_wait_to_request_dates = null;
        request_dates();
    }

    private static void on_wait_to_send_enrollment()
    {
        s_wait_to_send_enrollment = null;
        send_enrollment();
    }

    private static void on_wait_to_update_state()
    {
        s_wait_to_update_state = null;
        update_state();
    }

    /// <summary>
    /// Records the player's position in the friends list; if the player is not in the list,
    /// CurrentFriendIndex keeps its old value.
    /// </summary>
    private static void parse_leaderboard(TournamentLeaderboard leaderboard)
    {
        GCFacebookFriend current_user = GCFacebookManager.Instance.CurrentUser;

        if (leaderboard == null || leaderboard.Friends == null || current_user == null)
        {
            return;
        }

        for (int i = 0; i < leaderboard.Friends.Count; ++i)
        {
            TournamentContestant contestant = leaderboard.Friends[i];

            if(contestant.Friend == null)
            {
                continue;
            }

            if (contestant.Friend.Id == current_user.Id)
            {
                CurrentFriendIndex = i;
                break;
            }
        }

        // On the first recorded position, the previous index is seeded with it so later
        // comparisons start from a real value.
        if (PreviousFriendIndex == DEFAULT_FRIEND_INDEX)
        {
            PreviousFriendIndex = CurrentFriendIndex;
        }
    }

    /// <summary>
    /// Reads results.percentile from the response; a missing section, missing field or unparsable
    /// text leaves CurrentPercentile unchanged.
    /// </summary>
    private static void parse_results(RESTfulServerCall server_call)
    {
        Dictionary<string, object> results = null;

        if (!CollectionHelper.try_get_object(server_call.ResponseData, KEY_RESULTS, out results, false) || results == null)
        {
            return;
        }

        string percentile_str = string.Empty;

        if (!CollectionHelper.try_get_string(results, KEY_PERCENTILE, out percentile_str, false))
        {
            return;
        }

        Percentile p = EnumHelper.get_percentile(percentile_str);

        if(p != Percentile.Invalid)
        {
            CurrentPercentile = p;
        }
    }

    /// <summary>
    /// Posts the stored peak profit as a string; the response updates the percentile through
    /// parse_results.
    /// </summary>
    private static void post_profit()
    {
        if(IsEmulating)
        {
            return;
        }

        var data = new Dictionary<string, object>
        {
            { KEY_PROFIT_PER_SECOND, ProfitPerSecondMax.ToString() }
        };
        send_server_call(RESTfulActionType.TournamentPostProfit, data, on_post_profit_result);
    }

    private static void process_out_of_sync()
    {
        //if we're waiting for dates from server, don't call another
        if (s_server_call_counter > 0)
        {
            return;
        }

        // Example: multiplier 1 and last request 45 seconds ago returns here; 61 seconds ago
        // passes, sets the multiplier to 2 and schedules a request, after which the next retry
        // needs 120 seconds.
        if (Main.CurrentTime - s_time_of_request_dates < OUT_OF_SYNC_SECONDS * s_out_of_sync_multiplier)
        {
            return;
        }

        s_out_of_sync_multiplier += 1.0;
        wait_to_call(on_wait_to_request_dates, ref s_wait_to_request_dates);
    }

    /// <summary>
    /// Sends enrollment with the saved tier and sub tier, then schedules itself again in 60
    /// seconds, so requests repeat every 60 seconds until enroll clears TournamentPending.
    /// </summary>
    private static void send_enrollment()
    {
        if (string.IsNullOrEmpty(TournamentPending))
        {
            return;
        }

        string display_name = PlayerManager.UserName;
        var tier = CurrentTierType;
        var sub_tier = CurrentSubTier;
        string str_tier = EnumCache.TIER_TYPE[tier];
        string str_sub_tier = EnumCache.SUB_TIER[sub_tier];
        var data = new Dictionary<string, object>
        {
            { KEY_COUNTRY_CODE, "NA" },
            { KEY_TIER_TYPE, str_tier },
            { KEY_SUB_TIER, str_sub_tier },
            { KEY_DISPLAY_NAME, display_name }
        };
        send_server_call(RESTfulActionType.TournamentEnroll, data, on_enroll_result);
        wait_to_call(on_wait_to_send_enrollment, ref s_wait_to_send_enrollment, (float)OUT_OF_SYNC_SECONDS);
    }

    /// <summary>
    /// Null data or callback returns before sending or counting a call.
    /// </summary>
    private static void send_server_call(RESTfulActionType action_type, Dictionary<string, object> data, Action<GCServerRelay> on_call_finished_event)
    {
        if (data == null || on_call_finished_event == null)
        {
            return;
        }

        // An enrolled player sends the saved TournamentID; otherwise the server's current id, or
        // an empty string when none is known.
        data[KEY_TOURNAMENT_ID] = IsDebugServer ? "debug" : IsEnrolled ? TournamentID : s_active_tournament_id ?? string.Empty;

        // A caller-supplied user id is kept; only a missing one is filled from PlayerManager.
        if(!data.ContainsKey(KEY_USER_ID))
        {
            data[KEY_USER_ID] = PlayerManager.UserID;
        }
                
        var server_call = new RESTfulServerCall(action_type, data);
        server_call.on_call_finished_event += on_call_finished_event;
        server_call.send();

        // Counting after send keeps the counter matched with the decrement in validate_response.
        ++s_server_call_counter;
    }

    /// <summary>
    /// Recomputes the local phase from the dates; example with preview Sunday 12:00 and active
    /// Monday 12:00, a Main.Date of Sunday 18:00 gives Preview.
    /// </summary>
    private static void update_state()
    {
        check_asset_bundle();
        // Runs first on every update, so a pending enrollment is retried on each state refresh,
        // bundle load and unpause.
        send_enrollment();

        // if there's no definition - all must be off
        if(s_definition == null || !s_days.Contains(s_date_active.DayOfWeek))
        {
            s_feature_state = FeatureState.Invalid;
        }
        else if(Main.Date < s_date_preview)
        {
            s_feature_state = FeatureState.Invalid;
        }
        else if(Main.Date < s_date_active)
        {
            s_feature_state = FeatureState.Preview;
        }
        else if(Main.Date < s_date_scoring)
        {
            s_feature_state = FeatureState.Active;
        }
        else if(Main.Date < s_date_concluding)
        {
            s_feature_state = FeatureState.Scoring;
        }
        else if(Main.Date < s_date_end)
        {
            s_feature_state = FeatureState.Concluding;
        }
        else
        {
            s_feature_state = FeatureState.Invalid;
        }

        // The emulator has no server, so the server phase mirrors the local one and FeatureState
        // never reports a mismatch.
        if(IsEmulating)
        {
            s_feature_state_server = s_feature_state;
        }

        // Schedules the next date request for when the current phase ends, using SecondsRemaining
        // as the delay.
        if (s_feature_state != FeatureState.Invalid)
        {
            wait_to_call(on_wait_to_request_dates, ref s_wait_to_request_dates, (float)SecondsRemaining);
        }

        // Only a change of the public FeatureState restarts the heartbeat and raises the event, so
        // repeated updates in the same phase do neither.
        if (FeatureState == s_feature_state_previous)
        {
            return;
        }

        s_feature_state_previous = FeatureState;

        start_coroutine(heartbeat_coroutine(), ref s_coroutine_heartbeat);

        if (on_tournament_state_changed_event != null)
        {
            on_tournament_state_changed_event();
        }
    }

    /// <summary>
    /// The counter drops even for invalid responses, so a failed call does not leave
    /// IsWaitingForServer stuck; the clamp keeps it at zero or above.
    /// </summary>
    private static RESTfulServerCall validate_response(object obj)
    {
        if((--s_server_call_counter) < 0)
        {
            s_server_call_counter = 0;
        }

        RESTfulServerCall server_call = obj as RESTfulServerCall;

        if(!RESTfulServerCall.validate_response(server_call))
        {
            return null;
        }

        return server_call;
    }
    #region coroutines
    /// <summary>
    /// While Active, each pass waits briefly, skips work when not enrolled or waiting on the
    /// server, refreshes the leaderboard every 600 seconds, and posts only when the peak rose.
    /// </summary>
    private static IEnumerator heartbeat_coroutine()
    {
        while(FeatureState == FeatureState.Active)
        {
            yield return TimeHelper.WAIT_FOR_SECONDS_05;

            if(!IsEnrolled || IsWaitingForServer)
            {
                continue;
            }

            if(Main.CurrentTime - s_time_of_request_leaderboard > LEADERBOARD_DELAY)
            {
                request_leaderboard(null);
            }

            // The setter keeps only increases, so this records the highest profit seen and marks
            // s_is_dirty when it rises.
            ProfitPerSecondMax = HabitatManager.ProfitPerSecond;

            if(!s_is_dirty)
            {
                continue;
            }

            post_profit();
            request_current_percentile();
            s_is_dirty = false;
            yield return WAIT_FOR_HEARTBEAT;
        }

        // After Active ends, a final leaderboard and percentile are requested in Scoring and again
        // in Concluding; both checks run in turn, so a phase change during the waits can trigger
        // both.
        if (FeatureState == FeatureState.Scoring)
        {
            yield return TimeHelper.WAIT_FOR_SECONDS_05;
            yield return TimeHelper.WAIT_FOR_SECONDS_05;

            request_leaderboard(null);
            request_current_percentile();
        }

        if (FeatureState == FeatureState.Concluding)
        {
            yield return TimeHelper.WAIT_FOR_SECONDS_05;
            yield return TimeHelper.WAIT_FOR_SECONDS_05;

            request_leaderboard(null);
            request_current_percentile();
        }

        // Clearing the handle lets update_state start a new heartbeat on the next phase change.
        s_coroutine_heartbeat = null;
    }

    private static IEnumerator setup_coroutine()
    {
        request_dates();

        // wait for the call to be returned
        while(s_server_call_counter > 0)
        {
            yield return TimeHelper.WAIT_FOR_SECOND;
        }

        // No active date means the state response failed or was incomplete, so setup stops with
        // the feature Invalid.
        if(s_date_active == TimeHelper.DEFAULT_DATE)
        {
            yield break;
        }

        // our tournament dates don't align, so no good
        if (!TimeHelper.is_consecutive(s_date_preview, s_date_active, s_date_concluding, s_date_end))
        {
            yield break;
        }

        // setup sets ActiveLineage to Invalid, so the lineage normally comes from
        // find_available_lineage.
        LineageType lineage_type = ActiveLineage;

        if(lineage_type == LineageType.Invalid)
        {
            lineage_type = find_available_lineage();
        }

        // you're here... where?
        var definition = Data.m_tournament_definitions.Find(x => x.LineageType == lineage_type);

        if(definition == null)
        {
            yield break;
        }

        // Built here because ActiveLineage is still Invalid, so its setter has not yet made the
        // date key for this lineage, and DateCached reads through that key.
        s_save_key_date_cached = string.Format(SAVE_KEY_DATE_CACHED, EnumCache.LINEAGE_TYPE[lineage_type]);

        if (DateCached < s_date_active) // cache the date so the state updates as expected
        {
            clear_data();
            DateCached = s_date_active;
        }

        // Setting the lineage rebuilds the other per-lineage keys before assign_definition reads
        // tier and sub tier through them.
        ActiveLineage = lineage_type;
        assign_definition(definition);
        add_listeners();
        // Listeners are added before update_state so bundle, unpause and profit events reach the
        // manager from the first computed phase onward.
        update_state();
        request_current_percentile();

        if(IsEmulating)
        {
            TournamentEmulator.build_contestants(CurrentLeague);
        }

        if(IsDebugServer)
        {
            request_dates();
        }

        if(on_tournament_assign_league_event != null)
        {
            on_tournament_assign_league_event();
        }

        s_coroutine_setup = null;
    }
    #endregion
    #region callbacks
    /// <summary>
    /// On a valid response with a token, the token becomes TournamentID through enroll, which also
    /// clears TournamentPending and ends the resend loop.
    /// </summary>
    private static void on_enroll_result(object obj)
    {
        RESTfulServerCall server_call = validate_response(obj);

        if(server_call == null)
        {
            return;
        }

        Dictionary<string, object> data = server_call.ResponseData;
        string tournament_id = string.Empty;

        if(!CollectionHelper.try_get_string(data, KEY_TOURNAMENT_ID, out tournament_id, false))
        {
            return;
        }

        enroll(tournament_id);
    }

    /// <summary>
    /// An invalid response still recomputes the phase from the dates already held; a response
    /// missing the tournament object or any field returns without touching dates or state.
    /// </summary>
    private static void on_get_tournament_state_result(object obj)
    {
        RESTfulServerCall server_call = validate_response(obj);

        if (server_call == null)
        {
            update_state();
            return;
        }

        Dictionary<string, object> data = null;

        if(!CollectionHelper.try_get_object(server_call.ResponseData, KEY_TOURNAMENT, out data, false))
        {
            return;
        }
                
        string date_preview_string = string.Empty;
        string date_active_string = string.Empty;
        string date_scoring_string = string.Empty;
        string date_concluding_string = string.Empty;
        string date_end_string = string.Empty;
        string state = string.Empty;
        string tournament_id = string.Empty;

        if (!CollectionHelper.try_get_string(data, KEY_DATE_PREVIEW, out date_preview_string, false)
            || !CollectionHelper.try_get_string(data, KEY_DATE_ACTIVE, out date_active_string, false)
            || !CollectionHelper.try_get_string(data, KEY_DATE_SCORING, out date_scoring_string, false)
            || !CollectionHelper.try_get_string(data, KEY_DATE_CONCLUDING, out date_concluding_string, false)
            || !CollectionHelper.try_get_string(data, KEY_DATE_END, out date_end_string, false)
            || !CollectionHelper.try_get_string(data, KEY_STATE, out state, false)
            || !CollectionHelper.try_get_string(data, KEY_TOURNAMENT_ID, out tournament_id, false))
        {
            return;
        }

        s_active_tournament_id = tournament_id;
        s_date_preview = TimeHelper.get_date(date_preview_string);
        s_date_active = TimeHelper.get_date(date_active_string);
        s_date_scoring = TimeHelper.get_date(date_scoring_string);
        s_date_concluding = TimeHelper.get_date(date_concluding_string);
        s_date_end = TimeHelper.get_date(date_end_string);

        // The server phase is stored before update_state, so the public FeatureState comparison
        // uses the new value.
        s_feature_state_server = EnumHelper.get_feature_state(state);

        update_state();
    }

    private static void on_post_profit_result(object obj)
    {
        RESTfulServerCall server_call = validate_response(obj);

        if (server_call == null)
        {
            return;
        }

        parse_results(server_call);
    }
    
    /// <summary>
    /// The stored callback runs only after a valid response; a failed call leaves it uninvoked.
    /// </summary>
    private static void on_request_current_percentile_result(object obj)
    {
        RESTfulServerCall server_call = validate_response(obj);

        if(server_call == null)
        {
            return;
        }

        parse_results(server_call);

        if(on_request_current_percentile_callback != null)
        {
            on_request_current_percentile_callback();
        }
    }

    /// <summary>
    /// Each section is optional: friends fill Friends, and the global section supplies neighbors
    /// plus the single contestants above and below; missing parts keep the TournamentLeaderboard
    /// defaults.
    /// </summary>
    private static void on_request_leaderboard_result(object obj)
    {
        RESTfulServerCall server_call = validate_response(obj);

        if (server_call == null)
        {
            return;
        }

        TournamentLeaderboard leaderboard = new TournamentLeaderboard();
        var data = server_call.ResponseData;

        Dictionary<string, object> above = null;
        Dictionary<string, object> below = null;
        Dictionary<string, object> global = null;

        List<object> list_friends = null;
        List<object> list_same = null;

        if (CollectionHelper.try_get_object(data, KEY_FRIENDS, out list_friends, false))
        {
            leaderboard.Friends = build_contestants(list_friends);
        }

        if (CollectionHelper.try_get_object(data, KEY_GLOBAL, out global, false))
        {
            if (CollectionHelper.try_get_object(global, KEY_NEIGHBORS, out list_same, false))
            {
                leaderboard.Global = build_contestants(list_same);
            }

            if(CollectionHelper.try_get_object(global, KEY_ABOVE, out above, false))
            {
                leaderboard.ContestantAbove = build_contestant(above);
            }

            if(CollectionHelper.try_get_object(global, KEY_BELOW, out below, false))
            {
                leaderboard.ContestantBelow = build_contestant(below);
            }
        }

        parse_leaderboard(leaderboard);

        if (on_request_leaderboard_callback != null)
        {
            on_request_leaderboard_callback(leaderboard);
        }
    }
    #endregion
    #region listeners
    /// <summary>
    /// A finished download can change IsAssetBundleOnDisk, which update_state rechecks.
    /// </summary>
    private static void on_bundle_load_succeeded_listener(string bundle_id, AssetBundle bundle)
    {
        update_state();
    }

    private static void on_friends_loaded_listener()
    {
        build_friend_ids();
    }

    /// <summary>
    /// Resuming may cross a phase boundary while paused, so the phase is recomputed.
    /// </summary>
    private static void on_main_unpause_listener()
    {
        update_state();
    }

    /// <summary>
    /// Only raises the peak while enrolled and Active, and only for animals of the tournament's
    /// lineage.
    /// </summary>
    private static void on_animal_profit_changed_listener(Animal animal)
    {
        if (IsEnrolled && FeatureState == FeatureState.Active && animal != null && animal.LineageType == ActiveLineage)
        {
            ProfitPerSecondMax = HabitatManager.ProfitPerSecond;
        }
    }

    /// <summary>
    /// Acts only on a reset, when the tournament lineage matches LineageManager's active lineage
    /// and the player is not yet enrolled with a user id; it marks the server's id as pending,
    /// assigns a league, then enrolls directly when emulating or sends enrollment to the server.
    /// </summary>
    private static void on_player_complete_listener(bool is_reset, CurrencyDelta currency_delta)
    {
        if ((!is_reset) || ActiveLineage != LineageManager.ActiveLineageType || IsEnrolled)
        {
            return;
        }

        if (string.IsNullOrEmpty(PlayerManager.UserID))
        {
            return;
        }

        TournamentPending = s_active_tournament_id;

        assign_league();

        if (IsEmulating)
        {
            enroll(typeof(TournamentEmulator).ToString());
        }
        else
        {
            send_enrollment();
        }
    }
    #endregion

    #region overrides
    protected override void Awake()
    {
        base.Awake(); 

        // Debug durations of 120 seconds for preview and 1800 seconds for active; the Invalid
        // debug tier and sub tier make assign_league use profit instead.
        DebugDurationPreview = 120;
        DebugDurationActive = 60 * 30;
        DebugTierType = TierType.Invalid;
        DebugSubTier = SubTier.Invalid;
        TournamentEmulator.PercentileOverride = Percentile.Invalid;
    }
    #endregion
    #endregion
    #endregion
}
