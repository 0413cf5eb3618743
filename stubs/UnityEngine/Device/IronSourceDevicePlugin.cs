// Part of the device stand-in: the Java plugin com.dalratec.GCIronSourceAndroid (the ad network's
// video, interstitial and banner service on the device), which the game reaches through
// AndroidJavaObject calls on the plugin's "instance" and which answers, as the device does, with
// UnitySendMessage-style messages (method name, one string) to the object named by
// set_callback_object, on a later frame. The network behind it has no fill: every ad and banner
// request answers that it failed to load, has_cached_* answer false, the offer wall has no credits.
// Only a test's own call (TestNextAdFills) makes the next ad request fill: an interstitial then loads
// (a cache request) or shows and is dismissed; a rewarded video shows, grants TestRewardAmount and is
// dismissed.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public static class IronSourceDevicePlugin
	{
		/// <summary>The Java object the game calls: what AndroidJavaClass("com.dalratec.GCIronSourceAndroid").CallStatic("instance") answers.</summary>
		internal const string INSTANCE = "com.dalratec.GCIronSourceAndroid.instance";

		const string PROVIDER = "IronSource";

		/// <summary>Test hook: the next interstitial or rewarded video request fills (once).</summary>
		public static bool TestNextAdFills { get; set; }

		/// <summary>The reward a filled rewarded video grants.</summary>
		public static int TestRewardAmount { get; set; } = 1;

		static string s_callback_object = string.Empty;
		static bool s_interstitial_cached;
		static bool s_incentivized_cached;
		static readonly List<KeyValuePair<string, string>> s_pending = new List<KeyValuePair<string, string>>();
		static Host s_host;

		internal static void call(string method, object[] args)
		{
			switch (method)
			{
			case "set_callback_object":
				s_callback_object = (string)args[0];
				break;
			case "request_interstitial":
				request("interstitial", (string)args[0], (bool)args[2], ref s_interstitial_cached);
				break;
			case "request_incentivized":
				request("incentivized", (string)args[0], (bool)args[2], ref s_incentivized_cached);
				break;
			case "show_offerwall":
				send("incentivized_failed_to_load_listener", PROVIDER + "_" + args[0]);
				send("track_incentivized_failed_to_load_listener", PROVIDER + "_" + args[0]);
				break;
			case "create_banner":
				send("banner_failed_to_load_listener", PROVIDER + "_" + args[1]);
				send("track_banner_failed_to_load_listener", PROVIDER + "_" + args[1]);
				break;
			}
		}

		internal static object answer(string method)
		{
			if (method == "has_cached_interstitial") return s_interstitial_cached;
			if (method == "has_cached_incentivized") return s_incentivized_cached;
			return null;
		}

		/// <summary>A cache request loads an ad; a show request shows the cached or a fresh one.</summary>
		static void request(string kind, string placement_alias, bool cache, ref bool cached)
		{
			string id = PROVIDER + "_" + placement_alias;
			bool fills = cached || TestNextAdFills;
			TestNextAdFills = false;
			if (!fills)
			{
				send(kind + "_failed_to_load_listener", id);
				send("track_" + kind + "_failed_to_load_listener", id);
				return;
			}
			if (cache)
			{
				cached = true;
				send(kind + "_loaded_listener", id);
				send("track_" + kind + "_loaded_listener", id);
				return;
			}
			cached = false;
			send(kind + "_displayed_listener", id);
			send("track_" + kind + "_displayed_listener", id);
			if (kind == "incentivized")
			{
				string reward = "{\"GC_PROVIDER_NAME\":\"" + PROVIDER + "\",\"GC_PLACEMENT_ALIAS\":\"" + placement_alias
					+ "\",\"REWARD_AMOUNT\":\"" + TestRewardAmount.ToString(CultureInfo.InvariantCulture) + "\"}";
				send("incentivized_reward_granted_listener", reward);
				send("track_incentivized_reward_granted_listener", reward);
			}
			send(kind + "_dismissed_listener", id);
			send("track_" + kind + "_dismissed_listener", id);
		}

		static void send(string method, string value)
		{
			s_pending.Add(new KeyValuePair<string, string>(method, value));
			if (s_host == null)
			{
				GameObject host = new GameObject("IronSourceDevicePlugin");
				Object.DontDestroyOnLoad(host);
				s_host = host.AddComponent<Host>();
			}
		}

		/// <summary>Delivers the plugin's messages on the next frame, as the device posts them to the engine.</summary>
		sealed class Host : MonoBehaviour
		{
			void Update()
			{
				if (s_pending.Count == 0) return;
				var messages = s_pending.ToArray();
				s_pending.Clear();
				foreach (var message in messages)
				{
					GameObject target = GameObject.Find(s_callback_object);
					if (target != null) target.SendMessage(message.Key, message.Value, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
