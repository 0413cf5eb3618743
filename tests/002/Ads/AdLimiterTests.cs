/*
 * Tests each limiter kind on a one-placement profile built from JSON. A lookup returns null when
 * the limiters refuse, so each test reads a limiter's answer as null or not null. Calling shown on
 * a placement's limiter set records a showing, and also records it on the global limiter passed in
 * unless the placement ignores global limits.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Ad limiters: the rules a profile's limiters apply to a placement (parsed from the profile JSON
// as the ad system loads it).
public class AdLimiterTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so World.start runs before every one of them.
	/// </summary>
	public AdLimiterTests()
	{
		World.start();
	}

	private static AdMediation placement(AdSystemProfile profile)
	{
		return profile.get_mediation("p", AdMediation.ServiceType.Interstitial);
	}

	/// <summary>
	/// Builds a profile whose root key is T, holding one interstitial placement p with a single
	/// provider, NetA, priority 1, placement id a. When global is given, a
	/// GlobalLimiter.Interstitial entry comes before the placement.
	/// </summary>
	private static AdSystemProfile profile(string limiters, string global = null)
	{
		string json = @"{""T"":[" + (global == null ? "" : @"{""GlobalLimiter.Interstitial"":" + global + "},")
			+ @"{""Mediation"":{""ServiceType"":""Interstitial"",""PlacementAlias"":""p"",""Limiter"":" + limiters
			+ @",""Providers"":{""NetA"":{""Priority"":1,""PlacementID"":""a""}}}}]}";
		return AdSystemProfileParserJSON.parse(json);
	}

	[Fact]
	public void global_limits_hold_back_a_placement_unless_its_own_limiter_ignores_them()
	{
		// The shared profile's global Timeout of 100000 seconds refuses capped. The placement free
		// carries IgnoreGlobal, so it reaches NetA with its placement id a3.
		AdWorld.fresh();
		Assert.False(AdSystem.cache_interstitial("capped"));
		Assert.True(AdSystem.cache_interstitial("free"));
		Assert.Equal(new[] { "interstitial.cache free a3" }, AdWorld.NetA.Calls);
	}

	[Fact]
	public void an_interstitial_that_reaches_the_screen_counts_against_its_placement_limit()
	{
		AdWorld.fresh();
		Assert.True(AdSystem.show_interstitial("once"));
		AdWorld.NetA.send("interstitial_displayed_listener", "NetA_a5");
		AdWorld.NetA.send("interstitial_dismissed_listener", "NetA_a5");
		Assert.False(AdSystem.show_interstitial("once"));
	}

	[Fact]
	public void an_ignoring_placement_does_not_use_up_the_global_allowance()
	{
		AdSystemProfile p = profile(@"[{""IgnoreGlobal"":{}}]", @"[{""MaxPerPeriod"":{""Times"":1,""Seconds"":600}}]");
		AdMediation m = placement(p);
		// Both showings pass the global limiter, yet with IgnoreGlobal that limiter still allows
		// one more.
		m.m_limiter.shown(p.m_limiter_interstitial);
		m.m_limiter.shown(p.m_limiter_interstitial);
		Assert.True(p.m_limiter_interstitial.should_show(null));

		AdSystemProfile q = profile(@"[{""MaxPerPeriod"":{""Times"":5,""Seconds"":600}}]", @"[{""MaxPerPeriod"":{""Times"":1,""Seconds"":600}}]");
		Assert.NotNull(placement(q));
		// Without IgnoreGlobal, one showing fills the global allowance of one, so the next lookup
		// is refused while the placement's own limit of five is not.
		placement(q).m_limiter.shown(q.m_limiter_interstitial);
		Assert.Null(placement(q));
	}

	[Fact]
	public void max_per_period_frees_a_slot_once_the_oldest_showing_is_older_than_the_period()
	{
		AdSystemProfile p = profile(@"[{""MaxPerPeriod"":{""Times"":2,""Seconds"":2}}]");
		AdMediation m = placement(p);
		// Showings at 0 s and 1 s. At 1.8 s the oldest is 1.8 s old, still under the 2 s period.
		// At 2.3 s it is older than the period and a slot frees.
		m.m_limiter.shown(null);
		World.seconds(1f);
		m.m_limiter.shown(null);
		Assert.Null(placement(p));
		World.seconds(0.8f);
		Assert.Null(placement(p));
		World.seconds(0.5f);
		Assert.NotNull(placement(p));
	}

	[Fact]
	public void skip_lets_through_one_request_in_every_interval()
	{
		AdSystemProfile p = profile(@"[{""Skip"":{""Interval"":3}}]");
		// Each pass asks first and then records a showing, so the third of every three passes is
		// let through.
		AdLimiterSet set = ((List<AdMediation>)World.get(p, "m_mediations"))[0].m_limiter;
		var allowed = new List<bool>();
		for (int i = 0; i < 6; ++i)
		{
			allowed.Add(placement(p) != null);
			set.shown(null);
		}

		Assert.Equal(new[] { false, false, true, false, false, true }, allowed);
	}

	[Fact]
	public void timeout_waits_strictly_longer_than_its_seconds_after_the_last_ad()
	{
		AdSystemProfile p = profile(@"[{""Timeout"":{""Seconds"":1}}]");
		// The first lookup passes at 1.1 s. After the showing, a lookup 0.9 s later is refused and
		// one 1.1 s later passes.
		World.seconds(1.1f);
		AdMediation m = placement(p);
		Assert.NotNull(m);
		m.m_limiter.shown(null);
		World.seconds(0.9f);
		Assert.Null(placement(p));
		World.seconds(0.2f);
		Assert.NotNull(placement(p));
	}

	[Fact]
	public void a_profile_needs_exactly_one_named_root_and_unknown_limiters_are_dropped()
	{
		Assert.Null(AdSystemProfileParserJSON.parse(@"{""A"":[],""B"":[]}"));
		Assert.Null(AdSystemProfileParserJSON.parse("not json"));
		// The unknown Sometimes entry is dropped while IgnoreGlobal stays, so p gets past a 100000
		// second global timeout. The root key T becomes Name.
		AdSystemProfile p = profile(@"[{""Sometimes"":{}},{""IgnoreGlobal"":{}}]", @"[{""Timeout"":{""Seconds"":100000}}]");
		Assert.NotNull(placement(p));
		Assert.Equal("T", p.Name);
	}
}
