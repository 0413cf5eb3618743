// A suite for the game's own unit-test framework (UnitTest.TestCase), picked out by its own
// attribute so that only these methods run; it counts the framework's calls into it.
using System;
using UnitTest;

/// <summary>
/// Marks the methods this suite runs, so a run keyed on this attribute picks only them.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class SampleSuiteMethod : Attribute { }

public class SampleSuite : TestCase
{
	/// <summary>
	/// The counters are static so a test can read them without holding the suite instance.
	/// </summary>
	public static int ClassSetups;
	public static int ClassShutdowns;
	public static int Setups;
	public static int Shutdowns;
	public static float PhaseStarted;
	public static float PhaseChecked;

	public static void clear()
	{
		ClassSetups = ClassShutdowns = Setups = Shutdowns = 0;
		// -1 marks a phase time as not yet recorded.
		PhaseStarted = PhaseChecked = -1f;
	}

	public override void class_setup() { ++ClassSetups; }
	public override void class_shutdown() { ++ClassShutdowns; }
	public override void setup() { ++Setups; }
	public override void shutdown() { ++Shutdowns; }

	[SampleSuiteMethod]
	public void adds_up()
	{
		UnitTest.Assert.isEqual(4, 2 + 2);
	}

	[SampleSuiteMethod]
	public void fails_a_check()
	{
		UnitTest.Assert.isTrue(false);
	}

	[SampleSuiteMethod]
	public void throws()
	{
		throw new InvalidOperationException("broken");
	}

	[SampleSuiteMethod]
	public TestCasePhase waits()
	{
		PhaseStarted = UnityEngine.Time.time;
		// The phase names the method to run next and a 1 s wait before it; PhaseStarted lets that
		// wait be measured.
		return new TestCasePhase("waits_then_checks", 1f);
	}

	/// <summary>
	/// It is untagged, so it runs only as the continuation of waits.
	/// </summary>
	public void waits_then_checks()
	{
		PhaseChecked = UnityEngine.Time.time;
		UnitTest.Assert.isTrue(true);
	}
}

public class CapturingReporter : TestReporter
{
	public TestResult Got;
	/// <summary>
	/// Counts calls to log_results, so a test can check that the result arrived once.
	/// </summary>
	public int Reports;

	public override void log_results(TestResult result)
	{
		Got = result;
		++Reports;
	}
}
