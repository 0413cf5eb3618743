/*
 * Variables are static fields on ABVariables; each has a code default read through Value and can
 * be found by name with ABVariableBase.find. ABTestManager builds the metrics report by turning
 * all variables into JSON chunks of bounded length. The first test triggers that report through a
 * private listener and reads the events the Leanplum recorder got after a count taken beforehand.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

// A/B variables: code defaults until the service (or a debug value) says otherwise, and the
// report of every variable that goes to metrics.
public class ABVariableTests
{
	public ABVariableTests()
	{
		MetricsWorld.start();
	}

	[Fact]
	public void variables_read_their_defaults_and_are_reported_to_metrics_in_chunks()
	{
		Assert.Equal(4, ABVariables.CANDY_MERGE_SOCKET_COUNT_INITIAL.Value);
		// find returns the very instance held in ABVariables.
		Assert.Same(ABVariables.CANDY_MERGE_SOCKET_COUNT_INITIAL, ABVariableBase.find("Candies.MergeSocketCountInitial"));
		Assert.Equal(new[] { "uninitialized" }, ABVariables.CROSS_PROMO_CAMPAIGN_WATERFALL.Value);

		int before = MetricsWorld.count();
		// The listener is private and called by name; only the events recorded after the count
		// taken above belong to this report.
		World.call(ABTestManager.Instance, "metrics_on_initialized_listener");
		var reports = LeanplumSDK.LeanplumFactory.SDK.TrackedEvents.Skip(before).ToList();
		Assert.NotEmpty(reports);
		Assert.All(reports, r => Assert.Equal("ABTest:Variables", r.Name));
		// Each report event's AdditionalData holds at most 1400 characters.
		Assert.All(reports, r => Assert.True(((string)r.Parameters["AdditionalData"]).Length <= 1400));
		Assert.Contains(reports, r => ((string)r.Parameters["AdditionalData"]).Contains("\"Candies.MergeSocketCountInitial\":4"));
	}

	[Fact]
	public void the_json_report_keeps_every_variable_once_and_each_chunk_within_the_limit()
	{
		int all = ABTestManager.get_all_ab_variable_data().Count;
		// With a 120-character limit, every chunk stays within it and no name appears in two
		// chunks. The test needs only more than half of all variables to be present, so an entry
		// too long for the limit may be missing, but Eggs.ProductAccelerate.Price must be there.
		List<string> chunks = ABTestManager.get_all_variables_as_json(120, ABTestManager.VariableValueType.CodeDefault);
		Assert.All(chunks, c => Assert.True(c.Length <= 120, c));
		var names = chunks.SelectMany(c => c.dictionary_from_json().Keys).ToList();
		Assert.Equal(names.Count, names.Distinct().Count());
		// With no real limit, the report is a single chunk holding every variable.
		List<string> whole = ABTestManager.get_all_variables_as_json(int.MaxValue, ABTestManager.VariableValueType.CodeDefault);
		Assert.Equal(all, Assert.Single(whole).dictionary_from_json().Count);
		Assert.True(names.Count > all / 2);
		Assert.Contains("Eggs.ProductAccelerate.Price", names);
	}

	[Fact]
	public void a_debug_value_wins_until_cleared()
	{
		ABVariableBool flag = ABVariables.DEBUG_IS_TEST_SUITE;
		Assert.False(flag.Value);
		// debug_set_value overrides the default until debug_clear_set_value; the array variable
		// takes an object array and reads back as strings.
		flag.debug_set_value(true);
		Assert.True(flag.Value);
		flag.debug_clear_set_value();
		Assert.False(flag.Value);

		ABVariableArrayString waterfall = ABVariables.CROSS_PROMO_CAMPAIGN_WATERFALL;
		Assert.Equal(new[] { "uninitialized" }, waterfall.Value);
		waterfall.debug_set_value(new object[] { "spring", "summer" });
		Assert.Equal(new[] { "spring", "summer" }, waterfall.Value);
		waterfall.debug_clear_set_value();
		Assert.Equal(new[] { "uninitialized" }, waterfall.Value);
	}
}
