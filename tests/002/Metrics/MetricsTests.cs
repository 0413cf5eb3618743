/*
 * Metrics.track_event builds the event name from its type levels and event name, merges in the
 * global data and passes the event to the adapters; MetricsWorld.last and count read what the
 * Leanplum recorder got. Whether an event goes out also depends on the disabled list that
 * ABTestManager reads from a served variable, and on random sampling. The last two tests check
 * these.
 */
using System.Collections.Generic;
using Xunit;

// Metrics: events the game tracks go through Metrics to the Leanplum adapter and reach the
// Leanplum service (its stand-in records them).
public class MetricsTests
{
	public MetricsTests()
	{
		MetricsWorld.start();
	}

	[Fact]
	public void a_game_event_reaches_leanplum_named_by_its_types_with_its_data_value_and_the_global_data()
	{
		Metrics.add_global_event_data("Build", "qa");
		// The event's own Item, "sword", wins over the global one, while Build comes only from the
		// global data.
		Metrics.add_global_event_data("Item", "global");
		Metrics.track_event(new MetricEventData("Bought", "Shop", "Gems", "Pack", new Dictionary<string, string> { { "Item", "sword" } }, 5));

		var tracked = MetricsWorld.last();
		// Type levels come first in order, joined by colons, with the event name last; the int
		// value 5 arrives as 5.0.
		Assert.Equal("Shop:Gems:Pack:Bought", tracked.Name);
		Assert.Equal(5.0, tracked.Value);
		Assert.Equal("sword", tracked.Parameters["Item"]);
		Assert.Equal("qa", tracked.Parameters["Build"]);
	}

	[Fact]
	public void a_missing_type_level_ends_the_name_there_and_a_double_value_is_sent_as_is()
	{
		// An empty first type ends the chain at once, so "Skipped" and "Also" are dropped and the
		// name is just "Opened".
		Metrics.track_event(new MetricEventData("Opened", string.Empty, "Skipped", "Also", new Dictionary<string, string>(), 2.5));
		Assert.Equal("Opened", MetricsWorld.last().Name);
		Assert.Equal(2.5, MetricsWorld.last().Value);

		// An empty second type keeps "Menu" and drops "Lost"; null data is accepted, and no value
		// gives 0.0.
		Metrics.track_event(new MetricEventData("Closed", "Menu", string.Empty, "Lost", null));
		Assert.Equal("Menu:Closed", MetricsWorld.last().Name);
		Assert.Equal(0.0, MetricsWorld.last().Value);
	}

	[Fact]
	public void events_the_service_lists_as_disabled_are_not_sent()
	{
		// The list is read when the listener runs, so it still applies after the variable is
		// unserved; the empty entry between the commas does not disable the empty name.
		MetricsWorld.serve(ABVariables.LEANPLUM_DISABLED_EVENTS, "Spam,,Noise");
		World.call(ABTestManager.Instance, "on_variables_changed_and_no_downloads_pending_listener");
		MetricsWorld.unserve(ABVariables.LEANPLUM_DISABLED_EVENTS);

		int before = MetricsWorld.count();
		Metrics.track_event(new MetricEventData("Spam", "Ads"));
		Metrics.track_event(new MetricEventData("Noise"));
		Assert.Equal(before, MetricsWorld.count());
		Assert.True(ABTestManager.Instance.is_event_enabled(string.Empty));
		Metrics.track_event(new MetricEventData("Signal"));
		Assert.Equal("Signal", MetricsWorld.last().Name);
	}

	[Fact]
	public void a_player_is_sampled_in_while_the_shared_threshold_is_at_most_the_adapters()
	{
		var adapters = (List<MetricsAdapterBase>)World.get(Metrics.Instance, "m_adapters");
		LeanplumMetricsAdapter adapter = (LeanplumMetricsAdapter)adapters[0];
		// Metrics' RandomSamplingThreshold is set by reflection. The adapter sends while that
		// shared threshold is at most its own, so 50 against 50 sends and 51 does not. Both values
		// are restored in finally because later tests share these objects.
		var threshold = typeof(Metrics).GetProperty("RandomSamplingThreshold");
		int own = Metrics.Instance.RandomSamplingThreshold;
		try
		{
			adapter.set_random_sampling_threshold(50);
			threshold.SetValue(Metrics.Instance, 50);
			Assert.True(adapter.can_send_event());
			threshold.SetValue(Metrics.Instance, 51);
			Assert.False(adapter.can_send_event());
			int before = MetricsWorld.count();
			Metrics.track_event(new MetricEventData("Sampled"));
			Assert.Equal(before, MetricsWorld.count());

			// With LEANPLUM_METRICS_ENABLED served false, the adapter refuses even at threshold 1.
			MetricsWorld.serve(ABVariables.LEANPLUM_METRICS_ENABLED, false);
			threshold.SetValue(Metrics.Instance, 1);
			Assert.False(adapter.can_send_event());
		}
		finally
		{
			MetricsWorld.unserve(ABVariables.LEANPLUM_METRICS_ENABLED);
			adapter.set_random_sampling_threshold(100);
			threshold.SetValue(Metrics.Instance, own);
		}
	}
}
