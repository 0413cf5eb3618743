using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The developer tools: the developer-device gate, functional tests (CSV in, CSV out) and gameplay
/// automation (the game driven by simulated taps).
/// </summary>
[Collection("Game")]
public class DebugTests
{
	[Fact]
	public void developer_device_is_a_debug_build_or_the_developer_ab_variable()
	{
		bool debug_build = EngineLoop.IsDebugBuild;
		try {
			EngineLoop.IsDebugBuild = false;
			Assert.False(DebugManager.IsDeveloperDevice);
			ABVariables.DEBUG_IS_DEVELOPER_DEVICE.debug_set_value(true);
			Assert.True(DebugManager.IsDeveloperDevice);
			ABVariables.DEBUG_IS_DEVELOPER_DEVICE.debug_clear_set_value();
			Assert.False(DebugManager.IsDeveloperDevice);
			Assert.Null(UIManager.DebugMenu);
			EngineLoop.IsDebugBuild = true;
			Assert.True(DebugManager.IsDeveloperDevice);
		} finally {
			ABVariables.DEBUG_IS_DEVELOPER_DEVICE.debug_clear_set_value();
			EngineLoop.IsDebugBuild = debug_build;
		}
	}

	[Fact]
	public void functional_tests_read_the_csv_run_on_events_and_write_results()
	{
		Directory.CreateDirectory("/sdcard");
		string results = "/sdcard/ZooFunctionalTestResults.csv";
		File.Delete(results);
		File.WriteAllLines("/sdcard/ZooFunctionalTests.csv", new[] {
			"ID,Event,Expression,Requirements,FailFirstExec",
			"1,on_functional_test_complete,functional_test[TimeStamp] >= 0,,",
			"2,on_functional_test_complete,functional_test[IsFailFirstExec] == true,,X",
			"3,on_screen_show,is_active[ScreenMap] == true,,",
			"4,on_functional_test_complete,get_ft_time[FunctionalTest] >= 0,,",
			"5,on_functional_test_complete,functional_test[ID] == 99,,",
			"6,on_no_such_event,is_active[ScreenMap] == true,,",
			"7,on_screen_show,is_active[ScreenMap] == true,,",
		});
		try {
			FunctionalTestManager.start();
			Assert.True(FunctionalTestManager.IsActive);
			Assert.True(FunctionalTestManager.IsCompiled);
			// The import stops at the row naming an unknown event: rows 6 and 7 are not read.
			Assert.Equal(new[] { 1, 2, 3, 4, 5 }, FunctionalTestManager.get_tests(TestState.Pending).ConvertAll(t => t.ID));

			// A test completing anywhere raises the completion event that tests 1, 2, 4 and 5 wait on;
			// when they have run, the results file is written. Test 4's function call (only bool calls
			// are carried out) cannot be resolved, so it stays pending; test 5 compares the completed
			// test's int ID with a whole number.
			var trigger = new FunctionalTest(99, "on_functional_test_complete", "1 == 1", "");
			trigger.exec();
			Assert.Equal(TestState.Passed, trigger.TestState);
			Assert.Equal(new[] { "1,Passed", "2,Failed", "3,Pending", "4,Pending", "5,Passed" }, File.ReadAllLines(results));
		} finally {
			FunctionalTestManager.stop();
			File.Delete("/sdcard/ZooFunctionalTests.csv");
			File.Delete(results);
		}
	}

	[Fact]
	public void gameplay_automation_bypasses_purchases_only_on_developer_devices_and_stops_on_an_error()
	{
		bool debug_build = EngineLoop.IsDebugBuild;
		try {
			EngineLoop.IsDebugBuild = true;
			GameplayAutomation.start();
			Assert.True(IAPManager.DebugBypassIAP);
			GameplayAutomation.stop();
			Assert.False(IAPManager.DebugBypassIAP);

			EngineLoop.IsDebugBuild = false;
			GameplayAutomation.start();
			Assert.True(GameplayAutomation.IsActive);
			Assert.True(automation_object().activeSelf);
			Assert.False(IAPManager.DebugBypassIAP);
			GameFixture.frames(30);
			Assert.True(GameplayAutomation.IsActive);

			// An error reaching the error manager stops the bot (a warning does not).
			int errors = ErrorManager.NumErrors;
			Debug.LogWarning("DebugTests: a warning");
			Assert.True(GameplayAutomation.IsActive);
			Debug.LogError("DebugTests: an error");
			Assert.Equal(errors + 2, ErrorManager.NumErrors);
			Assert.False(GameplayAutomation.IsActive);
		} finally {
			GameplayAutomation.stop();
			EngineLoop.IsDebugBuild = debug_build;
		}
		Assert.False(automation_object().activeSelf);
	}

	/// <summary>Runs the bot until the condition holds (or max frames), then stops it; touched gets the handler that each of its touches reached through the UI camera.</summary>
	static bool bot_until(Func<bool> done, int max, List<string> touched)
	{
		UICamera.VoidDelegate on_click = go => touched.Add(go.GetComponent<UIButton>().onClick[0].ToString());
		UICamera.onClick += on_click;
		try {
			GameplayAutomation.start();
			return GameFixture.frames_until(done, max);
		} finally {
			GameplayAutomation.stop();
			UICamera.onClick -= on_click;
		}
	}

	[Fact]
	public void gameplay_automation_taps_the_intros_first_step_by_a_touch()
	{
		bool saving = Main.IsSavingEnabled;
		UiTests.back_to_map();
		// A step of another chain that the shared game has up goes first.
		for (int i = 0; i < 5 && TutorialManager.get_active() != null && !(TutorialManager.get_active() is TutorialIntro_00); i++) {
			TutorialManager.get_active().dismiss(UISource.Invalid);
			GameFixture.frames(30);
		}
		// So does a level-up screen that waited behind it.
		UiTests.back_to_map();
		TutorialManager.reset<TutorialIntro_01>();
		TutorialManager.reset<TutorialIntro_00>();
		TutorialManager.show<TutorialIntro_00>();
		GameFixture.frames(5);
		Assert.IsType<TutorialIntro_00>(TutorialManager.get_active());
		var touched = new List<string>();
		try {
			Assert.True(bot_until(() => TutorialManager.get_active() is TutorialIntro_01, 600, touched));
		} finally {
			TutorialManager.skip_tutorial_chain<TutorialIntro_00>();
			Main.IsSavingEnabled = saving;
		}
		// The bot's touch went through the UI camera to the text step's button, as a player's tap.
		Assert.Equal(new[] { "TutorialIntro_00/on_text_step_click" }, touched);
		Assert.True(TutorialManager.is_complete<TutorialIntro_00>());
	}

	[Fact]
	public void gameplay_automation_buys_the_candy_of_the_intros_quick_buy_step_by_a_touch_on_the_huds_widget()
	{
		bool saving = Main.IsSavingEnabled;
		UiTests.back_to_map();
		EconomyTests.clear_tutorials();
		// (A dismissed step's object goes a second later; till then the game makes no other.)
		GameFixture.frames_until(() => !TutorialManager.is_any_active(), 300);
		GameFixture.frames(45);
		// A popup that waited behind the steps is closed: the step shown over it would hold the bot.
		UiTests.back_to_map();
		ZooTests.clear_board();
		TutorialManager.reset<TutorialIntro_03>();
		TutorialManager.show<TutorialIntro_03>();
		GameFixture.frames(5);
		Assert.IsType<TutorialIntro_03>(TutorialManager.get_active());
		var touched = new List<string>();
		try {
			// (Stopped between two touches: a touch the bot leaves pressed holds every later bot back.)
			Assert.True(bot_until(() => TutorialManager.is_complete<TutorialIntro_03>() && UICamera.DebugTouch == null, 900, touched),
				"touched " + string.Join(", ", touched) + "; popup " + PopupManager.get_active() + ", screen " + ScreenManager.get_active());
		} finally {
			TutorialManager.skip_tutorial_chain<TutorialIntro_00>();
			Main.IsSavingEnabled = saving;
		}
		// The step points at the bottom HUD's quick-buy (a scene object): the bot's touch reached its purchase button.
		Assert.Contains("WidgetProductCandyQuickBuy/on_purchase_click", touched);
	}

	[Fact]
	public void gameplay_automation_touches_a_row_that_the_achievements_screens_data_makes()
	{
		UiTests.back_to_map();
		EconomyTests.clear_tutorials();
		GameFixture.frames_until(() => !TutorialManager.is_any_active(), 300);
		ScreenManager.show<ScreenAchievements>(UISource.ToastAchievement);
		GameFixture.frames(30);
		Assert.IsType<ScreenAchievements>(ScreenManager.get_active());
		var touched = new List<string>();
		try {
			// The bot's screen step touches a row, or closes the screen where it finds none.
			Assert.True(bot_until(() => (touched.Count > 0 || !(ScreenManager.get_active() is ScreenAchievements)) && UICamera.DebugTouch == null, 600, touched));
		} finally {
			UiTests.back_to_map();
		}
		Assert.Contains("WidgetScrollableAchievement/on_click", touched);
	}

	[Fact]
	public void a_qa_toolkit_folder_on_the_device_turns_on_its_systems_and_ab_variable_overrides()
	{
		string dir = Path.Combine(GameFixture.DataPath, "QAToolkit");
		Directory.CreateDirectory(Path.Combine(dir, "ABVariableOverrides"));
		File.WriteAllText(Path.Combine(dir, "QAToolkit.settings"), "{\"AutomationEnabled\": true, \"ABVariableOverridesEnabled\": true}");
		File.WriteAllText(Path.Combine(dir, "ABVariableOverrides", "ABVariableOverrides.json"), "{\"Debug.FunctionalTests\": true, \"Time.CheatCount\": 5}");
		var shared = typeof(Singleton<QAToolkit>).GetField("s_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		object shared_toolkit = shared.GetValue(null);
		string path = EngineLoop.QAToolkitPath;
		try {
			EngineLoop.QAToolkitPath = null;
			Assert.False(new QAToolkit().IsAvailable);

			EngineLoop.QAToolkitPath = dir;
			var toolkit = new QAToolkit();
			Assert.True(toolkit.IsAvailable);
			Assert.Equal(dir, toolkit.QAToolkitPath);
			Assert.True(toolkit.is_qatoolkit_system_enabled("AutomationEnabled"));
			Assert.False(toolkit.is_qatoolkit_system_enabled("OtherSystem"));

			// The A/B variable overrides read the toolkit that the device started with.
			shared.SetValue(null, toolkit);
			var overrides = new ABVariableFileOverrides();
			Assert.True(overrides.get_bool_variable_override("Debug.FunctionalTests"));
			Assert.Equal(5, overrides.get_int_variable_override("Time.CheatCount"));
			Assert.Null(overrides.get_bool_variable_override("Debug.DeveloperDevice"));
		} finally {
			shared.SetValue(null, shared_toolkit);
			EngineLoop.QAToolkitPath = path;
		}
	}

	static GameObject automation_object()
	{
		var data = typeof(ManagerSingleton<GameplayAutomation>).GetField("Data", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		return ((GameplayAutomation)data.GetValue(null)).gameObject;
	}
}
