/*
 * The test registers a bundled manifest as an engine resource under the game id "zoo", and fills a
 * cache folder with bundle files named id-vMajor.Minor, with a -partN suffix for chunks. It then
 * initializes DownloadManager and waits for its ready event. The asserts read the outcome: which
 * bundle ids are offered, which files survive in the cache, and that the bundled manifest text is
 * copied there as manifest.json.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Downloads: DownloadManager starts from its cache folder and the manifest bundled with the game
// (the DLC server is out of reach), decides which bundles may be downloaded for this app version
// and clears out the files it no longer needs.
public class DownloadManagerTests
{
	[Fact]
	public void the_cache_keeps_only_what_the_manifest_and_app_version_still_allow()
	{
		MetricsWorld.start();
		World.app_ids("GooglePlay", new Dictionary<string, string> { { "internal_game_id", "zoo" } });
		World.set_connected(true);
		// Major 3 of animals needs app version 9.0, so the expectations rest on animals 2.3 being
		// the version this app may use: its file is kept and has_new_version is false.
		string manifest = Manifests.manifest(2,
			Manifests.bundle("animals", Manifests.version(2, 3, "1.0", 8), Manifests.version(3, 0, "9.0", 8)),
			Manifests.bundle("fish", Manifests.version(1, 2, "1.0", 4, 4)),
			Manifests.bundle("cats", Manifests.version(3, 0, "1.0", 5, 5)));
		TextAsset bundled = new TextAsset(manifest);
		EngineLoop.RegisterResource("DLC/zoo/default-manifest-android", bundled);

		string cache = Path.Combine(Application.persistentDataPath, "AssetBundles");
		Directory.CreateDirectory(cache);
		// Kept are animals-v2.3 and fish-v1.2-part0, whose 4 bytes match fish's first chunk.
		// Removed are the older minors animals-v2.1 and fish-v1.1-part1, birds-v1.0, whose bundle
		// is not in the manifest, and cats-v3.0-part0, whose 7 bytes differ from the manifest's
		// 5-byte chunk, so cats still has a new version.
		var files = new Dictionary<string, int>
		{
			{ "animals-v2.1", 8 }, { "animals-v2.3", 8 }, { "birds-v1.0", 3 },
			{ "fish-v1.1-part1", 8 }, { "fish-v1.2-part0", 4 }, { "cats-v3.0-part0", 7 },
		};
		foreach (KeyValuePair<string, int> file in files)
		{
			File.WriteAllBytes(Path.Combine(cache, file.Key), new byte[file.Value]);
		}

		bool ready = false;
		System.Action on_ready = () => ready = true;
		DownloadManager.on_system_ready_event += on_ready;
		try
		{
			DownloadManager.Instance.initialize();
			var clock = System.Diagnostics.Stopwatch.StartNew();
			// Ten frames per pass for up to 60 seconds; the handler is removed and the connection
			// dropped in finally because both are static state that later tests share.
			while (!ready && clock.Elapsed.TotalSeconds < 60)
			{
				World.frames(10);
			}
		}
		finally
		{
			DownloadManager.on_system_ready_event -= on_ready;
			World.set_connected(false);
		}

		Assert.True(ready);
		DownloadManager downloads = DownloadManager.Instance;
		Assert.Equal(new[] { "animals", "cats", "fish" }, downloads.get_available_bundle_ids().OrderBy(x => x));
		Assert.Equal(new[] { "animals-v2.3", "fish-v1.2-part0", "manifest.json" }, Directory.GetFiles(cache).Select(Path.GetFileName).OrderBy(x => x));
		Assert.True(downloads.is_bundle_downloaded("animals"));
		Assert.False(downloads.has_new_version("animals"));
		Assert.True(downloads.has_new_version("cats"));
		Assert.Equal(8, downloads.get_bundle_size_in_bytes("animals"));
		// An id missing from the manifest reports -1 bytes.
		Assert.Equal(-1, downloads.get_bundle_size_in_bytes("birds"));
		Assert.Equal(manifest, File.ReadAllText(Path.Combine(cache, "manifest.json")));
	}
}
