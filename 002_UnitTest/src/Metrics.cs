using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Sends metric events to the metrics adapters. Events tracked before initialize are not sent.
/// Global event data is attached by the adapters to every
/// event; Debug-level events are sent only in test mode, and events the A/B test service has
/// disabled are not sent.
/// </summary>
public class Metrics : Singleton<Metrics>
{
	private const string RANDOM_SAMPLING_THRESHOLD_SAVE_KEY = "CyleBex.Metrics.RandomSamplingThreshold";
	private const int RANDOM_SAMPLING_THRESHOLD_MAX = 100;

	private static Action s_on_initialized = null;

	private List<MetricsAdapterBase> m_adapters = new List<MetricsAdapterBase>();

	/// <summary>
	/// The threshold is drawn once per install, from 1 to 100, and kept, so a player stays in or
	/// out of a sample across sessions.
	/// </summary>
	public Metrics()
	{
		GlobalEventData = new Dictionary<string, string>();

		RandomSamplingThreshold = PlayerPrefs.GetInt(RANDOM_SAMPLING_THRESHOLD_SAVE_KEY, 0);
		if (RandomSamplingThreshold <= 0)
		{
			RandomSamplingThreshold = RandomHelper.random(1, RANDOM_SAMPLING_THRESHOLD_MAX + 1);
			PlayerPrefs.SetInt(RANDOM_SAMPLING_THRESHOLD_SAVE_KEY, RandomSamplingThreshold);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Raised once initialize has run.
	/// </summary>
	public static event Action OnInitializedEvent
	{
		add { s_on_initialized += value; }
		remove { s_on_initialized -= value; }
	}

	public bool Initialized { get; private set; }
	public bool IsTestMode { get; private set; }
	public int RandomSamplingThreshold { get; private set; }
	public Dictionary<string, string> GlobalEventData { get; private set; }

	/// <summary>
	/// Sets up the adapters; later calls do nothing.
	/// </summary>
	public static void initialize(string advertising_id, bool new_player, bool test_mode)
	{
		Metrics metrics = Instance;
		if (metrics.Initialized)
		{
			return;
		}

		metrics.IsTestMode = test_mode;

		LeanplumMetricsAdapter leanplum_adapter = ScriptableObject.CreateInstance<LeanplumMetricsAdapter>();
		leanplum_adapter.set_random_sampling_threshold(ABVariables.RANDOM_SAMPLING_THRESHOLD_LEANPLUM.Value);
		metrics.m_adapters.Add(leanplum_adapter);

		foreach (MetricsAdapterBase adapter in metrics.m_adapters)
		{
			adapter.init(advertising_id, new_player, test_mode);
		}

		metrics.Initialized = true;

		if (s_on_initialized != null)
		{
			s_on_initialized();
		}
	}

	public static void track_event(MetricEventData event_data, MetricsLevel level = MetricsLevel.Normal)
	{
		if (event_data == null)
		{
			return;
		}

		Metrics metrics = Instance;
		if (!metrics.Initialized)
		{
			return;
		}

		if (level == MetricsLevel.Debug && !metrics.IsTestMode)
		{
			return;
		}

		if (!ABTestManager.Instance.is_event_enabled(event_data.EventName))
		{
			return;
		}

		foreach (MetricsAdapterBase adapter in metrics.m_adapters)
		{
			adapter.track_event(event_data);
		}
	}

	/// <summary>
	/// Sets a value sent with every later event; a later call with the same key replaces it.
	/// </summary>
	public static void add_global_event_data(string key, string value)
	{
		Instance.GlobalEventData[key] = value;
	}

	/// <summary>
	/// The object as indented JSON, each line after the first starting with the padding.
	/// </summary>
	public static string object_to_formatted_json_string(object obj, string padding)
	{
		string json = JSONUtility.encode_json(obj);
		try
		{
			using (JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(json)))
			{
				// Date-like strings are kept as written.
				reader.DateParseHandling = DateParseHandling.None;
				json = JToken.ReadFrom(reader).ToString(Formatting.Indented);
			}
		}
		catch (JsonException)
		{
		}

		if (string.IsNullOrEmpty(padding))
		{
			return json;
		}

		return json.Replace("\n", "\n" + padding);
	}
}
