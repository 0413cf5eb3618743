/*
 * Runs SampleSuite and ChainSuite through the in-game framework while frames advance, then checks
 * the result each run reports. The first test goes through UnitTestManager with SampleSuiteMethod
 * as the tag. It checks counts, names, failure details and hook calls, then runs again to show the
 * first reporter gets nothing more. The second test builds a TestSuite directly and listens to its
 * static completion event to see where phase chains stop.
 */
using System.Linq;
using UnitTest;
using Xunit;
using Assert = Xunit.Assert;

// The in-game unit-test framework: UnitTestManager finds the TestCase classes, TestSuite runs
// their tagged methods (phases waiting on frames) and the reporter gets one result.
public class UnitTestFrameworkTests
{
	public UnitTestFrameworkTests()
	{
		World.start();
		// SampleSuite's counters are static, so they are reset before each test.
		SampleSuite.clear();
	}

	[Fact]
	public void the_manager_runs_a_suite_over_frames_and_reports_passes_and_failures_once()
	{
		var reporter = new CapturingReporter();
		UnitTest.UnitTestManager.execute_unit_tests(reporter, new[] { typeof(SampleSuiteMethod) });
		Assert.True(UnitTest.UnitTestManager.IsUnitTestingActive);
		World.seconds(2f);

		Assert.False(UnitTest.UnitTestManager.IsUnitTestingActive);
		Assert.Equal(1, reporter.Reports);
		TestResult result = reporter.Got;
		// Five runs are the four tagged methods plus the phase of waits, whose success is recorded
		// under waits a second time.
		Assert.Equal(5, result.NumTestsRun);
		Assert.Equal(new[] { "adds_up", "waits", "waits" }, result.SuccessfulTests[typeof(SampleSuite)].OrderBy(x => x));
		var failed = result.FailedTests[typeof(SampleSuite)];
		Assert.Equal(new[] { "fails_a_check", "throws" }, failed.Select(f => f.MethodName).OrderBy(x => x));
		TestException check = Assert.IsType<TestException>(failed.Single(f => f.MethodName == "fails_a_check").Exception);
		// A failed check yields a TestException whose description names the class, the method and
		// the file.
		Assert.StartsWith("Failed: SampleSuite.fails_a_check() in File: SampleSuite.cs on Line: ", check.Description);
		Assert.IsType<System.InvalidOperationException>(failed.Single(f => f.MethodName == "throws").Exception);
		Assert.Equal("Ran 5 tests, 3 succeeded, 2 failed.", result.get_short_summary());

		Assert.Equal(1, SampleSuite.ClassSetups);
		Assert.Equal(1, SampleSuite.ClassShutdowns);
		// setup and shutdown ran four times, once per tagged method, and not again for the phase.
		Assert.Equal(4, SampleSuite.Setups);
		Assert.Equal(4, SampleSuite.Shutdowns);
		// The phase ran at least its 1 s delay after waits started.
		Assert.True(SampleSuite.PhaseChecked - SampleSuite.PhaseStarted >= 1f);

		// A second run reports once too: the first run's listener has let go.
		var second = new CapturingReporter();
		UnitTest.UnitTestManager.execute_unit_tests(second, new[] { typeof(SampleSuiteMethod) });
		World.seconds(2f);
		Assert.Equal(1, reporter.Reports);
		Assert.Equal(1, second.Reports);
	}

	[Fact]
	public void a_phase_that_names_a_tagged_test_or_no_method_ends_the_chain()
	{
		// Only ChainMethod-tagged methods are added, so second could be reached only through a
		// phase.
		var suite = new TestSuite(new[] { typeof(ChainMethod) });
		suite.add_all_tests_from_case(new ChainSuite());
		TestResult got = null;
		System.Action<TestReporter, TestResult> done = (r, result) => got = result;
		TestSuite.on_suite_run_complete_event += done;
		try
		{
			ChainSuite.Runs.Clear();
			suite.run(null, null);
			World.seconds(1f);
		}
		finally
		{
			TestSuite.on_suite_run_complete_event -= done;
		}

		Assert.NotNull(got);
		// first names second, which carries UnitTestMethod, and to_nowhere names no method;
		// neither chain goes on, so only the two starting methods ran.
		Assert.Equal(new[] { "first", "to_nowhere" }, ChainSuite.Runs.OrderBy(x => x));
	}
}

[System.AttributeUsage(System.AttributeTargets.Method)]
public class ChainMethod : System.Attribute { }

public class ChainSuite : TestCase
{
	public static readonly System.Collections.Generic.List<string> Runs = new System.Collections.Generic.List<string>();

	[ChainMethod]
	public TestCasePhase first()
	{
		Runs.Add("first");
		return new TestCasePhase("second", 0f);
	}

	[UnitTestMethod]
	public void second()
	{
		Runs.Add("second");
	}

	[ChainMethod]
	public TestCasePhase to_nowhere()
	{
		Runs.Add("to_nowhere");
		return new TestCasePhase("missing_method", 0f);
	}
}
