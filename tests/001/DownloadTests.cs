using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Downloads (the festival and tournament asset bundles) through the game's own path: the game starts
/// the download system once online (AssetBundleManager.setup from Main's network start); its content
/// servers are outside servers that this machine does not reach, so the system runs on what the
/// device holds.
/// </summary>
[Collection("Game")]
public class DownloadTests
{
	[Fact]
	public void download_system_starts_with_the_game_and_is_ready_without_its_content_server()
	{
		Assert.True(GameFixture.frames_until(() => DownloadManager.Instance.IsSystemReady), "the download system did not start");
		Assert.True(Directory.Exists(DownloadManager.Instance.CacheDirectory));
		Assert.Empty(DownloadManager.Instance.get_available_bundle_ids());
		Assert.False(AssetBundleManager.is_available_on_disk(AssetBundleType.Tournaments));
	}
}
