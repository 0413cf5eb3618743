/*
 * Runs the fortune wheel. get_rewards copies the twelve serialized rewards from the singleton's
 * Data into a static array, and the spin, the jackpot check and the probability text all read that
 * array, so get_rewards must run first. Each spin through get_reward_won costs one wheel token.
 * Early spins follow a preset sequence, and the two jackpot slots stay out of the draw while a
 * saved cooldown counts down. Availability depends on the session count, owned animals and clock
 * sync, and bonus tokens from videos are capped per day by a saved counter and reset time.
 */
using System.Collections.Generic;
using UnityEngine;

public class FortuneWheelManager : ManagerSingleton<FortuneWheelManager>
{
    /// <summary>
    /// Stays empty until get_rewards fills it with built copies, so positions in this array are the
    /// wheel positions.
    /// </summary>
    private static RewardCurrency[] s_rewards = new RewardCurrency[0];

    /// <summary>
    /// The cost of one spin is one wheel token.
    /// </summary>
    private static CurrencyDelta s_token_fortune_wheel = new CurrencyDelta(CurrencyType.TokenFortuneWheel, 1.0, CurrencySource.FortuneWheel);

    /// <summary>
    /// Wheel positions 0 and 6 are the jackpots, and both the draw and is_jackpot test against
    /// exactly these two.
    /// </summary>
    private static readonly int[] JACKPOT_INDICES = new int[] { 0, 6 };

    public const int NUM_REWARDS = 12;

    private const string SAVE_KEY_JACKPOT_COOLDOWN = "FortuneWheelManager::JackpotCooldown";

    private const string SAVE_KEY_NUM_VIDEOS = "FortuneWheelManager::NumVideos";

    private const string SAVE_KEY_TIME_VIDEO_RESET = "FortuneWheelManager::TimeVideoReset";

    private const int MIN_SESSION = 2;

    private const int NUM_DAILY_VIDEOS = 1;

    [SerializeField]
    private RewardCurrency[] m_rewards;

    [SerializeField]
    private int m_jackpot_cooldown;

    public static int IndexOfReward { get; private set; }

    public static string DescriptionUnavailable
    {
        get
        {
            // Reasons are checked in the same order as IsAvailable, but an out-of-sync clock
            // blocks the wheel without a message here, so that case returns empty text.
            if (Main.Session < 2)
            {
                return Localization.Get("DESCRIPTION_LOCKED_KEEP_PLAYING");
            }
            if (AnimalManager.NumAnimals == 0)
            {
                return Localization.Get("DESCRIPTION_LOCKED_ANIMAL");
            }
            return string.Empty;
        }
    }

    public static bool IsAvailable
    {
        get
        {
            return Main.Session >= 2 && AnimalManager.NumAnimals > 0 && Main.SecondsOutOfSync < 86400.0;
        }
    }

    public static bool IsIncentAvailable
    {
        get
        {
            // Reading this property resets the daily count once the saved reset time has passed.
            // Because the saved time defaults to 0, the first read always resets and schedules the
            // next reset at Main.Midnight.
            if (TimeVideoReset < Main.CurrentTime)
            {
                NumVideosWatched = 0;
                TimeVideoReset = Main.Midnight;
            }
            return NumVideosWatched < 1 && IncentivizeManager.IsVideoAvailable;
        }
    }

    public static int JackpotCooldown
    {
        get
        {
            // With nothing saved, the cooldown starts at the configured value, so jackpots cannot
            // be drawn on the very first spins.
            return SaveSystem.get_int(SAVE_KEY_JACKPOT_COOLDOWN, ManagerSingleton<FortuneWheelManager>.Data.m_jackpot_cooldown);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_JACKPOT_COOLDOWN, value);
        }
    }

    public static int NumVideosWatched
    {
        get
        {
            return SaveSystem.get_int(SAVE_KEY_NUM_VIDEOS, 0);
        }
        private set
        {
            SaveSystem.set_int(SAVE_KEY_NUM_VIDEOS, value);
        }
    }

    public static double TimeVideoReset
    {
        get
        {
            return SaveSystem.get_double(SAVE_KEY_TIME_VIDEO_RESET, 0.0);
        }
        private set
        {
            SaveSystem.set_double(SAVE_KEY_TIME_VIDEO_RESET, value);
        }
    }

    public static RewardCurrency get_reward_won(CurrencyType currency_type = CurrencyType.Invalid)
    {
        // Set to -1 first so that callers see no position after any early return.
        FortuneWheelManager.IndexOfReward = -1;
        if (!CurrencyManager.has_amount(FortuneWheelManager.s_token_fortune_wheel))
        {
            return null;
        }
        // The number of tokens already spent indexes the preset list. With 0 spent, the first spin
        // uses PRESET_REWARDS[0], and once the count passes the end of the list, normal draws
        // begin.
        int num_spent = (int)Statistics.get_num_spent(CurrencyType.TokenFortuneWheel);
        bool is_preset = RewardManager.PRESET_REWARDS.is_index_valid(num_spent);
        if (is_preset)
        {
            currency_type = RewardManager.PRESET_REWARDS[num_spent];
        }
        // A debug currency overrides the preset and is cleared after one use.
        if (RewardManager.DebugCurrencyType != CurrencyType.Invalid)
        {
            currency_type = RewardManager.DebugCurrencyType;
            RewardManager.clear_overrides();
        }
        RewardCurrency rewardCurrency = null;
        List<RewardCurrency> list = new List<RewardCurrency>(NUM_REWARDS);
        for (int i = 0; i < FortuneWheelManager.s_rewards.Length; i++)
        {
            bool is_jackpot_slot = i == FortuneWheelManager.JACKPOT_INDICES[0] || i == FortuneWheelManager.JACKPOT_INDICES[1];
            // Jackpot slots join the pool only for non-preset spins while the cooldown is at or
            // below 0. For example, with a cooldown of 3, spins see 3, 2 and 1 and skip the
            // jackpots, and the fourth spin sees 0 and may hit one.
            if (!is_jackpot_slot || (!is_preset && FortuneWheelManager.JackpotCooldown <= 0))
            {
                list.Add(FortuneWheelManager.s_rewards[i]);
            }
        }
        if (currency_type != CurrencyType.Invalid)
        {
            rewardCurrency = list.FindAll((RewardCurrency x) => x.CurrencyType == currency_type).get_random_weighted_entry<RewardCurrency>();
        }
        // If no pooled entry matches the requested type, the draw falls back to the whole pool.
        if (rewardCurrency == null)
        {
            rewardCurrency = list.get_random_weighted_entry<RewardCurrency>();
        }
        if (rewardCurrency == null)
        {
            return null;
        }
        // The token is taken only after a reward has been chosen, so a failed draw costs nothing.
        if (!CurrencyManager.remove_amount(FortuneWheelManager.s_token_fortune_wheel))
        {
            return null;
        }
        if (FortuneWheelManager.is_jackpot(rewardCurrency))
        {
            FortuneWheelManager.JackpotCooldown = ManagerSingleton<FortuneWheelManager>.Data.m_jackpot_cooldown;
        }
        else
        {
            // The cooldown keeps decrementing below 0, and any value at or below 0 still lets the
            // jackpots in.
            FortuneWheelManager.JackpotCooldown--;
        }
        FortuneWheelManager.IndexOfReward = FortuneWheelManager.s_rewards.index_of(rewardCurrency);
        return rewardCurrency.build(RewardSource.FortuneWheel, true) as RewardCurrency;
    }

    public static RewardCurrency[] get_rewards()
    {
        List<RewardCurrency> list = new List<RewardCurrency>(NUM_REWARDS);
        for (int i = 0; i < NUM_REWARDS; i++)
        {
            RewardCurrency rewardCurrency = ManagerSingleton<FortuneWheelManager>.Data.m_rewards[i];
            list.Add(new RewardCurrency(rewardCurrency, RewardSource.FortuneWheel, TierType.Bronze, false, true));
        }
        // Replaces the shared array with fresh copies. m_rewards needs at least NUM_REWARDS
        // entries, or the indexing above fails.
        FortuneWheelManager.s_rewards = list.ToArray();
        return FortuneWheelManager.s_rewards;
    }

    public static string get_probability_info(bool hide_zero_weights = true)
    {
        // Returns empty text while the probability-info feature flag is off.
        if (!ABVariables.FEATURE_INFO_PROBABILITY.Value)
        {
            return string.Empty;
        }
        List<RewardBase> list = new List<RewardBase>(FortuneWheelManager.s_rewards.Length);
        for (int i = 0; i < FortuneWheelManager.s_rewards.Length; i++)
        {
            list.Add(FortuneWheelManager.s_rewards[i]);
        }
        return list.get_probability_info(hide_zero_weights);
    }

    public static RewardCurrency incent_video_successful()
    {
        // Counts toward the daily limit that IsIncentAvailable checks. The token reward is
        // returned to the caller and is not granted here.
        FortuneWheelManager.NumVideosWatched++;
        return new RewardCurrency(CurrencyType.TokenFortuneWheel, 1.0, RewardSource.VideoFortuneWheel, TierType.Bronze, false);
    }

    public static bool is_jackpot(RewardCurrency reward)
    {
        if (reward == null || FortuneWheelManager.s_rewards.is_null_or_empty<RewardCurrency>())
        {
            return false;
        }
        // Jackpot status depends on position in s_rewards, so a reward not found there gives -1
        // and returns false.
        int index = FortuneWheelManager.s_rewards.index_of(reward);
        return index == FortuneWheelManager.JACKPOT_INDICES[0] || index == FortuneWheelManager.JACKPOT_INDICES[1];
    }
}
