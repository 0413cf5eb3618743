using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Cross promotion: CrossPromo walks the campaign waterfall that the A/B service names, reading
// each campaign's files from the promotion CDN (here a local test server standing in for it),
// and offers the first campaign whose rules allow it until its impressions are used up.
public class CrossPromoTests : IDisposable
{
	private readonly LocalHttpServer m_cdn = new LocalHttpServer();
	private readonly List<bool> m_available = new List<bool>();
	private readonly Action<bool> m_on_available;

	public CrossPromoTests()
	{
		MetricsWorld.start();
		m_on_available = ready => m_available.Add(ready);
		CrossPromo.on_cross_promo_is_available += m_on_available;
	}

	public void Dispose()
	{
		CrossPromo.on_cross_promo_is_available -= m_on_available;
		ABVariables.CROSS_PROMO_CAMPAIGN_WATERFALL.debug_clear_set_value();
		m_cdn.Dispose();
	}

	/// <summary>The start of a PNG file: all an image needs for the engine stand-in to size it.</summary>
	private static byte[] png(int width, int height)
	{
		var bytes = new List<byte> { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' };
		bytes.AddRange(BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(width)));
		bytes.AddRange(BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(height)));
		bytes.AddRange(new byte[] { 8, 6, 0, 0, 0, 0, 0, 0, 0 });
		return bytes.ToArray();
	}

	private static void set(string name, object value)
	{
		typeof(CrossPromo).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
	}

	private static void run_until(Func<bool> done)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done() && clock.Elapsed.TotalSeconds < 20)
		{
			World.frames(1);
			System.Threading.Thread.Sleep(2);
		}
	}

	[Fact]
	public void the_waterfall_skips_a_missing_campaign_offers_the_next_and_moves_on_when_its_impressions_are_used()
	{
		const string spring = "{\"cross_promotion_campaign\":{"
			+ "\"general_properties\":{\"user_facing_name\":\"Spring Zoo\",\"campaign_revision\":1,\"minimum_level\":0,\"daily_impression_limit\":0,"
			+ "\"recently_shown_cooldown_seconds\":0,\"waterfall_advance_criteria\":\"impressions\",\"criteria_value\":2},"
			+ "\"market_urls\":{\"google\":\"market://details?id=com.spring&referrer={GAME_TOKEN}\"},"
			+ "\"package_names\":{\"google\":\"com.spring\"}}}";
		m_cdn.BinaryAnswer = request =>
		{
			switch (request.Path)
			{
				case "/v7/FileVersions.json":
					return (200, "application/json", System.Text.Encoding.UTF8.GetBytes("{\"file_versions\":{\"spring\":{\"spring_menu.png\":\"3\"}}}"));
				case "/v7/spring/spring.json":
					return (200, "application/json", System.Text.Encoding.UTF8.GetBytes(spring));
				case "/v7/spring/spring_menu.png":
					return (200, "image/png", png(4, 2));
				default:
					return (404, "text/plain", new byte[0]);
			}
		};

		World.app_ids("GooglePlay", new Dictionary<string, string> { { "crosspromo_attribution_token", "tok" } });
		World.set_connected(false);
		ABVariables.CROSS_PROMO_CAMPAIGN_WATERFALL.debug_set_value(new object[] { "summer", "spring" });
		CrossPromo.setup("menu");
		NetworkStateManager.OnConnectedEvent -= (Action<bool>)Delegate.CreateDelegate(typeof(Action<bool>),
			typeof(CrossPromo).GetMethod("online_connection_status_listener", BindingFlags.NonPublic | BindingFlags.Static));
		// Online, the A/B version names the CDN folder; the test server stands in for the CDN.
		set("s_cross_promo_version_base_url", "http://localhost:" + m_cdn.Port + "/v7/");
		set("s_is_setup_complete", true);
		CrossPromo.reset_campaign_waterfall();
		run_until(() => m_available.Count > 0);

		Assert.Equal(new[] { true }, m_available);
		Assert.True(CrossPromo.IsCrossPromotionReady);
		Assert.Equal("spring", CrossPromo.CampaignName);
		Assert.Equal("Spring Zoo", CrossPromo.DisplayName);
		Assert.Equal("com.spring", CrossPromo.PackageName);
		Assert.Equal(4, CrossPromo.DownloadedTextures["menu"].width);
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "CrossPromo", "spring", "spring_menu.3")));
		Assert.Contains(m_cdn.Requests, r => r.Path == "/v7/summer/summer.json");

		CrossPromo.increase_campaign_impression_count();
		Assert.True(CrossPromo.IsCrossPromotionReady);
		CrossPromo.increase_campaign_impression_count();
		Assert.False(CrossPromo.IsCrossPromotionReady);
		string saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "CrossPromo", "CrossPromoWaterfall.json"));
		Assert.Contains("\"total_impressions_ever\":2", saved.Replace(" ", string.Empty));

		// With every campaign used up the cycle starts over, and the campaign is offered again.
		run_until(() => m_available.Count > 1 && CrossPromo.IsCrossPromotionReady);
		Assert.True(CrossPromo.IsCrossPromotionReady);
		Assert.Equal("spring", CrossPromo.CampaignName);
	}
}
