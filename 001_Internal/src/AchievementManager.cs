/*
 * Builds the active achievement list from the lineage definitions and keeps it up to date through
 * two coroutines. The local poll advances tiers and counts unclaimed achievements every
 * POLL_RATE_LOCAL seconds. The social poll mirrors the goals in ACHIEVEMENTS_SOCIAL into the
 * platform achievements manager, but only after login and only when the unclaimed count has
 * changed. A claim triggers an immediate re-check of both, and login triggers the one-time
 * registration of the social achievements. All state is static, so setup() has to run before any
 * of the other members are used.
 */
using UnityEngine;

using System.Collections;

public class AchievementManager : ManagerSingleton<AchievementManager>
{
	#region Data

	/// <summary>
	/// Describes one platform achievement: its id, the statistic and lineage it reads, and the
	/// value that completes it.
	/// </summary>
	private class AchievementSocial
	{
		public string Id { get; set; }
		public StatisticType StatisticType { get; set; }
		public LineageType LineageType { get; set; }
		public double GoalValue { get; set; }
	}
	
	/// <summary>
	/// Meta achievement, completed once every entry in ACHIEVEMENTS_SOCIAL has reached its goal.
	/// </summary>
	private const string ACHIEVEMENT_MASTER_OF_THE_UNIVERSE = "Master of the Universe";
	private const float POLL_RATE_LOCAL = 2f;
	private const float POLL_RATE_SOCIAL = 120f;

	/// <summary>
	/// Instances are cached so that the loops do not allocate a new wait object on every pass.
	/// </summary>
	private static readonly YieldInstruction WAIT_FOR_POLL_LOCAL = new WaitForSeconds(POLL_RATE_LOCAL);
	private static readonly YieldInstruction WAIT_FOR_POLL_SOCIAL = new WaitForSeconds(POLL_RATE_SOCIAL);

	private static readonly AchievementSocial[] ACHIEVEMENTS_SOCIAL =
	{
	};
	
	[SerializeField] private AchievementDefinitionLineage[] m_achievement_definitions;

	#endregion

	#region Implementation

	private static Achievement[] s_achievements = null;

	private static Coroutine s_coroutine_poll_local = null;
	private static Coroutine s_coroutine_poll_social = null;

	private static bool s_social_achievments_added = false;

	public static int NumUnclaimedAchievements { get; private set; }

	public static Achievement[] Achievements { get { return s_achievements; } }

	public static void setup()
	{
		// add_listeners() unsubscribes first, so calling setup() again does not register the
		// handlers twice.
		add_listeners();

		s_achievements = new Achievement[0];

		AchievementDefinitionLineage[] achievement_definition_lineages = ManagerSingleton<AchievementManager>.Data.m_achievement_definitions;

		for(int i = 0; i < achievement_definition_lineages.Length; ++i)
		{
			AchievementDefinitionLineage achievement_definition_lineage = achievement_definition_lineages[i];

			// Definitions with an Invalid lineage are always included, while the others are
			// included only when their lineage is available.
			if(achievement_definition_lineage.LineageType != LineageType.Invalid && LineageManager.is_lineage_available(achievement_definition_lineage.LineageType) == false)
			{
				continue;
			}

			// Appends this lineage's achievements to s_achievements and writes the grown array
			// back through the ref.
			CollectionHelper.add_range<Achievement, Achievement>(s_achievements, achievement_definition_lineage.Achievements, ref s_achievements);
		}
		
		SortingHelper.sort(s_achievements, SortType.Weight, true);

		for(int i = 0; i < s_achievements.Length; ++i)
		{
			Achievement achievement = s_achievements[i];
			// Runs after sorting and before the polls start, so that every achievement has its
			// save keys before it is read.
			achievement.setup();
		}

		Singleton<AchievementsManager>.Instance.initialize(string.Empty);

		ManagerSingleton<AchievementManager>.start_coroutine(poll_achievements_local_coroutine(), ref s_coroutine_poll_local);
		ManagerSingleton<AchievementManager>.start_coroutine(poll_achievements_social_coroutine(), ref s_coroutine_poll_social);
	}

	public static void localize_strings()
	{
		for(int i = 0; i < s_achievements.Length; ++i)
		{
			s_achievements[i].localize_strings();
		}
	}

	// ----------------------------------------------
	// AchievementManager.on_stop_all_coroutines
	// ----------------------------------------------
	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();
		
		// Drops the handles to coroutines that have been stopped.
		s_coroutine_poll_local = null;
		s_coroutine_poll_social = null;
	}
	
	// ----------------------------------------------
	// AchievementManager.add_listeners
	// ----------------------------------------------
	private static void add_listeners()
	{
		remove_listeners();

		Achievement.on_achievement_claimed_event += on_achievement_claimed_listener;
		GameSocialManager.on_game_social_login_complete_event += on_game_social_login_complete_listener;
	}

	// ----------------------------------------------
	// AchievementManager.remove_listeners
	// ----------------------------------------------
	private static void remove_listeners()
	{
		Achievement.on_achievement_claimed_event -= on_achievement_claimed_listener;
		GameSocialManager.on_game_social_login_complete_event -= on_game_social_login_complete_listener;
	}

	// ----------------------------------------------
	// AchievementManager.check_achievements
	// ----------------------------------------------
	private static void check_achievements()
	{
		// Reset on each pass, so the count holds achievements that have at least one unclaimed
		// tier, not the number of unclaimed tiers.
		NumUnclaimedAchievements = 0;

		for(int i = 0; i < s_achievements.Length; ++i)
		{
			// Skips fully claimed achievements, which have nothing left to reach or claim.
			if(s_achievements[i].IsComplete == true)
			{
				continue;
			}

			s_achievements[i].check_tier_progress();

			if(s_achievements[i].IsReady == true)
			{
				++NumUnclaimedAchievements;
			}
		}
	}

	// ----------------------------------------------
	// AchievementManager.check_achievements_social
	// ----------------------------------------------
	private static void check_achievements_social(bool is_first_check)
	{
		// Registration happens through init_social_achievements(), which runs on login or from the
		// social poll.
		if(s_social_achievments_added == false || GameSocialManager.IsLoggedIn == false)
		{
			return;
		}

		int num_achievements_completed = 0;

		for(int i = 0; i < ACHIEVEMENTS_SOCIAL.Length; ++i)
		{
			AchievementSocial achievement_social = ACHIEVEMENTS_SOCIAL[i];

			double stat_value = 0;

			// Uses the global statistic only for lineage-free entries whose statistic is supported
			// globally, and otherwise uses the per-lineage value.
			if(achievement_social.LineageType == LineageType.Invalid && Statistics.is_statistic_supported_globaly(achievement_social.StatisticType) == true)
			{
				stat_value = Statistics.get_statistic(achievement_social.StatisticType);
			}
			else
			{
				stat_value = Statistics.get_statistic(achievement_social.LineageType, achievement_social.StatisticType);
			}

			if(stat_value < achievement_social.GoalValue)
			{
				continue;
			}

			// On the first check, every goal that has been met is reported again, and later checks
			// report only those the platform does not yet show as completed.
			if(is_first_check || Singleton<AchievementsManager>.Instance.is_achievement_completed(achievement_social.Id) == false)
			{
				Singleton<AchievementsManager>.Instance.complete_achievement(achievement_social.Id, true);
			}

			// Counts every goal that has been met, including those already completed, so it can be
			// compared with the full list below.
			++num_achievements_completed;
		}

		// After the first check, the meta achievement is not reported again once it is completed.
		if(is_first_check == false && Singleton<AchievementsManager>.Instance.is_achievement_completed(ACHIEVEMENT_MASTER_OF_THE_UNIVERSE) == true)
		{
			return;
		}

		if(num_achievements_completed >= ACHIEVEMENTS_SOCIAL.Length)
		{
			Singleton<AchievementsManager>.Instance.complete_achievement(ACHIEVEMENT_MASTER_OF_THE_UNIVERSE, true);
		}
	}

	// ----------------------------------------------
	// AchievementManager.init_social_achievements
	// ----------------------------------------------
	private static void init_social_achievements()
	{
		// Runs once, because the flag is set only after every entry and the meta achievement have
		// been added.
		if(s_social_achievments_added == true)
		{
			return;
		}

		for(int i = 0; i < ACHIEVEMENTS_SOCIAL.Length; ++i)
		{
			AchievementSocial achievement_social = ACHIEVEMENTS_SOCIAL[i];

			double stat_value = 0;

			if(achievement_social.LineageType == LineageType.Invalid && Statistics.is_statistic_supported_globaly(achievement_social.StatisticType) == true)
			{
				stat_value = Statistics.get_statistic(achievement_social.StatisticType);
			}
			else
			{
				stat_value = Statistics.get_statistic(achievement_social.LineageType, achievement_social.StatisticType);
			}
			
			bool is_achievement_complete = stat_value >= achievement_social.GoalValue;
			
			// Registers each achievement with a target of 1 and a progress of 1 or 0, depending on
			// whether its goal is already met.
			Singleton<AchievementsManager>.Instance.add_achievement(achievement_social.Id, 1.0f, is_achievement_complete ? 1.0f : 0.0f, string.Empty, true);
		}
		
		Singleton<AchievementsManager>.Instance.add_achievement(ACHIEVEMENT_MASTER_OF_THE_UNIVERSE, 1.0f, string.Empty, true);

		s_social_achievments_added = true;
	}

	// ----------------------------------------------
	// AchievementManager.poll_achievements_local_coroutine
	// ----------------------------------------------
	private static IEnumerator poll_achievements_local_coroutine()
	{
		// Waits once before the first check, to give setup time to finish.
		yield return TimeHelper.WAIT_FOR_SECONDS_05;

		check_achievements();

		while(true)
		{
			yield return WAIT_FOR_POLL_LOCAL;

			check_achievements();
		}
	}

	// ----------------------------------------------
	// AchievementManager.poll_achievements_social_coroutine
	// ----------------------------------------------
	private static IEnumerator poll_achievements_social_coroutine()
	{
		yield return TimeHelper.WAIT_FOR_SECONDS_05;

		init_social_achievements();

		yield return TimeHelper.WAIT_FOR_SECONDS_05;

		check_achievements_social(true);

		while(true)
		{
			// Snapshot taken before the wait, so that a social check runs only if the local poll
			// changed the unclaimed count during the wait.
			int prev_unclaimed_achievements = NumUnclaimedAchievements;

			yield return WAIT_FOR_POLL_SOCIAL;
			
			if(prev_unclaimed_achievements == NumUnclaimedAchievements)
			{
				continue;
			}

			// Retries registration here in case it did not complete on login.
			init_social_achievements();
			
			check_achievements_social(false);
		}
	}

	// ----------------------------------------------
	// AchievementManager.on_achievement_claimed_listener
	// ----------------------------------------------
	private static void on_achievement_claimed_listener(Achievement achievement, int tier)
	{
		// Refreshes NumUnclaimedAchievements right after a claim instead of waiting for the next
		// local poll.
		check_achievements();
		check_achievements_social(false);
	}

	// ----------------------------------------------
	// AchievementManager.on_game_social_login_complete_listener
	// ----------------------------------------------
	private static void on_game_social_login_complete_listener()
	{
		init_social_achievements();
	}

	#endregion
}
