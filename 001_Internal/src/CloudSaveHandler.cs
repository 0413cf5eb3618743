/// <summary>
/// Keeps the logged-in Facebook user's game in a cloud save and decides when it may be read back or
/// overwritten. A header request, started on login or by get_new_cloud_data, leads to loading the
/// latest state of this save type. parse_data then reads summary stats from it into the CloudData
/// properties and raises on_cloud_save_available_event. load() wipes the "ZooSave" data and writes
/// the cloud keys into SaveSystem, or, if none are parsed, replays the bytes of the last post. post
/// uploads the local save when forced or when IsAutoPostActive allows it, and records the local
/// stats so later automatic posts compare against them. The header lock is shared with
/// CloudPatchHandler, and IsAutoPostSafe is changed only by the header and load listeners and
/// parse_data.
/// </summary>
public static class CloudSaveHandler
{
	#region Public Stuff

	public static event System.Action on_cloud_save_available_event = null;

	public static event System.Action on_cloud_save_load_begin_event = null;

	public static event System.Action on_cloud_save_load_complete_event = null;

	/// <summary>
	/// Set to Main.BASE_DATE by clear_cloud_data. A parsed save overwrites it with the load event's
	/// epoch seconds, and a post overwrites it with Main.Date.
	/// </summary>
	public static System.DateTime CloudDataSaveDate { get; private set; }

	public static double CloudDataSecondsInGame { get; private set; }

	public static double CloudDataCurrencySoft { get; private set; }

	public static int CloudDataNumAnimals { get; private set; }

	public static int CloudDataPlayerLevel { get; private set; }

	public static double CloudDataPlayerXP { get; private set; }

	public static string CloudDataTournamentID { get; private set; }

	public static float CloudDataVersion { get; private set; }

	/// <summary>
	/// Starts false, so automatic posts wait for a header or load result. It becomes true when the
	/// header shows no save or a state of this type arrives, and false on a header or load failure
	/// or when the cloud version is newer than the app.
	/// </summary>
	public static bool IsAutoPostSafe { get; private set; }

	/// <summary>
	/// Set on every header success, including headers requested by CloudPatchHandler.
	/// </summary>
	public static bool IsHeaderUsable { get; private set; }

	public static bool IsRequestingHeader { get; private set; }

	public static bool HasCloudData
	{
		get
		{
			return s_dictionary_int != null
				&& s_dictionary_float != null
				&& s_dictionary_double != null
				&& s_dictionary_string != null;
		}
	}

	/// <summary>
	/// After clear_cloud_data the version is 0, so this is true until a parse or a post sets it.
	/// </summary>
	public static bool IsAppVersionCurrent
	{
		get { return CloudDataVersion <= AppInfo.Instance.Version; }
	}

	public static bool IsAvailable
	{
		get { return GCFacebookManager.Instance.IsInitialized && GCFacebookManager.Instance.IsLoggedIn && !string.IsNullOrEmpty(PrimaryId); }
	}

	public static string PrimaryId
	{
		get
		{
			GCFacebookFriend user = GCFacebookManager.Instance.CurrentUser;

			if (user == null)
			{
				return string.Empty;
			}

			return user.Id;
		}
	}

	/// <summary>
	/// When there is no user, this returns the shared empty SECONDARY_IDS dictionary instead of
	/// null.
	/// </summary>
	public static System.Collections.Generic.Dictionary<string, string> SecondaryIds
	{
		get
		{
			GCFacebookFriend user = GCFacebookManager.Instance.CurrentUser;

			if (user == null)
			{
				return SECONDARY_IDS;
			}

			return user.SecondaryIds;
		}
	}

	public static string LastPostedCloudId
	{
		get { return SaveSystem.get_string(SAVE_KEY_LAST_POSTED_FACEBOOK_ID, string.Empty); }
		private set { SaveSystem.set_string(SAVE_KEY_LAST_POSTED_FACEBOOK_ID, value); }
	}

	/// <summary>
	/// True from post until a post success or failure event. While true, load() returns early and
	/// IsAutoPostActive is false.
	/// </summary>
	public static bool PendingPost
	{
		get
		{
			if (string.IsNullOrEmpty(s_pending_id))
			{
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// Automatic posting stops if any cloud stat is ahead of the local one, so a more advanced
	/// cloud save is not overwritten without force. Example: cloud level 12 against local level 10
	/// returns false.
	/// </summary>
	public static bool IsAutoPostActive
	{
		get
		{
			if (PendingPost || !IsAutoPostSafe)
			{
				return false;
			}

			if (CloudDataSecondsInGame > Main.SecondsInGame)
			{
				return false;
			}

			if (CloudDataCurrencySoft > Statistics.get_num_acquired(CurrencyType.Soft))
			{
				return false;
			}

			if (CloudDataNumAnimals > AnimalManager.NumAnimals)
			{
				return false;
			}

			if (CloudDataPlayerLevel > PlayerManager.Level)
			{
				return false;
			}

			if (CloudDataPlayerXP > Statistics.get_num_acquired(CurrencyType.XP))
			{
				return false;
			}

			return true;
		}
	}

	public static void setup()
	{
		add_listeners();
		// Clearing at setup gives the CloudData stats defined values before any header arrives.
		clear_cloud_data();
	}

	public static void clear_cloud_data()
	{
		s_dictionary_int = null;
		s_dictionary_float = null;
		s_dictionary_double = null;
		s_dictionary_string = null;

		CloudDataCurrencySoft = 0.0;
		CloudDataNumAnimals = 0;
		CloudDataPlayerLevel = 0;
		CloudDataPlayerXP = 0.0;
		CloudDataSaveDate = Main.BASE_DATE;
		CloudDataSecondsInGame = 0.0;
		CloudDataVersion = 0f;
	}

	public static void get_new_cloud_data()
	{
		// A request needs an initialised, logged-in Facebook session with a non-empty user id.
		if (!GCFacebookManager.Instance.IsInitialized
			|| !GCFacebookManager.Instance.IsLoggedIn
			|| string.IsNullOrEmpty(PrimaryId))
		{
			return;
		}

		// Only one header request runs at a time across this handler and CloudPatchHandler.
		if (IsRequestingHeader || CloudPatchHandler.IsRequestingHeader)
		{
			return;
		}

		IsRequestingHeader = true;

		GCCloudSaveManager.load_header(PrimaryId, SecondaryIds);
	}

	/// <summary>
	/// Only CurrencyType.Soft has a cloud value. Every other currency type returns 0.
	/// </summary>
	public static double get_cloud_currency_soft(CurrencyType currency_type)
	{
		switch (currency_type)
		{
			case CurrencyType.Soft:
			{
				return CloudDataCurrencySoft;
			}
		}

		return 0.0;
	}

	public static void load()
	{
		// Parsed cloud data takes priority over the bytes from the last post. With neither, or
		// with a post still in flight, nothing is loaded.
		if (PendingPost || (!HasCloudData && s_last_post_data == null))
		{
			return;
		}

		if (on_cloud_save_load_begin_event != null)
		{
			on_cloud_save_load_begin_event();
		}

		// The existing save is wiped first, so keys missing from the cloud save do not survive the
		// load.
		SaveSystem.delete_all("ZooSave");

		if (HasCloudData)
		{
			load_cloud_data();
		}
		else
		{
			load_last_post_data();
		}

		if (on_cloud_save_load_complete_event != null)
		{
			on_cloud_save_load_complete_event();
		}
	}

	public static void post(byte[] serialized_bytes, bool force)
	{
		if (!IsAvailable)
		{
			return;
		}

		if (CloudPatchHandler.IsCustomerSupportTool)
		{
			return;
		}

		// A pending post or a cloud save that is ahead blocks automatic posts. force skips this
		// check.
		if (!IsAutoPostActive && !force)
		{
			return;
		}

		// Any earlier pending id is cleared here, even if the checks below then stop the post.
		reset_pending();

		if (serialized_bytes == null || !IsAppVersionCurrent)
		{
			return;
		}

		string payload = System.Convert.ToBase64String(serialized_bytes);

		if (string.IsNullOrEmpty(payload))
		{
			return;
		}

		// After this HasCloudData is false, so a later load() replays s_last_post_data instead of
		// an older download.
		clear_cloud_data();

		// These local stats become the baseline that IsAutoPostActive compares against. Automatic
		// posts continue while no local stat drops below its recorded value.
		CloudDataVersion = AppInfo.Instance.Version;
		CloudDataSaveDate = Main.Date;
		CloudDataSecondsInGame = Main.SecondsInGame;
		CloudDataCurrencySoft = Statistics.get_num_acquired(CurrencyType.Soft);
		CloudDataNumAnimals = AnimalManager.NumAnimals;
		CloudDataPlayerLevel = PlayerManager.Level;
		CloudDataPlayerXP = Statistics.get_num_acquired(CurrencyType.XP);

		s_last_post_data = serialized_bytes;

		s_pending_id = PrimaryId;

		GCCloudSaveManager.post_state(s_pending_id, SAVE_TYPE, payload);
	}

	private static void add_listeners()
	{
		remove_listeners();

		GCCloudSaveManager.OnSaveStatePostSuccessEvent += on_save_state_post_success_listener;
		GCCloudSaveManager.OnSaveStatePostFailedEvent += on_save_state_post_failed_listener;
		GCCloudSaveManager.OnHeaderInfoLoadSuccessEvent += on_header_info_load_success_listener;
		GCCloudSaveManager.OnHeaderInfoLoadFailedEvent += on_header_info_load_failed_listener;
		GCCloudSaveManager.OnSaveStateLoadSuccessEvent += on_save_state_load_success_listener;
		GCCloudSaveManager.OnSaveStateLoadFailedEvent  += on_save_state_load_failed_listener;

		// A completed login starts a header request through on_login_complete_listener.
		GCFacebookManager.on_login_complete_event += on_login_complete_listener;
	}

	private static void remove_listeners()
	{
		GCCloudSaveManager.OnSaveStatePostSuccessEvent -= on_save_state_post_success_listener;
		GCCloudSaveManager.OnSaveStatePostFailedEvent -= on_save_state_post_failed_listener;
		GCCloudSaveManager.OnHeaderInfoLoadSuccessEvent -= on_header_info_load_success_listener;
		GCCloudSaveManager.OnHeaderInfoLoadFailedEvent -= on_header_info_load_failed_listener;
		GCCloudSaveManager.OnSaveStateLoadSuccessEvent -= on_save_state_load_success_listener;
		GCCloudSaveManager.OnSaveStateLoadFailedEvent  -= on_save_state_load_failed_listener;
		
		GCFacebookManager.on_login_complete_event -= on_login_complete_listener;
	}

	/// <summary>
	/// Called only from load(), after the "ZooSave" data has been deleted, and writes every parsed
	/// key back into SaveSystem.
	/// </summary>
	private static void load_cloud_data()
	{
		foreach (System.Collections.Generic.KeyValuePair<string, int> pair in s_dictionary_int)
		{
			SaveSystem.set_int(pair.Key, pair.Value);
		}

		foreach (System.Collections.Generic.KeyValuePair<string, float> pair in s_dictionary_float)
		{
			SaveSystem.set_float(pair.Key, pair.Value);
		}

		foreach (System.Collections.Generic.KeyValuePair<string, double> pair in s_dictionary_double)
		{
			SaveSystem.set_double(pair.Key, pair.Value);
		}

		foreach (System.Collections.Generic.KeyValuePair<string, string> pair in s_dictionary_string)
		{
			SaveSystem.set_string(pair.Key, pair.Value);
		}
	}

	private static void load_last_post_data()
	{
		SaveSystem.load_game_state(string.Empty, s_last_post_data);
		// The bytes are used once, so a second load() without a new post or download returns
		// early.
		s_last_post_data = null;
	}

	private static void reset_pending()
	{
		s_pending_id = string.Empty;
	}

	private static bool parse_data(string data)
	{
		clear_cloud_data();

		byte[] compressed_bytes = null;

		try
		{
			compressed_bytes = System.Convert.FromBase64String(data);
		}
		catch (System.Exception)
		{
			return false;
		}

		if (compressed_bytes == null)
		{
			return false;
		}

		// An empty decode is rejected. CloudPatchHandler rejects one byte as well, but this
		// handler accepts it.
		if (compressed_bytes.Length == 0)
		{
			return false;
		}

		bool is_valid = SaveStateExporter.load_from_data(compressed_bytes, ref s_dictionary_int, ref s_dictionary_float, ref s_dictionary_double, ref s_dictionary_string);

		if (!is_valid)
		{
			clear_cloud_data();

			return false;
		}

		double seconds_in_game = 0.0;
		// A save without play time is treated as invalid. The other stats below fall back to 0 or
		// empty when their key is missing.
		if (!s_dictionary_double.TryGetValue("Main::PlayTimeSeconds", out seconds_in_game))
		{
			clear_cloud_data();

			return false;
		}

		string currency_key = Statistics.SAVE_KEY_CURRENCY_ACQUIRED[CurrencyType.Soft];
		string animal_key   = "AnimalManager::NumHexValues";
		string level_key    = "Player::Level";
		string xp_key       = Statistics.SAVE_KEY_CURRENCY_ACQUIRED[CurrencyType.XP];
		string tournament_key = "TournamentManager::ID";

		CloudDataCurrencySoft = s_dictionary_double.ContainsKey(currency_key) ? s_dictionary_double[currency_key] : 0.0;
		CloudDataNumAnimals   = s_dictionary_int.ContainsKey(animal_key)      ? s_dictionary_int[animal_key]      : 0;
		CloudDataPlayerLevel  = s_dictionary_int.ContainsKey(level_key)       ? s_dictionary_int[level_key]       : 0;
		CloudDataPlayerXP     = s_dictionary_double.ContainsKey(xp_key)       ? s_dictionary_double[xp_key]       : 0.0;
		CloudDataVersion      = s_dictionary_float.ContainsKey("Main::Version")  ? s_dictionary_float["Main::Version"]  : 0f;
		CloudDataTournamentID = s_dictionary_string.ContainsKey(tournament_key) ? s_dictionary_string[tournament_key] : string.Empty;
		
		CloudDataSecondsInGame = seconds_in_game;

		// A save written by a newer app version is not offered, and automatic posting stops so the
		// local save cannot overwrite it.
		if (CloudDataVersion > AppInfo.Instance.Version)
		{
			IsAutoPostSafe = false;

			return false;
		}

		// A player enrolled in a tournament is offered only a save from that same tournament. The
		// stats read above are kept.
		if (TournamentManager.IsEnrolled && CloudDataTournamentID != TournamentManager.TournamentID)
		{
			return false;
		}

		return true;
	}

	#endregion
	#region Private Statics

	/// <summary>
	/// Shared empty dictionary that SecondaryIds returns when there is no current user.
	/// </summary>
	private static readonly System.Collections.Generic.Dictionary<string, string> SECONDARY_IDS = new System.Collections.Generic.Dictionary<string, string>(0);

	private const string SAVE_KEY_LAST_POSTED_FACEBOOK_ID = "CloudSaveHandler::LastPostedFacebookId";

	private const string SAVE_TYPE = "CloudSaveZoo";

	/// <summary>
	/// Id of the post in flight. Copied into LastPostedCloudId when a post succeeds, then emptied.
	/// </summary>
	private static string s_pending_id = string.Empty;

	private static System.Collections.Generic.Dictionary<string, int> s_dictionary_int = null;

	private static System.Collections.Generic.Dictionary<string, float> s_dictionary_float = null;

	private static System.Collections.Generic.Dictionary<string, double> s_dictionary_double = null;

	private static System.Collections.Generic.Dictionary<string, string> s_dictionary_string = null;

	/// <summary>
	/// Bytes of the most recent post. load() uses them when no downloaded save is parsed, then
	/// drops them.
	/// </summary>
	private static byte[] s_last_post_data = null;

	#endregion
	#region Event Listeners

	private static void on_login_complete_listener()
	{
		// Does the same as get_new_cloud_data but without the Facebook checks, since a login has
		// just completed.
		if (IsRequestingHeader || CloudPatchHandler.IsRequestingHeader)
		{
			return;
		}

		IsRequestingHeader = true;

		GCCloudSaveManager.load_header(PrimaryId, SecondaryIds);
	}

	private static void on_save_state_post_success_listener()
	{
		// Records the id that was posted. This listener also runs for posts made by
		// CloudPatchHandler.
		LastPostedCloudId = s_pending_id;

		reset_pending();
	}

	private static void on_save_state_post_failed_listener(string error)
	{
		reset_pending();
	}

	private static void on_header_info_load_success_listener()
	{
		// Set for every header loaded, the patch's too: the restore popup reads it on each one.
		IsHeaderUsable = GCCloudSaveManager.get_available_save_states(SAVE_TYPE).Count > 0;

		if (!IsRequestingHeader)
		{
			return;
		}

		if (IsHeaderUsable)
		{
			GCCloudSaveManager.load_latest_save_state(PrimaryId, SecondaryIds, SAVE_TYPE);
		}
		else
		{
			// With no cloud save of this type, there is nothing to overwrite, so automatic posting
			// is allowed.
			IsAutoPostSafe = true;
		}
		
		IsRequestingHeader = false;
	}

	private static void on_header_info_load_failed_listener(string error)
	{
		if (!IsRequestingHeader)
		{
			return;
		}

		IsRequestingHeader = false;

		IsAutoPostSafe = false;
	}

	private static void on_save_state_load_success_listener(string type, int epoch_date, string data)
	{
		if (type != SAVE_TYPE)
		{
			return;
		}

		// Set before parsing. For example, if the cloud version is 1.3 and the app is 1.2,
		// parse_data then sets this back to false.
		IsAutoPostSafe = true;

		if (!parse_data(data))
		{
			return;
		}

		System.DateTime date = DateTimeUtilities.UNIX_EPOCH;

		// Set only after parse_data, because it clears the date back to Main.BASE_DATE.
		CloudDataSaveDate = date.AddSeconds(epoch_date);

		if (on_cloud_save_available_event != null)
		{
			on_cloud_save_available_event();
		}
	}

	private static void on_save_state_load_failed_listener(string error)
	{
		IsAutoPostSafe = false;
	}

	#endregion
}
