using System;
using Xunit;

/// <summary>
/// Festivals: the campaign names a seasonal festival and its dates; with its bundle downloaded, a
/// player past the gates earns the festival's currency, which fills the objectives whose rewards
/// are then claimed; rewards built while it runs carry a festival currency bonus.
/// </summary>
[Collection("Game")]
public class FestivalTests : IDisposable
{
	static string date(double days) { return Main.Date.AddDays(days).ToString("o"); }

	static void start(double preview, double active, double concluding, double end)
	{
		FeatureSetup.returning_player(FestivalManager.PLAYER_LEVEL_REQUIREMENT);
		FeatureSetup.set_ab(ABVariables.FESTIVAL_TYPE, "Easter");
		FeatureSetup.set_ab(ABVariables.FESTIVAL_DATE_PREVIEW, date(preview));
		FeatureSetup.set_ab(ABVariables.FESTIVAL_DATE_ACTIVE, date(active));
		FeatureSetup.set_ab(ABVariables.FESTIVAL_DATE_CONCLUDING, date(concluding));
		FeatureSetup.set_ab(ABVariables.FESTIVAL_DATE_END, date(end));
		FeatureSetup.bundle_on_disk("festival_easter");
		FestivalManager.setup();
	}

	static void earn(double amount)
	{
		CurrencyManager.add_amount(CurrencyType.FestivalEaster, amount, CurrencySource.FestivalEaster);
	}

	public void Dispose()
	{
		FeatureSetup.set_ab(ABVariables.FESTIVAL_TYPE, null);
		FeatureSetup.set_ab(ABVariables.FESTIVAL_DATE_PREVIEW, null);
		FeatureSetup.set_ab(ABVariables.FESTIVAL_DATE_ACTIVE, null);
		FeatureSetup.set_ab(ABVariables.FESTIVAL_DATE_CONCLUDING, null);
		FeatureSetup.set_ab(ABVariables.FESTIVAL_DATE_END, null);
		FestivalManager.setup();
		FeatureSetup.restore_player();
	}

	[Fact]
	public void a_running_festival_fills_its_objectives_with_its_currency_and_pays_their_rewards()
	{
		start(-2, -1, 1, 2);
		Assert.Equal(FeatureState.Active, FestivalManager.FeatureState);
		Assert.Equal(CurrencyType.FestivalEaster, FestivalManager.ActiveCurrencyType);
		// Its tutorial steps are another job: taken down so none is left up in the shared game.
		TutorialManager.skip_tutorial_chain<TutorialFestival_00>();
		UiTests.back_to_map();

		int available = 0;
		Action<bool> on_available = x => available++;
		FestivalManager.on_festival_reward_available_event += on_available;
		try {
			// The festival's timer toast, on top, is its door: the launcher, then the objectives.
			var toast = HUD.Toaster.get<ToastFestivalTimer>();
			Assert.Equal(Toaster.Side.Top, toast.Side);
			toast.on_click();
			GameFixture.frames(30);
			ScreenManager.get<ScreenFestivalLauncher>().on_festival_objectives_click();
			GameFixture.frames(30);
			FestivalObjective.SubObjective first = FestivalManager.get_objectives()[0].SubObjectives[0];
			var row = ScreenManager.get<ScreenFestivalObjectives>().get_sorted_component_list<WidgetScrollableFestivalObjective>()[0];
			var goal = row.get_sorted_component_list<WidgetFestivalSubObjective>()[0];

			// A bronze reward built while the festival runs brings 5 of its currency besides.
			double festival = CurrencyManager.get_amount(CurrencyType.FestivalEaster);
			RewardCurrency.create(CurrencyType.Premium, 1, TierType.Bronze, 1).build(RewardSource.Quest).claim();
			Assert.Equal(festival + 5, CurrencyManager.get_amount(CurrencyType.FestivalEaster));
			earn(first.Goal - CurrencyManager.get_amount(CurrencyType.FestivalEaster));
			Assert.True(first.IsRewardReady);
			Assert.Equal(1, FestivalManager.NumUnclaimedRewards);
			Assert.Equal(1, available);

			double premium = CurrencyManager.get_amount(CurrencyType.Premium);
			goal.on_claim_click();
			Assert.True(GameFixture.frames_until(() => first.IsClaimed), "the goal's reward was not claimed");
			Assert.Equal(premium + 1, CurrencyManager.get_amount(CurrencyType.Premium));
			Assert.Equal(0, FestivalManager.NumUnclaimedRewards);
		}
		finally {
			FestivalManager.on_festival_reward_available_event -= on_available;
			UiTests.back_to_map();
		}
	}

	[Fact]
	public void the_phase_follows_the_dates_and_concluding_lasts_only_while_rewards_wait()
	{
		start(-1, 1, 2, 3);
		Assert.Equal(FeatureState.Preview, FestivalManager.FeatureState);
		Assert.Equal(0, FestivalManager.NumUnclaimedRewards);

		// Past the close with nothing left to claim, the festival is over.
		start(-3, -2, -1, 1);
		Assert.Equal(FeatureState.Invalid, FestivalManager.FeatureState);

		start(-4, -3, -2, -1);
		Assert.Equal(FeatureState.Invalid, FestivalManager.FeatureState);
	}

	[Fact]
	public void only_the_running_festival_currency_counts_and_a_new_festival_starts_from_zero()
	{
		start(-2, -1, 1, 2);
		earn(3);
		double amount = CurrencyManager.get_amount(CurrencyType.FestivalEaster);
		Assert.True(amount >= 3);
		CurrencyManager.add_amount(CurrencyType.FestivalHalloween, 3, CurrencySource.FestivalHalloween);
		Assert.Equal(0, CurrencyManager.get_amount(CurrencyType.FestivalHalloween));

		// The campaign's next Easter begins later: last one's currency and claims are gone.
		start(-1, 0.5 / 24, 1, 2);
		Assert.Equal(0, CurrencyManager.get_amount(CurrencyType.FestivalEaster));
		Assert.False(FestivalManager.get_objectives()[0].SubObjectives[0].IsClaimed);
	}
}
