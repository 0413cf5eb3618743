/*
 * Each test makes its own QAToolkit pointing at a fresh temporary folder and installs it as the
 * singleton, so a new Automation reads its settings from there. The constructor saves the running
 * QAToolkit and Automation singletons, and Dispose puts them back and deletes the folder. Files go
 * into that folder's Automation subfolder before Automation is constructed, because the tests read
 * the options straight after construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// QA toolkit and automation: with the toolkit's "AutomationEnabled" switch on, Automation reads the
// shared and per-game files in the toolkit's Automation folder, and the ad system honours the
// bypasses it finds there.
public class AutomationTests : IDisposable
{
	/// <summary>
	/// A unique folder per test instance, removed with its contents in Dispose.
	/// </summary>
	private readonly string m_root = Path.Combine(Path.GetTempPath(), "qa-toolkit-" + Guid.NewGuid().ToString("N"));
	private readonly QAToolkit m_own_toolkit;
	private readonly Automation m_own_automation;

	public AutomationTests()
	{
		World.start();
		m_own_toolkit = Singleton<QAToolkit>.Instance;
		m_own_automation = Singleton<Automation>.Instance;
	}

	public void Dispose()
	{
		World.set_static(typeof(Singleton<QAToolkit>), "s_instance", m_own_toolkit);
		World.set_static(typeof(Singleton<Automation>), "s_instance", m_own_automation);
		Directory.Delete(m_root, true);
	}

	/// <summary>The toolkit as found on a QA device: its folder, and the switches of its settings file.</summary>
	private QAToolkit toolkit(Dictionary<string, bool> switches)
	{
		QAToolkit qa = new QAToolkit();
		// QAToolkitPath and IsAvailable are set through reflection on the new instance, and the
		// given map replaces its switches.
		typeof(QAToolkit).GetProperty("QAToolkitPath").SetValue(qa, m_root);
		typeof(QAToolkit).GetProperty("IsAvailable").SetValue(qa, true);
		World.set(qa, "qatoolkit_enabled_system_map", switches);
		World.set_static(typeof(Singleton<QAToolkit>), "s_instance", qa);
		return qa;
	}

	private void write(string name, string json)
	{
		Directory.CreateDirectory(Path.Combine(m_root, "Automation"));
		File.WriteAllText(Path.Combine(m_root, "Automation", name), json);
	}

	[Fact]
	public void automation_files_turn_the_ad_bypasses_on_and_give_the_game_its_options()
	{
		toolkit(new Dictionary<string, bool> { { "AutomationEnabled", true } });
		// "GCAutomation" is shared by all games, while the file named by Application.identifier
		// holds this game's options.
		write("GCAutomation", "{\"InterstitialBypass\":true,\"IncentivizedBypass\":\"yes\"}");
		write(Application.identifier, "{\"Speed\":3.5,\"Flag\":\"true\",\"Levels\":[1,2],\"Name\":7}");
		Automation automation = new Automation();

		Assert.True(automation.IsEnabled);
		Assert.True(automation.InterstitialBypass);
		// The string "yes" does not count as true for a bypass, so IncentivizedBypass stays false.
		Assert.False(automation.IncentivizedBypass);
		Assert.True(automation.game_specific_int("Speed", out int speed));
		// The int read rounds 3.5 to 4, the string "true" reads as a bool, a list is not a
		// dictionary, the number 7 reads as the string "7", and a missing name returns false.
		Assert.Equal(4, speed);
		Assert.True(automation.game_specific_bool("Flag", out bool flag) && flag);
		Assert.True(automation.game_specific_list("Levels", out List<object> levels));
		Assert.Equal(2, levels.Count);
		Assert.False(automation.game_specific_dictionary("Levels", out _));
		Assert.True(automation.game_specific_string("Name", out string name));
		Assert.Equal("7", name);
		Assert.False(automation.game_specific_int("Missing", out _));

		// This Automation becomes the singleton so that the ad system sees its bypasses.
		World.set_static(typeof(Singleton<Automation>), "s_instance", automation);
		AdWorld.fresh();
		// With InterstitialBypass on, the interstitial is not shown and the call returns false.
		Assert.False(AdSystem.show_interstitial("level_end"));
		World.seconds(AdSystem.AdSystemBusyTimeout + 0.5f);
		AdSystem.show_incentivized("video");
		// With IncentivizedBypass off, the video reaches NetA's show call, and the line below
		// reports it as displayed.
		Assert.Equal(new[] { "video.show video av" }, AdWorld.NetA.Calls);
		AdWorld.NetA.send("incentivized_displayed_listener", "NetA_av");
	}

	[Fact]
	public void without_the_toolkit_switch_no_automation_file_is_read()
	{
		toolkit(new Dictionary<string, bool> { { "AutomationEnabled", false } });
		write("GCAutomation", "{\"InterstitialBypass\":true}");
		Automation automation = new Automation();
		// With the switch off, the shared file is present but not read: both bypasses stay off and
		// no options load; an unknown system name is also reported off.
		Assert.False(automation.IsEnabled);
		Assert.False(automation.InterstitialBypass);
		Assert.Empty(automation.ConfigOptions);
		Assert.False(Singleton<QAToolkit>.Instance.is_qatoolkit_system_enabled("Unknown"));
	}
}
