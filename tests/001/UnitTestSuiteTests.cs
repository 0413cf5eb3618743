using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The in-game unit-test suites, run inside the running game: the game's own UnitTestManager
/// (its unit_test_* methods and the timing checks) and the lower library's UnitTest framework
/// (its TestCase suites, reported through TestSuite's completion event).
/// </summary>
[Collection("Game")]
public class UnitTestSuiteTests
{
	const BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	[Fact]
	public void debug_test_suite_runs_the_game_suite_to_its_end_and_logs_its_counts()
	{
		bool was_enabled = Main.IsSavingEnabled;
		var log = new List<string>();
		Application.LogCallback collect = (message, stack, type) => log.Add(message);
		Main.IsSavingEnabled = false;
		ABVariables.DEBUG_IS_TEST_SUITE.debug_set_value(true);
		Application.logMessageReceived += collect;
		try {
			// What a developer device starts once the game is up.
			typeof(Main).GetMethod("setup_developer_options", ANY).Invoke(null, null);
			Assert.True(UnitTestManager.IsSuiteRunning);
			for (int i = 0; i < 3000 && UnitTestManager.IsSuiteRunning; i++) GameFixture.frames(1);
		} finally {
			Application.logMessageReceived -= collect;
			ABVariables.DEBUG_IS_TEST_SUITE.debug_clear_set_value();
			Main.IsSavingEnabled = was_enabled;
		}
		Assert.False(UnitTestManager.IsSuiteRunning);
		int ran = UnitTestManager.NumTestsRan;
		Assert.True(ran >= UnitTestManager.TIMES.Count);
		Assert.Equal(UnitTestManager.NumTestsFound, ran);
		Assert.Equal(ran, UnitTestManager.NumTestsPassed);
		Assert.Contains(string.Format("UnitTestManager: {0} of {0} tests ran, {0} passed, 0 failed", ran), log);
	}

	[Fact]
	public void the_library_suite_runs_every_test_case_and_reports_once()
	{
		LogLevel level = DebugManager.LogLevel;
		var results = new List<UnitTest.TestResult>();
		Action<UnitTest.TestReporter, UnitTest.TestResult> done = (r, res) => results.Add(res);
		UnitTest.TestSuite.on_suite_run_complete_event += done;
		try {
			UnitTest.UnitTestManager.execute_unit_tests(new UnitTest.TestReporter());
			Assert.True(UnitTest.UnitTestManager.IsUnitTestingActive);
			for (int i = 0; i < 600 && results.Count == 0; i++) GameFixture.frames(1);
		} finally {
			UnitTest.TestSuite.on_suite_run_complete_event -= done;
			DebugManager.LogLevel = level;
		}
		Assert.Single(results);
		Assert.False(UnitTest.UnitTestManager.IsUnitTestingActive);
		var passed = results[0].SuccessfulTests.SelectMany(p => p.Value.Select(m => p.Key + "." + m)).ToList();
		var failed = results[0].FailedTests.SelectMany(p => p.Value.Select(f => p.Key + "." + f.MethodName)).ToList();
		// The library's own suites hold 15 tests (the run also takes any TestCase of other assemblies).
		Assert.Equal(15, passed.Concat(failed).Count(n => typeof(AppIDs).Assembly.GetType(n.Split('.')[0]) != null));
		Assert.Contains("MessageAuth_UnitTest.test_hmac_rfc_4231", passed);
		Assert.Contains("DebugManager_UnitTest.test_log_level_set", passed);
		Assert.Equal(7, passed.Count(n => n.StartsWith("DebugManager_UnitTest.") && n != "DebugManager_UnitTest.test_get_current_stack_trace"));
		// The AppIDs checks read the AppIDs_UnitTest asset that ships with the game; the game's own
		// AppIDs is back after them.
		Assert.Equal(5, passed.Count(n => n.StartsWith("AppIDs_UnitTest.")));
		Assert.Equal(NetworkAssets.PLATFORM_NAME, AppIDs.Instance.PlatformName);
	}
}
