using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Saving and restoring the game locally: Main saves the SaveSystem store to the encrypted file
/// ZooSave.sav (through SaveStateExporter) when the app goes to the background, and SaveSystem
/// loads it back.
/// </summary>
[Collection("Game")]
public class SaveTests
{
	[Fact]
	public void going_to_background_saves_the_game_and_it_loads_back()
	{
		bool was_enabled = Main.IsSavingEnabled;
		string path = SaveStateExporter.get_save_file_path(SaveSystem.SAVE_FILE_NAME_DEFAULT);
		int value = SaveSystem.get_int("SaveTests::Value", 0) + 7;
		try {
			Main.IsSavingEnabled = true;
			SaveSystem.set_int("SaveTests::Value", value);
			EngineLoop.Pause(true);
			GameFixture.frames(1);
			EngineLoop.Pause(false);
			GameFixture.frames(2);
		} finally {
			Main.IsSavingEnabled = was_enabled;
		}
		// (The modified flag may be set again right after: the notification scheduler, on the same
		// pause, writes fire times that depend on the hour of the day.)
		Assert.True(File.Exists(path));

		// The file is encrypted: no key name stands in it as plain text.
		Assert.DoesNotContain("SaveTests::Value", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(path)));

		SaveSystem.set_int("SaveTests::Value", value + 1);
		SaveSystem.load_game_state(SaveSystem.SAVE_FILE_NAME_DEFAULT);
		Assert.True(SaveSystem.IsLoadSuccessful);
		Assert.Equal(value, SaveSystem.get_int("SaveTests::Value", 0));
		Assert.True(SaveSystem.get_double("Main::InstallTime", 0.0) > 0.0);
	}

	[Fact]
	public void exported_bytes_load_back_every_kind_of_value()
	{
		var ints = new Dictionary<string, int> { { "a", -3 }, { "Currency::Premium", 250 } };
		var floats = new Dictionary<string, float> { { "f", 1.5f } };
		var doubles = new Dictionary<string, double> { { "Main::InstallTime", 123456.25 } };
		var strings = new Dictionary<string, string> { { "name", "Zoo keeper" }, { "empty", "" } };

		byte[] data = SaveStateExporter.build_serialized_bytes(ints, floats, doubles, strings);
		Dictionary<string, int> i = null; Dictionary<string, float> f = null;
		Dictionary<string, double> d = null; Dictionary<string, string> s = null;
		Assert.True(SaveStateExporter.load_from_data(data, ref i, ref f, ref d, ref s));

		Assert.Equal(ints, i);
		Assert.Equal(floats, f);
		Assert.Equal(doubles, d);
		Assert.Equal(strings, s);
	}

	[Fact]
	public void a_shorter_save_over_a_longer_one_loads_as_written()
	{
		const string file = "SaveTestsShrink";
		var big = new Dictionary<string, string>();
		for (int n = 0; n < 50; n++) big["key" + n] = new string('x', 40);
		var small = new Dictionary<string, int> { { "only", 1 } };
		try {
			Assert.NotNull(SaveStateExporter.save_to_file(file, new Dictionary<string, int>(), new Dictionary<string, float>(), new Dictionary<string, double>(), big));
			Assert.NotNull(SaveStateExporter.save_to_file(file, small, new Dictionary<string, float>(), new Dictionary<string, double>(), new Dictionary<string, string>()));

			Dictionary<string, int> i = null; Dictionary<string, float> f = null;
			Dictionary<string, double> d = null; Dictionary<string, string> s = null;
			Assert.True(SaveStateExporter.load_from_file(file, ref i, ref f, ref d, ref s));
			Assert.Equal(small, i);
			Assert.Empty(s);
		} finally {
			SaveStateExporter.delete_save_files(file);
		}
	}

	[Fact]
	public void a_damaged_save_does_not_load()
	{
		const string file = "SaveTestsDamaged";
		string path = SaveStateExporter.get_save_file_path(file);
		try {
			File.WriteAllBytes(path, new byte[] { 12, 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 0xff, 0xff, 0xff });
			Dictionary<string, int> i = null; Dictionary<string, float> f = null;
			Dictionary<string, double> d = null; Dictionary<string, string> s = null;
			Assert.False(SaveStateExporter.load_from_file(file, ref i, ref f, ref d, ref s));
		} finally {
			SaveStateExporter.delete_save_files(file);
		}
	}
}
