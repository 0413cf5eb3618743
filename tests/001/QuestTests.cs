using System;
using System.Reflection;
using Xunit;

/// <summary>
/// Quests. In this version the quest feature is closed (QuestManager.IsAvailable answers false and
/// its level requirement is 999), so no quest is handed out; what still runs is the manager's setup
/// from its scene data, the daily quest rewards of the quests screen, the crate tiers, and the
/// quests' own progress and reward rules.
/// </summary>
[Collection("Game")]
public class QuestTests
{
	static QuestDefinition definition(string id)
	{
		var all = (QuestDefinition[])typeof(QuestManager).GetField("s_definitions", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		return Array.Find(all, x => x.UniqueID == id);
	}

	[Fact]
	public void the_manager_is_set_up_from_its_data_and_hands_out_no_quest_while_closed()
	{
		Assert.Equal(10d, QuestManager.get_quest_points(QuestCategory.Story));
		Assert.Equal(30d, QuestManager.get_quest_points_required(TierType.Bronze));
		Assert.NotNull(definition("Standard00"));

		CurrencyManager.add_amount(CurrencyType.Premium, 10, CurrencySource.Debug);
		GameFixture.frames(10);
		Assert.Empty(QuestManager.ActiveQuests);
		Assert.False(QuestManager.IsRewardDailyAvailable);
	}

	[Fact]
	public void the_daily_rewards_come_three_a_day_four_hours_apart_each_with_quest_points()
	{
		// A new day for the daily chain: a session test that runs the clock half an hour on can pass
		// the daily reset (04:00 UTC), which leaves the chain waiting from that later time.
		SaveSystem.set_double("QuestManager::TimeDailyReset", Main.CurrentTime - 1);
		Assert.Equal(0, QuestManager.CurrentDailyReward);
		for (int step = 0; step < 3; step++) {
			RewardBase reward = QuestManager.get_reward_daily();
			Assert.NotNull(reward);
			double points = CurrencyManager.get_amount(CurrencyType.QuestPoint);
			double premium = CurrencyManager.get_amount(CurrencyType.Premium);
			Assert.True(reward.claim());
			QuestManager.update_reward_daily_data((RewardCurrency)reward);
			Assert.Equal(points + 5, CurrencyManager.get_amount(CurrencyType.QuestPoint));
			Assert.InRange(CurrencyManager.get_amount(CurrencyType.Premium) - premium, 1, 2);
			if (step < 2) {
				Assert.Equal(step + 1, QuestManager.CurrentDailyReward);
				Assert.InRange(QuestManager.SecondsRemainingRewardDaily, 14399, 14400);
				Assert.Null(QuestManager.get_reward_daily());
				// Watching a video speeds the wait up.
				Assert.True(QuestManager.accelerate_reward_daily(14400));
			}
		}
		Assert.Equal(-1, QuestManager.CurrentDailyReward);
		Assert.True(QuestManager.SecondsRemainingRewardDaily > TimeHelper.SECONDS_IN_DAY);
		Assert.False(QuestManager.accelerate_reward_daily(0));
	}

	[Fact]
	public void the_first_quest_crates_rise_bronze_silver_gold()
	{
		var reward = new RewardCurrency(CurrencyType.Premium, 1, RewardSource.QuestCrate);
		int collected = QuestManager.NumRewardsCollected;
		var expected = new[] { TierType.Bronze, TierType.Bronze, TierType.Silver, TierType.Gold };
		for (int i = collected + 1; i < expected.Length; i++) {
			QuestManager.update_reward_data(reward);
			Assert.Equal(expected[i], QuestManager.TierTypeReward);
		}
		Assert.Equal(Math.Max(collected, expected.Length - 1), QuestManager.NumRewardsCollected);
	}

	[Fact]
	public void a_quest_counts_progress_up_to_its_goal_completes_once_and_pays_its_reward_and_points()
	{
		var quest = new Quest(definition("Standard00"));
		quest.activate();
		Assert.Equal(10d, quest.Goal);
		Assert.Equal(5d, quest.SkipPrice.Amount);

		int completed = 0;
		Action<Quest> on_complete = x => completed += x == quest ? 1 : 0;
		Quest.on_quest_complete_event += on_complete;
		try {
			quest.update_progress(3.7);
			Assert.Equal(3d, quest.Progress);
			Assert.Equal(4d, quest.SkipPrice.Amount);
			quest.update_progress(20);
			quest.update_progress(1);
			Assert.Equal(10d, quest.Progress);
			Assert.Equal(1, completed);
			Assert.Equal(QuestCompletionType.Gameplay, quest.QuestCompletionType);
			Assert.Equal(1d, quest.SkipPrice.Amount);
		}
		finally {
			Quest.on_quest_complete_event -= on_complete;
		}

		double points = CurrencyManager.get_amount(CurrencyType.QuestPoint);
		double premium = CurrencyManager.get_amount(CurrencyType.Premium);
		quest.claim_rewards();
		Assert.Equal(points + 10, CurrencyManager.get_amount(CurrencyType.QuestPoint));
		Assert.InRange(CurrencyManager.get_amount(CurrencyType.Premium) - premium, 1, 3);
	}
}
