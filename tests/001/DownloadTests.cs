using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Downloads (the festival and tournament asset bundles) and cross promotion through the game's own
/// path: the game starts the download system once online (AssetBundleManager.setup from Main's
/// network start), which asks the content server (its stand-in) for the manifest and fetches the
/// bundles it lists; cross promotion (CrossPromo.setup there too) reads the campaigns that the A/B
/// values name from the cross-promotion CDN (its stand-in), and the toaster holds a toast for a ready one.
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

	[Fact]
	public void a_bundle_forced_after_a_failed_bundle_arrives_once_the_fresh_manifest_is_in()
	{
		Assert.True(GameFixture.frames_until(() => DownloadManager.Instance.IsSystemReady), "the download system did not start");
		// A bundle that failed to load marks the manifest stale, so the next forced download fetches
		// the manifest first and goes on with the bundle when it is in.
		DownloadManager.Instance.IsForceManifest = true;
		AssetBundleManager.force_download_asset_bundle(AssetBundleType.Tournaments);
		try {
			Assert.True(GameFixture.frames_until(() => DownloadManager.Instance.is_bundle_loaded("tournaments")), "the bundle did not arrive");
		}
		finally {
			AssetBundleManager.delete_asset_bundle(AssetBundleType.Tournaments);
		}
	}

	[Fact]
	public void a_cross_promotion_campaign_in_the_ab_values_gets_ready_for_its_toast()
	{
		FeatureSetup.returning_player(9);
		// The campaign list arrives with the A/B values; its first campaign is not on the CDN.
		FeatureSetup.set_ab(ABVariables.CROSS_PROMO_VERSION, "1");
		ABVariables.CROSS_PROMO_CAMPAIGN_WATERFALL.debug_set_value(new object[] { "summer", "farm" });
		try {
			Assert.True(GameFixture.frames_until(() => CrossPromo.IsCrossPromotionReady), "no campaign got ready");
			Assert.Equal("farm", CrossPromo.CampaignName);
			Assert.Equal(256, CrossPromo.DownloadedTextures[ToastCrossPromo.PLACEMENT].width);

			// The toaster holds its cross-promotion toast on the right, where the game shows it; past its
			// cooldown from the player's first eligible moment, the ready campaign makes it one to show.
			var toast = HUD.Toaster.get<ToastCrossPromo>();
			Assert.Equal(Toaster.Side.Right, toast.Side);
			SaveSystem.set_double("ToastCrossPromo::TimeDismissed", Main.CurrentTime - 60);
			Assert.False(toast.IsOnCooldown);
			Assert.True(toast.is_relevant());
		}
		finally {
			FeatureSetup.restore_player();
			FeatureSetup.set_ab(ABVariables.CROSS_PROMO_VERSION, null);
			ABVariables.CROSS_PROMO_CAMPAIGN_WATERFALL.debug_clear_set_value();
		}
	}
}
