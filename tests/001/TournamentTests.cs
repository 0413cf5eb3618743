using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Tournaments run offline through the emulator (a development player's saved switch): the week's
/// phases follow the emulator's dates, the enrolled player is ranked among 500 emulated rivals, and
/// the prize of their league and percentile is claimed at the close.
/// </summary>
[Collection("Game")]
public class TournamentTests : IDisposable
{
	const string ALL_DAYS = "Sunday|Monday|Tuesday|Wednesday|Thursday|Friday|Saturday";

	static void start(DateTime date_active, string days = ALL_DAYS)
	{
		FeatureSetup.returning_player(TournamentManager.PLAYER_LEVEL_REQUIREMENT);
		FeatureSetup.set_ab(ABVariables.TOURNAMENT_DAYS, days);
		FeatureSetup.bundle_on_disk("tournaments");
		EngineLoop.IsDebugBuild = true;
		SaveSystem.set_bool("TournamentManager::IsEmulating", true);
		TournamentEmulator.DateActive = date_active;
		TournamentManager.setup();
		GameFixture.frames(3);
	}

	/// <summary>
	/// The enrolment handler of the game (a reset of the active lineage); nothing in this version
	/// raises the event it was written for, so the test calls it as that event would.
	/// </summary>
	static void enroll()
	{
		typeof(TournamentManager).GetMethod("on_player_complete_listener", BindingFlags.NonPublic | BindingFlags.Static)
			.Invoke(null, new object[] { true, null });
	}

	public void Dispose()
	{
		TournamentEmulator.PercentileOverride = Percentile.Invalid;
		SaveSystem.set_bool("TournamentManager::IsEmulating", false);
		EngineLoop.IsDebugBuild = false;
		FeatureSetup.set_ab(ABVariables.TOURNAMENT_DAYS, null);
		TournamentManager.setup();
		GameFixture.frames(3);
		FeatureSetup.restore_player();
	}

	[Fact]
	public void an_emulated_tournament_enrolls_ranks_and_pays_the_prize_at_the_close()
	{
		int enrolled = 0;
		Action on_enroll = () => enrolled++;
		TournamentManager.on_tournament_enroll_event += on_enroll;
		try {
			start(Main.Date);
			Assert.Equal(FeatureState.Active, TournamentManager.FeatureState);
			Assert.True(TournamentManager.is_enroll_available(LineageType.Earth));

			enroll();
			Assert.True(TournamentManager.IsEnrolled);
			Assert.Equal(1, enrolled);
			Assert.Equal(TierType.Bronze, TournamentManager.CurrentLeague.TierType);

			TournamentLeaderboard board = null;
			TournamentManager.request_leaderboard(x => board = x);
			Assert.InRange(board.Global.Count, 1, 5);
			Assert.Contains(board.Global, x => x.UniqueID == PlayerManager.UserID);

			TournamentEmulator.PercentileOverride = Percentile.TopOne;
			TournamentManager.request_current_percentile();
			Assert.Equal(Percentile.TopOne, TournamentManager.CurrentPercentile);

			// Two minutes past scoring's close: the results are in.
			TournamentEmulator.DateActive = Main.Date.AddDays(-1).AddMinutes(-2);
			TournamentManager.request_dates();
			Assert.Equal(FeatureState.Concluding, TournamentManager.FeatureState);

			double premium = CurrencyManager.get_amount(CurrencyType.Premium);
			Assert.True(TournamentManager.claim_reward());
			Assert.Equal(premium + 50, CurrencyManager.get_amount(CurrencyType.Premium));
			Assert.False(TournamentManager.claim_reward());
		}
		finally {
			TournamentManager.on_tournament_enroll_event -= on_enroll;
		}
	}

	[Fact]
	public void the_phase_follows_the_dates_and_the_tournament_days()
	{
		start(Main.Date.AddHours(12));
		Assert.Equal(FeatureState.Preview, TournamentManager.FeatureState);

		int changes = 0;
		Action on_change = () => changes++;
		TournamentManager.on_tournament_state_changed_event += on_change;
		try {
			var phases = new[] {
				(Main.Date, FeatureState.Active),
				(Main.Date.AddDays(-1).AddSeconds(-30), FeatureState.Scoring),
				(Main.Date.AddDays(-1).AddMinutes(-2), FeatureState.Concluding),
				(Main.Date.AddDays(-5), FeatureState.Invalid),
			};
			foreach (var (date_active, state) in phases) {
				TournamentEmulator.DateActive = date_active;
				TournamentManager.request_dates();
				Assert.Equal(state, TournamentManager.FeatureState);
			}
			Assert.Equal(phases.Length, changes);
		}
		finally {
			TournamentManager.on_tournament_state_changed_event -= on_change;
		}

		// A tournament starting on a day the campaign does not hold it stays off.
		start(Main.Date, Main.Date.AddDays(1).DayOfWeek.ToString());
		Assert.Equal(FeatureState.Invalid, TournamentManager.FeatureState);
	}

	[Fact]
	public void a_player_earning_less_than_one_a_second_is_ranked_on_the_leaderboard()
	{
		start(Main.Date);
		enroll();
		Assert.True(TournamentManager.IsEnrolled);
		// A new player's best profit, as the heartbeat records it.
		TournamentManager.ProfitPerSecondMax = 0.5;

		TournamentLeaderboard board = null;
		TournamentManager.request_leaderboard(x => board = x);
		Assert.Contains(board.Global, x => x.UniqueID == PlayerManager.UserID);
	}

	[Fact]
	public void a_rank_fraction_maps_to_the_percentile_band_at_or_below_it()
	{
		Assert.Equal(Percentile.TopOne, TournamentManager.calculate_percentile(0.01f));
		Assert.Equal(Percentile.TopTwo, TournamentManager.calculate_percentile(0.015f));
		Assert.Equal(Percentile.TopTen, TournamentManager.calculate_percentile(0.1f));
		Assert.Equal(Percentile.TopNinety, TournamentManager.calculate_percentile(0.9f));
		Assert.Equal(Percentile.TopHundred, TournamentManager.calculate_percentile(0.95f));
	}
}
