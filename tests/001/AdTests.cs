using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Ads through the game's own path: the game's ad profile (Resources/AdProfiles/GooglePlay) maps its
/// placements to the networks of the AdSystemConfig; the ad network's device plugin stand-in has no
/// fill unless the test's own hook (IronSourceDevicePlugin.TestNextAdFills) makes the next ad fill.
/// </summary>
[Collection("Game")]
public class AdTests
{
	static bool frames_until(Func<bool> done, int max = 900)
	{
		for (int i = 0; i < max && !done(); i++) {
			GameFixture.frames(1);
		}
		return done();
	}

	/// <summary>Lets the ad network start (once the game is online) and any request in flight end.</summary>
	static void settle()
	{
		Assert.True(frames_until(() => IronSourceAdapter.IsInitialized), "the ad network did not start");
		Assert.True(frames_until(() => !AdSystem.IsBusy && UIManager.IncentRequester == null && !AdSystem.is_incentivized_active()));
	}

	[Fact]
	public void rewarded_video_is_counted_only_when_the_network_fills()
	{
		settle();
		// The requester: the map screen of the main scene.
		var screen = UnityEngine.Object.FindObjectOfType<ScreenManager>().GetComponentInChildren<ScreenMap>(true);
		Assert.NotNull(screen);
		int videos = IncentivizeManager.NumVideosWatched;

		// No fill: the network answers the request failed, the game tells the player no video is ready.
		UIManager.incent_redirect(screen, IncentType.Video);
		Assert.True(frames_until(() => UIManager.IncentRequester == null));
		Assert.True(PopupVideoNotReady.IsPending || PopupManager.is_active(typeof(PopupVideoNotReady)));
		Assert.Equal(videos, IncentivizeManager.NumVideosWatched);

		settle();
		IronSourceDevicePlugin.TestNextAdFills = true;
		UIManager.incent_redirect(screen, IncentType.Video);
		Assert.True(frames_until(() => UIManager.IncentRequester == null));
		Assert.Equal(videos + 1, IncentivizeManager.NumVideosWatched);
	}
}
