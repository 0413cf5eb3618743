using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Downloads (the festival and tournament asset bundles) through the game's own path: the game starts
/// the download system once online (AssetBundleManager.setup from Main's network start), which asks
/// the content server (its stand-in) for the manifest and fetches the bundles it lists.
/// </summary>
[Collection("Game")]
public class DownloadTests
{
	[Fact]
	public void the_download_system_fetches_the_manifest_and_a_bundle_from_the_content_server()
	{
		Assert.True(GameFixture.frames_until(() => DownloadManager.Instance.IsSystemReady), "the download system did not start");
		Assert.Equal(new[] { "festival_easter", "tournaments" }, DownloadManager.Instance.get_available_bundle_ids().ToArray());
		// The server's manifest, not the one the game ships (version 1), is the one kept.
		var manifest = DownloadManifest.parse_manifest(File.ReadAllText(Path.Combine(DownloadManager.Instance.CacheDirectory, "manifest.json")));
		Assert.True(manifest.ManifestBaseInfo.manifest_file_version > 1);

		AssetBundleManager.force_download_asset_bundle(AssetBundleType.Tournaments);
		try {
			Assert.True(GameFixture.frames_until(() => DownloadManager.Instance.is_bundle_loaded("tournaments")), "the bundle did not arrive");
			string served = Path.Combine(ContentServer.Folder, "v1", "game", "android", "bundles", "tournaments", "tournaments-v1.0");
			Assert.Equal(File.ReadAllBytes(served), File.ReadAllBytes(Path.Combine(DownloadManager.Instance.CacheDirectory, "tournaments-v1.0")));
		}
		finally {
			AssetBundleManager.delete_asset_bundle(AssetBundleType.Tournaments);
		}
	}
}
