using System;
using System.Collections;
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
	public void the_game_suite_runs_its_timing_checks_and_passes()
	{
		bool was_enabled = Main.IsSavingEnabled;
		Main.IsSavingEnabled = false;
		try {
			UnitTestManager.enter_test_suite();
			Assert.True(UnitTestManager.IsTestSuiteEnabled);
			UnitTestManager.run_test_suite();
			for (int i = 0; i < 3000 && UnitTestManager.IsSuiteRunning; i++) GameFixture.frames(1);
		} finally {
			Main.IsSavingEnabled = was_enabled;
		}
		Assert.False(UnitTestManager.IsSuiteRunning);
		Assert.Equal(UnitTestManager.NumTestsFound, UnitTestManager.NumTestsRan);
		Assert.True(UnitTestManager.NumTestsRan >= UnitTestManager.TIMES.Count);
		Assert.Equal(0, UnitTestManager.NumTestsFailed);
		Assert.Equal(UnitTestManager.NumTestsRan, UnitTestManager.NumTestsPassed);
	}

	[Fact]
	public void the_library_suite_runs_every_test_case_and_reports_once()
	{
		register_app_ids_unit_test_asset();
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
	}

	/// <summary>
	/// The asset that AppIDs_UnitTest.class_setup loads from Resources ("AppIDs_UnitTest"), made from
	/// the test case's own constants as the editor generates it.
	/// </summary>
	static void register_app_ids_unit_test_asset()
	{
		Func<string, object> test_const = name => typeof(AppIDs_UnitTest).GetField(name, ANY).GetValue(null);
		string platform = (string)test_const("TEST_PLATFORM");
		AppIDs asset = ScriptableObject.CreateInstance<AppIDs>();
		asset.name = AppIDs_UnitTest.ASSET_FILE_NAME;
		typeof(AppIDs).GetField("m_platform_name", ANY).SetValue(asset, platform);
		typeof(AppIDs).GetField("m_spreadsheet_name", ANY).SetValue(asset, AppIDs_UnitTest.SPREADSHEET_NAME);

		Type pair_type = typeof(AppIDs).GetNestedType("GDataKeyValuePair", ANY);
		object pair = Activator.CreateInstance(pair_type, ANY, null, new object[] { platform }, null);
		object ids = pair_type.GetField("m_app_ids", ANY).GetValue(pair);
		MethodInfo add = ids.GetType().GetMethod("add_app_id", ANY);
		Action<AppID.DataTypes, string, object> add_id = (type, name, value) => {
			var id = new AppID(type, name);
			if (value is string s) id.StringID = s; else id.StringListID = new List<string>((List<string>)value);
			add.Invoke(ids, new object[] { id });
		};
		add_id(AppID.DataTypes.StringType, AppIDs.get_app_id_name_by_enum(ValidAppIDs.MarketplaceURL), test_const("MARKETPLACE_URL"));
		add_id(AppID.DataTypes.StringListType, AppIDs.get_app_id_name_by_enum(ValidAppIDs.GooglePlayGamesAchievements), test_const("GOOGLE_PLAY_GAMES_ACHIEVEMENTS"));
		add_id(AppID.DataTypes.StringType, (string)test_const("CUSTOM_ID_STRING_KEY"), test_const("CUSTOM_ID_STRING_VALUE"));
		add_id(AppID.DataTypes.StringListType, (string)test_const("CUSTOM_ID_STRING_LIST_KEY"), test_const("CUSTOM_ID_STRING_LIST_VALUE"));
		((IList)typeof(AppIDs).GetField("m_platforms_to_app_ids", ANY).GetValue(asset)).Add(pair);
		EngineLoop.RegisterResource(AppIDs_UnitTest.ASSET_FILE_NAME, asset);
	}
}
