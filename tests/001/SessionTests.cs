using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Start and sessions: the session count, install time, the game's clock, the daily reset
/// ("midnight", 04:00 UTC) and the time-cheat check that a resume runs.
/// </summary>
[Collection("Game")]
public class SessionTests
{
	const string SAVE_KEY_LOG_OUT = "Main::LogOut";

	[Fact]
	public void start_sets_install_time_and_a_resume_after_half_an_hour_is_a_new_session()
	{
		Assert.True(Main.InstallTime > 0.0);
		Assert.True(Main.InstallDate <= DateTime.UtcNow && Main.InstallDate > DateTime.UtcNow.AddDays(-1));
		double current = Main.CurrentTime;
		GameFixture.frames(30);
		Assert.True(Main.CurrentTime > current);
		Assert.True(Math.Abs((Main.Date - DateTime.UtcNow).TotalHours) < 1.0);

		resume();
		int session = Main.Session;
		// A fresh save holds no session: the start's count makes the first session 1.
		SaveSystem.delete_key("Main::Session");
		Assert.Equal(0, Main.Session);
		SaveSystem.set_int("Main::Session", session);
		int played = SessionManager.get_num_sessions_played();
		Assert.True(session >= 1);
		resume();
		Assert.Equal(session, Main.Session);
		// The library's own count takes every resume as a session.
		Assert.Equal(played + 1, SessionManager.get_num_sessions_played());

		float frame = EngineLoop.FixedFrameTime;
		try {
			EngineLoop.FixedFrameTime = 60f;
			GameFixture.frames(31);
		} finally {
			EngineLoop.FixedFrameTime = frame;
		}
		resume();
		Assert.Equal(session + 1, Main.Session);
		Assert.True(Main.SecondsCurrentSession < 60.0);
	}

	[Fact]
	public void midnight_is_the_next_four_oclock_utc_within_a_day()
	{
		GameFixture.frames(1);
		Assert.InRange(Main.SecondsUntilMidnight, 0.0, 24.0 * 60.0 * 60.0);
		DateTime now = Main.Date;
		DateTime expected = new DateTime(now.Year, now.Month, now.Day, 4, 0, 0);
		if (expected < now) expected = expected.AddDays(1);
		Assert.InRange((Main.get_date(Main.Midnight) - expected).TotalSeconds, -1.0, 1.0);
	}

	[Fact]
	public void resume_counts_a_time_cheat_only_for_a_clock_turned_back_a_day()
	{
		int count = Main.TimeCheatCounter;
		try {
			// Last log-out half an hour ahead of the device clock (set while in the background, after
			// the game saved its own there): not a cheat.
			resume(() => SaveSystem.set_date(SAVE_KEY_LOG_OUT, DateTime.UtcNow.AddMinutes(30)));
			Assert.Equal(count, Main.TimeCheatCounter);
			Assert.False(Main.IsTimeCheater);

			// Two days ahead (the device clock was turned back): counted, and this session is a cheat.
			resume(() => SaveSystem.set_date(SAVE_KEY_LOG_OUT, DateTime.UtcNow.AddDays(2)));
			Assert.Equal(count + 1, Main.TimeCheatCounter);
			Assert.True(Main.IsTimeCheater);
			Assert.True(Main.SecondsOutOfSync >= 364.0 * 24.0 * 60.0 * 60.0);

			// The cheat session lasts until the game restarts: a later honest resume keeps it.
			SaveSystem.delete_key(SAVE_KEY_LOG_OUT);
			resume();
			Assert.True(Main.IsTimeCheater);
		} finally {
			// Only a restart ends a cheat session; the shared game is put back as it was.
			typeof(Main).GetField("s_is_cheat_session", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			SaveSystem.set_int("Main::TimeCheatCount", count);
			SaveSystem.delete_key(SAVE_KEY_LOG_OUT);
			resume();
		}
		Assert.False(Main.IsTimeCheater);
		Assert.True(Math.Abs((Main.Date - DateTime.UtcNow).TotalHours) < 1.0);
	}

	[Fact]
	public void a_player_with_as_many_counted_cheats_as_allowed_stays_a_time_cheater()
	{
		int count = Main.TimeCheatCounter;
		try {
			SaveSystem.set_int("Main::TimeCheatCount", (int)ABVariables.TIME_CHEAT_COUNT.Value - 1);
			GameFixture.frames(1);
			Assert.False(Main.IsTimeCheater);
			SaveSystem.set_int("Main::TimeCheatCount", (int)ABVariables.TIME_CHEAT_COUNT.Value);
			GameFixture.frames(1);
			Assert.True(Main.IsTimeCheater);
		} finally {
			SaveSystem.set_int("Main::TimeCheatCount", count);
			GameFixture.frames(1);
		}
		Assert.False(Main.IsTimeCheater);
	}

	[Fact]
	public void network_time_is_confirmed_by_the_time_server_again_after_a_resume()
	{
		// The library's tests hold NetworkStateManager's own network check; this one lets it run.
		var held = typeof(NetworkStateManager).GetField("s_connection_test_in_progress", BindingFlags.NonPublic | BindingFlags.Static);
		var connected = typeof(NetworkStateManager).GetField("s_currently_connected", BindingFlags.NonPublic | BindingFlags.Static);
		object was_held = held.GetValue(null), was_connected = connected.GetValue(null);
		try {
			if ((bool)was_held) held.SetValue(null, false);
			confirm_after_resume();
		} finally {
			held.SetValue(null, was_held);
			connected.SetValue(null, was_connected);
		}
	}

	static void confirm_after_resume()
	{
		Assert.True(wait_for(() => NetworkTime.IsLoginDateSet));
		GameFixture.frames(30);
		float confirmed = NetworkTime.TimeOfLastConfirmedDate;
		// A resume drops the confirmation; the server is asked again (at the latest on the 120 s
		// heartbeat when a connection test was under way).
		resume();
		Assert.True(wait_for(() => NetworkTime.IsLoginDateSet && NetworkTime.TimeOfLastConfirmedDate > confirmed));
		Assert.True(Math.Abs((NetworkTime.ProjectedDate - DateTime.UtcNow).TotalMinutes) < 1.0);
	}

	static bool wait_for(Func<bool> condition)
	{
		var until = DateTime.UtcNow.AddSeconds(30);
		while (!condition() && DateTime.UtcNow < until) {
			GameFixture.frames(10);
			System.Threading.Thread.Sleep(2);
		}
		return condition();
	}

	static void resume(Action in_background = null)
	{
		EngineLoop.Pause(true);
		GameFixture.frames(2);
		in_background?.Invoke();
		EngineLoop.Pause(false);
		GameFixture.frames(2);
	}
}
