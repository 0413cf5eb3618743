/*
 * Enforces daily limits on Facebook invites and on app requests per request type, keeping counts
 * and reset times in SaveSystem. A check that finds the current time past the saved reset time
 * stores Main.Midnight as the new reset time and clears that counter. Recipients of sent requests
 * are kept per type as a sorted list of friend IDs, held in memory and saved as a comma-joined
 * string, then rebuilt from saves when needed. setup subscribes the invite-completion listener,
 * which adds to the invite count, and then initializes the Facebook manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FacebookRewardManager
{
	public const string AGREEMENT = "Agreement";
	public const int CRATE_KEY_REQUEST_AMOUNT = 5;
	public const int LEVEL_REQUIREMENT = 7;
	private const string SAVE_KEY_FACEBOOK_INVITE_COUNT = "Social::InviteCount";
	private const string SAVE_KEY_FACEBOOK_INVITE_TIME = "Social::InviteTime";
	private const string SAVE_KEY_FACEBOOK_REQUEST_LIST = "Social::RequestType{0}";
	private const string SAVE_KEY_FACEBOOK_REQUEST_TIME = "Social::RequestTime{0}";
	private const int INVITE_LIMIT_PER_DAY = 5;
	private const int REQUEST_LIMIT_PER_DAY = 10;
	/// <summary>
	/// Per request type, the friend IDs already sent to in the current window; the list length is
	/// the number of requests sent.
	/// </summary>
	private static Dictionary<string, List<string>> s_friend_id_requests = new Dictionary<string, List<string>>(1);
	/// <summary>
	/// Save keys built once per request type and reused, so the format string is applied only on
	/// first use.
	/// </summary>
	private static Dictionary<string, string> s_save_key_request_list = new Dictionary<string, string>(1);
	private static Dictionary<string, string> s_save_key_request_time = new Dictionary<string, string>(1);

	public static RewardCurrency LoginReward { get; set; }

	public static string DescriptionUnavailable
	{
		get
		{
			if (IsAvailable)
			{
				return string.Empty;
			}
			return Localization.Format(StringCache.KEYS_DESCRIPTION_LOCKED_ANIMAL[LineageType.Earth], LEVEL_REQUIREMENT);
		}
	}

	public static bool IsAvailable
	{
		get
		{
			// Any one of these unlocks the feature: being logged in, reaching level 7, or having
			// ever acquired a crate key.
			return GCFacebookManager.Instance.IsLoggedIn || PlayerManager.Level >= LEVEL_REQUIREMENT || Statistics.get_num_acquired(CurrencyType.CrateKey) > 0.0;
		}
	}

	public static int NumDailyInviteSent
	{
		get
		{
			return SaveSystem.get_int(SAVE_KEY_FACEBOOK_INVITE_COUNT);
		}
		private set
		{
			SaveSystem.set_int(SAVE_KEY_FACEBOOK_INVITE_COUNT, Mathf.Max(0, value));
		}
	}

	public static int NumRemainingInvites
	{
		get
		{
			return Mathf.Max(0, INVITE_LIMIT_PER_DAY - NumDailyInviteSent);
		}
	}

	public static void setup()
	{
		add_listeners();
		GCFacebookManager.Instance.initialize();
	}

	public static bool can_send_invites()
	{
		if (!GCFacebookManager.Instance.IsLoggedIn)
		{
			return false;
		}
		// Past the stored reset time, a new window starts that ends at Main.Midnight, and the
		// count goes back to 0.
		if (Main.CurrentTime > SaveSystem.get_double(SAVE_KEY_FACEBOOK_INVITE_TIME))
		{
			SaveSystem.set_double(SAVE_KEY_FACEBOOK_INVITE_TIME, Main.Midnight);
			NumDailyInviteSent = 0;
		}
		// For example, 3 invites sent leaves 2 of the 5.
		return NumRemainingInvites > 0;
	}

	public static bool can_send_requests(string app_request_type)
	{
		if (string.IsNullOrEmpty(app_request_type))
		{
			return false;
		}
		string save_key_request_time = get_save_key_request_time(app_request_type);
		// Same daily window, kept per request type; when it expires, both the saved and the cached
		// recipient lists are emptied.
		if (Main.CurrentTime > SaveSystem.get_double(save_key_request_time))
		{
			SaveSystem.set_double(save_key_request_time, Main.Midnight);
			clear_friend_id_request_list(app_request_type);
		}
		return get_num_requests_remaining(app_request_type) > 0;
	}

	public static void clean_up_requests()
	{
		List<GCFacebookRequest> requests = GCFacebookManager.Instance.Requests;
		if (requests.is_null_or_empty())
		{
			return;
		}
		List<GCFacebookRequest> list = new List<GCFacebookRequest>(requests.Count);
		for (int i = 0; i < requests.Count; i++)
		{
			GCFacebookRequest gCFacebookRequest = requests[i];
			// Requests with no friend, no full or first name, or no type are queued for deletion.
			if (gCFacebookRequest == null || gCFacebookRequest.Friend == null || string.IsNullOrEmpty(gCFacebookRequest.Friend.FullName) || string.IsNullOrEmpty(gCFacebookRequest.Friend.FirstName) || string.IsNullOrEmpty(gCFacebookRequest.RequestType))
			{
				list.Add(gCFacebookRequest);
				continue;
			}
			// Plain and "Agreement" types both map to a currency once the suffix is removed; types
			// that don't map to a currency are deleted too.
			CurrencyType currency_type = EnumHelper.get_currency_type(gCFacebookRequest.RequestType.Replace("Agreement", string.Empty));
			if (currency_type == CurrencyType.Invalid)
			{
				list.Add(gCFacebookRequest);
			}
		}
		GCFacebookManager.Instance.delete_app_request(list, discard_requests: true);
	}

	public static List<GCFacebookFriend> get_available_friends(string app_request_type)
	{
		// Reloads the recipient list from saves, which also replaces the cached copy. It then
		// sorts the list so each friend ID can be found by binary search, and returns the friends
		// not yet sent to.
		List<string> list = build_friend_id_request_list(app_request_type);
		List<GCFacebookFriend> friends = GCFacebookManager.Instance.Friends;
		List<GCFacebookFriend> list2 = new List<GCFacebookFriend>(friends.Count);
		list.Sort();
		for (int i = 0; i < friends.Count; i++)
		{
			string id = friends[i].Id;
			if (list.BinarySearch(id) < 0)
			{
				list2.Add(friends[i]);
			}
		}
		return list2;
	}

	public static int get_num_requests_remaining(string app_request_type)
	{
		if (string.IsNullOrEmpty(app_request_type))
		{
			return 0;
		}
		return Mathf.Max(0, REQUEST_LIMIT_PER_DAY - get_num_requests_sent(app_request_type));
	}

	public static int get_num_requests_sent(string app_request_type)
	{
		if (string.IsNullOrEmpty(app_request_type))
		{
			return 0;
		}
		// When there is no cached entry for this type, the list is loaded from saves, which also
		// fills the cache.
		s_friend_id_requests.TryGetValue(app_request_type, out List<string> value);
		if (value == null)
		{
			value = build_friend_id_request_list(app_request_type);
		}
		return (value != null) ? value.Count : 0;
	}

	public static double get_seconds_remaining(string app_request_type)
	{
		string save_key_request_time = get_save_key_request_time(app_request_type);
		// Seconds until the stored reset time; negative once that time has passed.
		return SaveSystem.get_double(save_key_request_time) - Main.CurrentTime;
	}

	public static void update_sent_app_requests(List<string> friend_ids, string app_request_type)
	{
		if (friend_ids != null && friend_ids.Count != 0 && !string.IsNullOrEmpty(app_request_type))
		{
			s_friend_id_requests.TryGetValue(app_request_type, out List<string> value);
			if (value == null)
			{
				value = new List<string>(friend_ids.Count);
				s_friend_id_requests[app_request_type] = value;
			}
			// Sorting first lets each new ID go in at its binary-search position (~index), which
			// keeps the list sorted and skips duplicates. For example, with [a, c], adding b gets
			// ~1 from BinarySearch, so b is inserted at index 1.
			value.Sort();
			for (int i = 0; i < friend_ids.Count; i++)
			{
				string text = friend_ids[i];
				int index = value.BinarySearch(text);
				if (index < 0)
				{
					value.Insert(~index, text);
				}
			}
			SaveSystem.set_string(get_save_key_request_list(app_request_type), string.Join(",", value.ToArray()));
		}
	}

	private static void add_listeners()
	{
		// Removing first keeps repeated setup calls from subscribing the listener more than once.
		remove_listeners();
		GCFacebookManager.on_app_invite_completed_event += on_app_invite_completed_listener;
	}

	private static void remove_listeners()
	{
		GCFacebookManager.on_app_invite_completed_event -= on_app_invite_completed_listener;
	}

	private static List<string> build_friend_id_request_list(string app_request_type)
	{
		List<string> list = new List<string>();
		if (string.IsNullOrEmpty(app_request_type))
		{
			return list;
		}
		string @string = SaveSystem.get_string(get_save_key_request_list(app_request_type));
		if (!string.IsNullOrEmpty(@string))
		{
			// The saved string was written from a sorted list, and get_available_friends sorts it
			// again before searching.
			list = new List<string>(@string.Split(','));
		}
		s_friend_id_requests[app_request_type] = list;
		return list;
	}

	private static void clear_friend_id_request_list(string app_request_type)
	{
		if (!string.IsNullOrEmpty(app_request_type))
		{
			SaveSystem.set_string(get_save_key_request_list(app_request_type), string.Empty);
			s_friend_id_requests[app_request_type] = new List<string>(0);
		}
	}

	private static string get_save_key_request_list(string app_request_type)
	{
		if (string.IsNullOrEmpty(app_request_type))
		{
			return string.Empty;
		}
		if (!s_save_key_request_list.TryGetValue(app_request_type, out string value))
		{
			value = string.Format(SAVE_KEY_FACEBOOK_REQUEST_LIST, app_request_type);
			s_save_key_request_list[app_request_type] = value;
		}
		return value;
	}

	private static string get_save_key_request_time(string app_request_type)
	{
		if (string.IsNullOrEmpty(app_request_type))
		{
			return string.Empty;
		}
		if (!s_save_key_request_time.TryGetValue(app_request_type, out string value))
		{
			value = string.Format(SAVE_KEY_FACEBOOK_REQUEST_TIME, app_request_type);
			s_save_key_request_time[app_request_type] = value;
		}
		return value;
	}

	private static void on_app_invite_completed_listener(List<string> friend_ids, string request_id)
	{
		// Completions with the request ID "AppInvite" are not counted; any other adds one per
		// friend ID. The setter clamps the stored count at 0.
		if (friend_ids != null && friend_ids.Count != 0 && !string.IsNullOrEmpty(request_id) && request_id != "AppInvite")
		{
			NumDailyInviteSent += friend_ids.Count;
		}
	}
}
