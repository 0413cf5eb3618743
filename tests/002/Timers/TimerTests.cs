/*
 * Exercises TimerManager's registry of named timers. Stopwatches are driven by passing frames,
 * raise alert and finish events, and follow pause and recurrence rules. Network timers count from
 * the confirmed network date. The constructor initializes the registry and hooks the static
 * stopwatch events into m_events, and Dispose removes those hooks. restart saves and then resets
 * the registry's static state before calling init, which shows what survives a save and reload;
 * each test cancels its timers by id.
 */
using System;
using System.Collections.Generic;
using CyleBex;
using Xunit;

// Timers: CyleBex.TimerManager's stopwatches and network timers, counted by frames, saved on
// pause and rebuilt from the save at the next start.
public class TimerTests : IDisposable
{
	/// <summary>
	/// Records events as "alert id" or "finished id", in the order they are raised.
	/// </summary>
	private readonly List<string> m_events = new List<string>();
	/// <summary>
	/// The handlers are kept in fields so that Dispose removes the same delegates the constructor
	/// added.
	/// </summary>
	private readonly Action<string> m_finished;
	private readonly Action<string> m_alert;

	public TimerTests()
	{
		World.start();
		TimerManager.init();
		m_finished = id => m_events.Add("finished " + id);
		m_alert = id => m_events.Add("alert " + id);
		TimerStopwatch.on_timer_finished_event += m_finished;
		TimerStopwatch.on_timer_alert_reached_event += m_alert;
	}

	public void Dispose()
	{
		TimerStopwatch.on_timer_finished_event -= m_finished;
		TimerStopwatch.on_timer_alert_reached_event -= m_alert;
	}

	/// <summary>Saves as a pause does, then starts the registry afresh from the save.</summary>
	private static void restart()
	{
		TimerManager.save_data();
		// The statics are replaced only after saving, so the save holds the live timers.
		World.set_static(typeof(TimerManager), "s_timers", new Dictionary<string, Timer>());
		World.set_static(typeof(TimerManager), "s_inited", false);
		TimerManager.init();
	}

	[Fact]
	public void a_stopwatch_alerts_and_finishes_with_frames_and_a_persistent_one_survives_a_restart()
	{
		// hatch lasts 2 s with an alert at 1 s: after 1.2 s only the alert has fired, and after
		// 2.2 s it has finished with no time left.
		TimerManager.add_stopwatch_timer("hatch", TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(1));
		TimerManager.add_stopwatch_timer("shop", TimeSpan.FromSeconds(100));
		TimerManager.add_stopwatch_timer("toast", TimeSpan.FromSeconds(100), persistent: false);
		World.seconds(1.2f);
		Assert.Equal(new[] { "alert hatch" }, m_events);
		World.seconds(1.0f);
		Assert.Equal(new[] { "alert hatch", "finished hatch" }, m_events);
		Assert.Equal(TimeSpan.Zero, TimerManager.get_time_remaining("hatch"));

		restart();
		double shop = TimerManager.get_time_remaining("shop").TotalSeconds;
		// shop had 100 s and 2.2 s have passed, leaving 97.8 s, hence the 97 to 98 range.
		Assert.InRange(shop, 97.0, 98.0);
		Assert.Equal(TimeSpan.FromSeconds(100), TimerManager.get_original_duration("shop"));
		// toast was not persistent, so after the restart it is unknown and its duration reads as
		// zero.
		Assert.Equal(TimeSpan.Zero, TimerManager.get_original_duration("toast"));
		World.seconds(1.0f);
		Assert.InRange(TimerManager.get_time_remaining("shop").TotalSeconds, shop - 1.1, shop - 0.9);
		TimerManager.cancel_timer("shop");
		TimerManager.cancel_timer("toast");
		TimerManager.cancel_timer("hatch");
	}

	[Fact]
	public void paused_stopwatches_hold_unless_made_unpausable_and_a_recurring_one_starts_over()
	{
		TimerManager.add_stopwatch_timer("held", TimeSpan.FromSeconds(10));
		TimerManager.add_stopwatch_timer("runs", TimeSpan.FromSeconds(10), pausable: false);
		TimerManager.add_stopwatch_timer("again", TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(0.5), recurring: true);
		// During the 1 s pause held keeps all 10 s, while runs, being unpausable, drops to about 9
		// s.
		TimerManager.pause_timers(true);
		World.seconds(1.0f);
		TimerManager.pause_timers(false);
		Assert.Equal(10.0, TimerManager.get_time_remaining("held").TotalSeconds, 3);
		Assert.InRange(TimerManager.get_time_remaining("runs").TotalSeconds, 8.9, 9.1);

		// again lasts 1 s with an alert at 0.5 s: over 2.1 s it alerts at 0.5 and finishes at 1.0,
		// then starts over and does both again by 2.0, leaving about 0.9 s.
		World.seconds(2.1f);
		Assert.Equal(new[] { "alert again", "finished again", "alert again", "finished again" }, m_events);
		Assert.True(TimerManager.get_time_remaining("again").TotalSeconds > 0.5);
		foreach (string id in new[] { "held", "runs", "again" })
		{
			TimerManager.cancel_timer(id);
		}
	}

	[Fact]
	public void an_id_keeps_its_first_timer_and_a_timer_without_time_is_refused()
	{
		TimerStopwatch first = TimerManager.add_stopwatch_timer("gift", TimeSpan.FromSeconds(30));
		// Adding an id that already exists returns the existing timer and keeps its 30 s duration.
		Assert.Same(first, TimerManager.add_stopwatch_timer("gift", TimeSpan.FromSeconds(5)));
		Assert.Equal(TimeSpan.FromSeconds(30), TimerManager.get_original_duration("gift"));
		// A zero duration or an empty id is refused with null.
		Assert.Null(TimerManager.add_stopwatch_timer("none", TimeSpan.Zero));
		Assert.Null(TimerManager.add_stopwatch_timer(string.Empty, TimeSpan.FromSeconds(5)));
		TimerManager.cancel_timer("gift");
		// gift was cancelled before saving, so it does not come back after the restart.
		restart();
		Assert.Equal(TimeSpan.Zero, TimerManager.get_original_duration("gift"));
	}

	[Fact]
	public void a_network_timer_counts_from_the_network_date_and_survives_a_restart()
	{
		DateTime network_date = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
		// The network clock's properties are set through reflection, so the confirmed date is
		// taken at the current frame time; the finally block clears the login-date flag again.
		typeof(NetworkTime).GetProperty("LastConfirmedDate").SetValue(null, network_date);
		typeof(NetworkTime).GetProperty("TimeOfLastConfirmedDate").SetValue(null, UnityEngine.Time.time);
		typeof(NetworkTime).GetProperty("IsLoginDateSet").SetValue(null, true);
		try
		{
			TimerManager.add_network_timer("chest", TimeSpan.FromHours(1));
			// The target is the confirmed network date plus the duration, one hour later, and the
			// restart keeps both the target and the duration.
			Assert.Equal(network_date.AddHours(1), TimerManager.get_target_date("chest"));

			restart();
			Assert.Equal(TimeSpan.FromHours(1), TimerManager.get_original_duration("chest"));
			Assert.Equal(network_date.AddHours(1), TimerManager.get_target_date("chest"));
			TimerManager.cancel_timer("chest");
		}
		finally
		{
			typeof(NetworkTime).GetProperty("IsLoginDateSet").SetValue(null, false);
		}
	}

	[Fact]
	public void a_network_timer_started_after_the_last_date_query_finishes_when_it_is_due()
	{
		NetworkTime.initialize();
		World.set_connected(true);
		DateTime network_date = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
		float confirmed_at = UnityEngine.Time.time;
		typeof(NetworkTime).GetProperty("LastConfirmedDate").SetValue(null, network_date);
		typeof(NetworkTime).GetProperty("TimeOfLastConfirmedDate").SetValue(null, confirmed_at);
		typeof(NetworkTime).GetProperty("IsLoginDateSet").SetValue(null, true);
		var finished = new List<string>();
		Action<string> on_finished = id => finished.Add(id);
		TimerNetwork.on_timer_finished_event += on_finished;
		try
		{
			// Five seconds pass after confirmation before the 4 s timer starts, so it is due once
			// the network date is nine seconds past confirmation.
			World.seconds(5f);
			TimerManager.add_network_timer("gift", TimeSpan.FromSeconds(4));
			// Each date query is answered with the time server's clock.
			float until = UnityEngine.Time.time + 5.5f;
			while (UnityEngine.Time.time < until)
			{
				// Each frame the date is set to the confirmed date plus the elapsed frame time, so
				// the date tracks the frames.
				World.set_static(typeof(NetworkStateManager), "s_network_date", network_date.AddSeconds(UnityEngine.Time.time - confirmed_at));
				World.frames(1);
			}

			// The finish event fires exactly once within the 5.5 s.
			Assert.Equal(new[] { "gift" }, finished);
			TimerManager.cancel_timer("gift");
		}
		finally
		{
			TimerNetwork.on_timer_finished_event -= on_finished;
			World.set_static(typeof(NetworkStateManager), "s_network_date", default(DateTime));
			typeof(NetworkTime).GetProperty("IsLoginDateSet").SetValue(null, false);
			World.set_connected(false);
		}
	}
}
