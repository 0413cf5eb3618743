// Test double for an ad network plugged into the ad system as the game plugs its adapters (an
// AdWrapperBase listed in the AdSystemConfig asset). It records what the ad system asks of it;
// the test plays the network's part by sending its callbacks to the handler object, as a native
// SDK does.
using System.Collections.Generic;
using UnityEngine;

public class TestAdNetwork : AdWrapperBase, IInterstitial, IIncentivized, IBanner
{
	public string Identity = "TestNet";
	public string Handler;
	public bool BannerAccepts = true;
	public readonly List<string> Calls = new List<string>();

	public override string get_identity() { return Identity; }

	public override void initialize(string callback_handler) { Handler = callback_handler; }

	/// <summary>Sends a callback to the ad system's object, as the native side does.</summary>
	public void send(string listener, string argument)
	{
		GameObject.Find(Handler).SendMessage(listener, argument);
	}

	void IInterstitial.show(string placement_alias, string placement_id) { Calls.Add("interstitial.show " + placement_alias + " " + placement_id); }
	void IInterstitial.cache(string placement_alias, string placement_id) { Calls.Add("interstitial.cache " + placement_alias + " " + placement_id); }
	bool IInterstitial.has_cached(string placement_id) { return false; }
	void IInterstitial.on_pause() {}
	void IInterstitial.on_unpause() {}
	void IInterstitial.on_quit() {}

	void IIncentivized.show(string placement_alias, string placement_id) { Calls.Add("video.show " + placement_alias + " " + placement_id); }
	void IIncentivized.cache(string placement_alias, string placement_id) { Calls.Add("video.cache " + placement_alias + " " + placement_id); }
	bool IIncentivized.has_cached(string placement_id) { return false; }
	void IIncentivized.on_pause() {}
	void IIncentivized.on_unpause() {}
	void IIncentivized.on_quit() {}

	bool IBanner.enable(int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in)
	{
		Calls.Add("banner.enable " + position + " " + params_in);
		return BannerAccepts;
	}

	void IBanner.disable() { Calls.Add("banner.disable"); }
	void IBanner.show() { Calls.Add("banner.show"); }
	void IBanner.hide() { Calls.Add("banner.hide"); }
	void IBanner.next() { Calls.Add("banner.next"); }
}
