/// <summary>
/// Downloads a one-off patch save stored under the player's cloud id, checks it, splits it, and
/// applies it to the local game. get_new_cloud_data asks for a header, and the header listener
/// requests the latest state of this save type if one exists. The load listener then runs
/// parse_data, which fills the four key dictionaries, moves animal counts into AnimalTypes and
/// currency amounts into CurrencyDelta, takes out the user message, and raises
/// on_cloud_patch_available_event. A later load() writes the leftover keys into SaveSystem, grants
/// the animals and currency, and then posts a one-byte state that parse_data rejects, so the same
/// patch is not applied twice. The header request shares a lock with CloudSaveHandler: neither
/// starts one while the other's IsRequestingHeader is set.
/// </summary>
public static class CloudPatchHandler
{
	#region Private Statics

	/// <summary>
	/// parse_data rejects any patch without this string key. Its value becomes MessageToUser, and
	/// the key is then removed so it is never written into SaveSystem.
	/// </summary>
	public const string SAVE_KEY_MESSAGE_TO_USER = "CloudPatchHandler::MessageToUser";

	/// <summary>
	/// Premium amount granted when none of the patch's double keys maps to a valid currency type.
	/// </summary>
	private const double DEFAULT_CURRENCY_PREMIUM = 5.0;

	private const string SAVE_TYPE = "CloudPatchZoo";

	#endregion
	#region Public Stuff

	/// <summary>
	/// Raised only after parse_data accepts a loaded patch, so listeners can offer load() to the
	/// player.
	/// </summary>
	public static event System.Action on_cloud_patch_available_event = null;

	public static event System.Action on_cloud_patch_load_begin_event = null;

	public static event System.Action on_cloud_patch_load_complete_event = null;

	/// <summary>
	/// Filled by parse_data from int keys that map to a valid animal type. If two keys map to the
	/// same type, the later one overwrites the earlier.
	/// </summary>
	public static System.Collections.Generic.Dictionary<AnimalType, int> AnimalTypes { get; private set; }

	public static System.Collections.Generic.List<CurrencyDelta> CurrencyDelta { get; private set; }

	public static bool IsRequestingHeader { get; private set; }

	public static string MessageToUser { get; private set; }

	/// <summary>
	/// Prefers the logged-in CloudSaveHandler.PrimaryId and falls back to PlayerManager.UserID when
	/// that is null or empty, so a patch can be fetched without a login.
	/// </summary>
	public static string CloudPatchID
	{
		get
		{
			string id = CloudSaveHandler.PrimaryId;

			if (string.IsNullOrEmpty(id))
			{
				id = PlayerManager.UserID;
			}

			return id;
		}
	}

	/// <summary>
	/// The getter returns false, so the guards that test it here and in CloudSaveHandler.post never
	/// stop a call.
	/// </summary>
	public static bool IsCustomerSupportTool
	{
		get { return false; }
	}

	/// <summary>
	/// True only between a successful parse_data and the next clear_cloud_data, because every
	/// failure path and post null the dictionaries again.
	/// </summary>
	public static bool IsCloudDataAvailable
	{
		get
		{
			return s_dictionary_int != null
				&& s_dictionary_float != null
				&& s_dictionary_double != null
				&& s_dictionary_string != null;
		}
	}

	public static void setup()
	{
		add_listeners();
	}

	/// <summary>
	/// Leaves AnimalTypes and CurrencyDelta empty rather than null, so later loops over them are
	/// safe. Nulling the four dictionaries makes IsCloudDataAvailable false.
	/// </summary>
	public static void clear_cloud_data()
	{
		AnimalTypes = new System.Collections.Generic.Dictionary<AnimalType, int>(new EnumEqualityComparer<AnimalType>());
		CurrencyDelta = new System.Collections.Generic.List<CurrencyDelta>(4);

		s_dictionary_int = null;
		s_dictionary_float = null;
		s_dictionary_double = null;
		s_dictionary_string = null;
	}

	public static void get_new_cloud_data()
	{
		// Only one header request runs at a time across both handlers. Both handlers receive every
		// header event and tell them apart only by their own flag.
		if (IsCustomerSupportTool || IsRequestingHeader || CloudSaveHandler.IsRequestingHeader)
		{
			return;
		}

		IsRequestingHeader = true;

		GCCloudSaveManager.load_header(CloudPatchID, CloudSaveHandler.SecondaryIds);
	}

	public static void load()
	{
		// Without parsed data there is nothing to apply, and neither event is raised.
		if (IsCustomerSupportTool || !IsCloudDataAvailable)
		{
			return;
		}

		if (on_cloud_patch_load_begin_event != null)
		{
			on_cloud_patch_load_begin_event();
		}

		load_cloud_data();

		if (on_cloud_patch_load_complete_event != null)
		{
			on_cloud_patch_load_complete_event();
		}
	}

	public static void post(string user_id, byte[] serialized_bytes)
	{
		if (string.IsNullOrEmpty(user_id) || serialized_bytes == null)
		{
			return;
		}

		// Clears any earlier pending id before the new one is set below.
		reset_pending();

		// The payload is a single zero byte, not serialized_bytes. parse_data rejects data of one
		// byte or less, so the stored patch is replaced by one that will never apply.
		string payload = System.Convert.ToBase64String(new byte[] { 0 });

		if (string.IsNullOrEmpty(payload))
		{
			return;
		}

		// Dropping the parsed data keeps IsCloudDataAvailable false after load, so a second load()
		// call returns early.
		clear_cloud_data();

		s_pending_id = user_id;

		GCCloudSaveManager.post_state(s_pending_id, SAVE_TYPE, payload);
	}

	private static void add_listeners()
	{
		// Removing the handlers first means that calling setup again does not subscribe them
		// twice.
		remove_listeners();

		GCCloudSaveManager.OnSaveStatePostSuccessEvent += on_save_state_post_success_listener;
		GCCloudSaveManager.OnSaveStatePostFailedEvent += on_save_state_post_failed_listener;
		GCCloudSaveManager.OnHeaderInfoLoadSuccessEvent += on_header_info_load_success_listener;
		GCCloudSaveManager.OnHeaderInfoLoadFailedEvent += on_header_info_load_failed_listener;
		GCCloudSaveManager.OnSaveStateLoadSuccessEvent += on_save_state_load_success_listener;
		GCCloudSaveManager.OnSaveStateLoadFailedEvent  += on_save_state_load_failed_listener;
	}

	private static void remove_listeners()
	{
		GCCloudSaveManager.OnSaveStatePostSuccessEvent -= on_save_state_post_success_listener;
		GCCloudSaveManager.OnSaveStatePostFailedEvent -= on_save_state_post_failed_listener;
		GCCloudSaveManager.OnHeaderInfoLoadSuccessEvent -= on_header_info_load_success_listener;
		GCCloudSaveManager.OnHeaderInfoLoadFailedEvent -= on_header_info_load_failed_listener;
		GCCloudSaveManager.OnSaveStateLoadSuccessEvent -= on_save_state_load_success_listener;
		GCCloudSaveManager.OnSaveStateLoadFailedEvent  -= on_save_state_load_failed_listener;
	}

	/// <summary>
	/// Runs after parse_data has stripped the animal, currency and message keys, so only the
	/// remaining keys are copied into SaveSystem.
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

		AnimalManager.create_animals(AnimalTypes, AnimalSource.CloudPatch);
		CurrencyManager.add_amount(CurrencyDelta);

		// This must come last because post calls clear_cloud_data, which replaces AnimalTypes and
		// CurrencyDelta with empty collections.
		post(CloudPatchID, new byte[] { 0 });
	}

	private static bool parse_data(string data)
	{
		// Starts from empty collections so that no result from an earlier patch leaks into this
		// one.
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

		// This rejects the one-byte state that post writes after a patch has been applied.
		if (compressed_bytes.Length <= 1)
		{
			return false;
		}

		bool is_valid = SaveStateExporter.load_from_data(compressed_bytes, ref s_dictionary_int, ref s_dictionary_float, ref s_dictionary_double, ref s_dictionary_string);

		if (!is_valid)
		{
			clear_cloud_data();

			return false;
		}

		if (!s_dictionary_string.ContainsKey(SAVE_KEY_MESSAGE_TO_USER))
		{
			clear_cloud_data();

			return false;
		}

		// A patch holding only the message key is treated as empty. For example, zero int, float
		// and double entries plus one string entry give 0, 0, 0 and 1, so it is rejected.
		if (s_dictionary_int.Count == 0
			&& s_dictionary_float.Count == 0
			&& s_dictionary_double.Count == 0
			&& s_dictionary_string.Count <= 1)
		{
			clear_cloud_data();

			return false;
		}

		// Keys whose name maps to AnimalType.Invalid stay in s_dictionary_int and are later
		// written to SaveSystem as plain ints.
		foreach (System.Collections.Generic.KeyValuePair<string, int> pair in s_dictionary_int)
		{
			AnimalType animal_type = EnumHelper.get_animal_type(pair.Key);

			if (animal_type == AnimalType.Invalid)
			{
				continue;
			}

			AnimalTypes[animal_type] = pair.Value;
		}

		foreach (System.Collections.Generic.KeyValuePair<string, double> pair in s_dictionary_double)
		{
			CurrencyType currency_type = EnumHelper.get_currency_type(pair.Key);

			if (currency_type == CurrencyType.Invalid)
			{
				continue;
			}

			CurrencyDelta.Add(new CurrencyDelta(currency_type, pair.Value, CurrencySource.CloudPatch));
		}

		// Each extracted entry is removed by its EnumCache name, so load_cloud_data does not also
		// write it into SaveSystem.
		foreach (System.Collections.Generic.KeyValuePair<AnimalType, int> pair in AnimalTypes)
		{
			s_dictionary_int.Remove(EnumCache.ANIMAL_TYPE[pair.Key]);
		}

		for (int i = 0; i < CurrencyDelta.Count; ++i)
		{
			s_dictionary_double.Remove(EnumCache.CURRENCY_TYPE[CurrencyDelta[i].CurrencyType]);
		}

		// Example: a patch whose only double key maps to CurrencyType.Invalid ends with one delta
		// of Premium 5.0.
		if (CurrencyDelta.Count == 0)
		{
			CurrencyDelta.Add(new CurrencyDelta(CurrencyType.Premium, DEFAULT_CURRENCY_PREMIUM, CurrencySource.CloudPatch));
		}

		MessageToUser = s_dictionary_string[SAVE_KEY_MESSAGE_TO_USER];
		s_dictionary_string.Remove(SAVE_KEY_MESSAGE_TO_USER);

		return true;
	}

	private static void reset_pending()
	{
		s_pending_id = string.Empty;
	}

	#endregion
	#region Private Statics

	private static System.Collections.Generic.Dictionary<string, int> s_dictionary_int = null;

	private static System.Collections.Generic.Dictionary<string, float> s_dictionary_float = null;

	private static System.Collections.Generic.Dictionary<string, double> s_dictionary_double = null;

	private static System.Collections.Generic.Dictionary<string, string> s_dictionary_string = null;

	/// <summary>
	/// Set by post and emptied when any post success or failure event arrives. These listeners do
	/// not check which handler made the post.
	/// </summary>
	private static string s_pending_id = string.Empty;

	#endregion
	#region Event Listeners

	private static void on_header_info_load_failed_listener(string error)
	{
		if (!IsRequestingHeader)
		{
			return;
		}

		IsRequestingHeader = false;
	}

	/// <summary>
	/// Handles headers requested by either handler, but acts only while this handler's own request
	/// is open.
	/// </summary>
	private static void on_header_info_load_success_listener()
	{
		if (!IsRequestingHeader)
		{
			return;
		}

		if (GCCloudSaveManager.get_available_save_states(SAVE_TYPE).Count > 0)
		{
			// The latest state arrives later through on_save_state_load_success_listener.
			GCCloudSaveManager.load_latest_save_state(CloudPatchID, CloudSaveHandler.SecondaryIds, SAVE_TYPE);
		}

		IsRequestingHeader = false;
	}

	private static void on_save_state_load_failed_listener(string error)
	{
	}

	private static void on_save_state_load_success_listener(string type, int epoch_date, string data)
	{
		// CloudSaveHandler receives the same load events, so states of other save types are
		// ignored here.
		if (type != SAVE_TYPE)
		{
			return;
		}

		if (!parse_data(data))
		{
			return;
		}

		if (on_cloud_patch_available_event != null)
		{
			on_cloud_patch_available_event();
		}
	}

	private static void on_save_state_post_failed_listener(string error)
	{
		reset_pending();
	}

	private static void on_save_state_post_success_listener()
	{
		reset_pending();
	}

	#endregion
}
