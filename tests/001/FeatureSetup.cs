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

	const string SESSION = "Main::Session";
	const string ANIMALS_EARTH = "Statistics::NumAnimalsUnlockedEarth";
	static int[] s_saved;

	/// <summary>
	/// A second session of a player at the given level with an animal unlocked on Earth;
	/// restore_player gives the shared game its own values back.
	/// </summary>
	public static void returning_player(int level)
	{
		s_saved = s_saved ?? new[] { Main.Session, PlayerManager.Level, Statistics.get_num_animals_unlocked(LineageType.Earth) };
		SaveSystem.set_int(SESSION, Math.Max(2, s_saved[0]));
		SaveSystem.set_int(PlayerManager.SAVE_KEY_LEVEL, Math.Max(level, s_saved[1]));
		SaveSystem.set_int(ANIMALS_EARTH, Math.Max(1, s_saved[2]));
	}

	public static void restore_player()
	{
		if (s_saved == null) return;
		SaveSystem.set_int(SESSION, s_saved[0]);
		SaveSystem.set_int(PlayerManager.SAVE_KEY_LEVEL, s_saved[1]);
		SaveSystem.set_int(ANIMALS_EARTH, s_saved[2]);
		s_saved = null;
	}

	/// <summary>A content bundle downloaded to the bundle cache, as the download manager finds it on disk.</summary>
	public static void bundle_on_disk(string bundle_id)
	{
		Directory.CreateDirectory(DownloadManager.Instance.CacheDirectory);
		File.WriteAllText(Path.Combine(DownloadManager.Instance.CacheDirectory, bundle_id + "-v1"), bundle_id);
		DownloadManager.Instance.force_download_server_manifest();
	}
}
