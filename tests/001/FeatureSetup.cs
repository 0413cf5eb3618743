using System;
using System.IO;
using System.Reflection;

/// <summary>
/// What the outside services and a returning player's save hold for the timed features (festivals,
/// tournaments) to run: A/B values from the campaign service, a downloaded content bundle, and the
/// saved session, player level and unlocked animals of a player past the feature's gates.
/// </summary>
public static class FeatureSetup
{
	/// <summary>Sets an A/B string as the campaign service would; null gives the variable back its default.</summary>
	public static void set_ab(ABVariableString variable, string value)
	{
		var type = typeof(ABVariable<string>);
		type.GetProperty("OverrideEnabled").SetValue(variable, value != null);
		type.GetField("m_value", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(variable, value ?? variable.DefaultValue);
	}

	/// <summary>A second session of a player at the given level with an animal unlocked on Earth.</summary>
	public static void returning_player(int level)
	{
		SaveSystem.set_int("Main::Session", Math.Max(2, Main.Session));
		SaveSystem.set_int(PlayerManager.SAVE_KEY_LEVEL, Math.Max(level, PlayerManager.Level));
		SaveSystem.set_int("Statistics::NumAnimalsUnlockedEarth", Math.Max(1, Statistics.get_num_animals_unlocked(LineageType.Earth)));
	}

	/// <summary>A content bundle downloaded to the bundle cache, as the download manager finds it on disk.</summary>
	public static void bundle_on_disk(string bundle_id)
	{
		Directory.CreateDirectory(DownloadManager.Instance.CacheDirectory);
		File.WriteAllText(Path.Combine(DownloadManager.Instance.CacheDirectory, bundle_id + "-v1"), bundle_id);
		DownloadManager.Instance.force_download_server_manifest();
	}
}
