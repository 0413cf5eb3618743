/*
 * Runs the loading scene's startup sequence once per process. Start cycles hint text, then waits
 * for an advertiser ID. When the ID arrives, Leanplum A/B initialization begins. The target scene
 * loads when downloads finish, when a timeout fires, or when Leanplum init throws. Several of
 * these paths can call activate_scene, but the m_is_activating guard lets only the first
 * initialize metrics and ads and load the scene. Leanplum timings are reported as metric events
 * measured from LeanplumTimeStart.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class LoadingSceneLogic : CoroutineBehaviour
{
	private const float PLUGIN_ARBITRARY_PROGRESS = 0.3f;

	[SerializeField] private string m_scene_name;

	[SerializeField] private UILabel m_label_hints;

	/// <summary>
	/// Wait passed to TimeHelper.get_yield before the scene is loaded without an advertiser ID or
	/// Leanplum.
	/// </summary>
	[SerializeField] private int m_advertiser_id_timeout;
	[SerializeField] private int m_leanplum_download_timeout;
	/// <summary>
	/// Both Leanplum timeouts are handed to ABTestManager; the fallback coroutine waits for the
	/// larger one.
	/// </summary>
	[SerializeField] private int m_leanplum_start_timeout;

	#region NonSerialized
	/// <summary>
	/// Stays empty when the advertiser-ID timeout activates the scene first, and metrics are then
	/// initialized with it.
	/// </summary>
	private string m_advertiser_id = string.Empty;
	#endregion

	#region NonSerialized
	private Coroutine m_coroutine_advertise_id;
	private Coroutine m_coroutine_leanplum;
	private Coroutine m_coroutine_ui;
	#endregion

	#region NonSerialized
	/// <summary>
	/// Set only by the instance download listener; the Leanplum timeout coroutine checks it to skip
	/// its fallback.
	/// </summary>
	private bool m_is_ab_download_finished;
	/// <summary>
	/// Once true, later activation attempts return early and the hint loop in ui_coroutine ends.
	/// </summary>
	private bool m_is_activating;
	#endregion

	#region STATIC
	public static float LeanplumTimeStart
	{
		get;
		private set;
	}

	/// <summary>
	/// Static, so it survives scene reloads and makes later Start calls return before repeating the
	/// sequence.
	/// </summary>
	public static bool LoadingSceneShown
	{
		get;
		private set;
	}
	#endregion

	#region OVERRIDE
	public override void on_stop_all_coroutines()
	{
		base.on_stop_all_coroutines();

		// The base stops the coroutines; clearing the handles keeps them from pointing at stopped
		// coroutines.
		m_coroutine_advertise_id    = null;
		m_coroutine_leanplum        = null;
		m_coroutine_ui              = null;
	}
	#endregion

	//
	// Private Member Functions
	//
	#region LISTENERS
	private void add_listeners_ab_test()
	{
		//in case one did not remove themselves
		remove_listeners_ab_test();

		// The instance handler loads the scene, and the static one records download time; each
		// unsubscribes itself when first called.
		ABTestManager.OnDownloadsFinished       += on_downloads_finished_listener;
		ABTestManager.OnDownloadsFinished       += on_static_downloads_finished_listener;
	}

	private void remove_listeners()
	{
		ABTestManager.OnDownloadsFinished        -= on_downloads_finished_listener;
		DeviceUtilities.OnAdvertiserIDObtained   -= on_advertiser_id_obtained_listener;
	}

	private void remove_listeners_ab_test()
	{
		ABTestManager.OnDownloadsFinished        -= on_downloads_finished_listener;
		ABTestManager.OnDownloadsFinished        -= on_static_downloads_finished_listener;
	}
	#endregion

	private void activate_scene()
	{
		if(m_is_activating)		return;

		Debug.Log(string.Format("--- Activating Main Scene --- Time: {0} ---", Time.realtimeSinceStartup.ToString("N4")));

		// Set before loading, so timeouts or callbacks that fire later stop at the guard above.
		m_is_activating = true;

		init_metrics();

		init_ad_system();

		// Metrics and ads are initialized only here, so they start on whichever path triggers
		// activation.
		SceneManager.LoadScene(m_scene_name);
	}

	private void change_text()
	{
		UIHelper.set_value(m_label_hints, StringCache.get_loading_screen_string());
	}

	//
	// System Initializations
	//
	private void init_ad_system()
	{
		Debug.Log(string.Format("--- Initializing AdSystem --- Time: {0} ---", Time.realtimeSinceStartup.ToString("N4")));

		// Exceptions from ad setup are swallowed so the scene still loads.
		try
		{
			// The editor check comes first, so an editor build targeting iOS still reports
			// "Editor".
			string platform_id      = UnityEngine.Application.isEditor ? "Editor" : 
																	   Platforms.IsiOS ? "iOS" : "GooglePlay";
			AdSystem.initialize();
			AdSystem.request_profile(platform_id);
		}
		catch(System.Exception)
		{
		}
	}

	private void init_leanplum()
	{
		Debug.Log(string.Format("--- Initializing Leanplum --- Time: {0} ---", Time.realtimeSinceStartup.ToString("N4")));

		// Recorded before initialization, so the "DownloadTime" and "TimeOut" metrics measure from
		// this point.
		LeanplumTimeStart           = Time.realtimeSinceStartup;

		Singleton<ABTestManager>.Instance.set_network_timeout(m_leanplum_start_timeout, m_leanplum_download_timeout);

		add_listeners_ab_test();

		try
		{
			// If initialize throws, the timeout coroutine never starts; the catch uses the
			// exception text as the metric key and loads the scene at once.
			Singleton<ABTestManager>.Instance.initialize(m_advertiser_id, null);

			TimeHelper.start_coroutine(this, leanplum_time_out_coroutine(), ref m_coroutine_leanplum);
		}
		catch(System.Exception e)
		{
			track_leanplum_metrics(e.ToString());
			activate_scene();
		}
	}

	private void init_metrics()
	{
		Debug.Log(string.Format("--- Initializing Metrics --- Time: {0} ---", Time.realtimeSinceStartup.ToString("N4")));

		try
		{
			Metrics.initialize(m_advertiser_id, Main.IsFirstSession, DebugManager.IsDebugBuild);
		}
		catch(System.Exception)
		{
		}
	}

	private static void track_leanplum_metrics(string key)
	{
		var data = new System.Collections.Generic.Dictionary<string, string>();

		// The value is the seconds since LeanplumTimeStart as text, e.g. a start at 2.0 and a call
		// at 12.5 give "10.5".
		data[key]   = (Time.realtimeSinceStartup - LeanplumTimeStart).ToString();

		MetricsManager.track_event(new MetricEventData("Leanplum", "Plugins", data));
	}

	#region COROUTINES
	private IEnumerator leanplum_time_out_coroutine()
	{
		// Waits for the larger timeout so neither Leanplum phase is cut short, e.g. timeouts of 5
		// and 8 give a wait of 8.
		float time_out               = Mathf.Max(m_leanplum_start_timeout, m_leanplum_download_timeout);

		yield return TimeHelper.get_yield(time_out);

		if(m_is_ab_download_finished)
		{
			m_coroutine_leanplum = null;
			yield break;
		}

		//timed out
		track_leanplum_metrics("TimeOut");
				
		activate_scene();

		m_coroutine_leanplum = null;
	}

	private IEnumerator advertiser_id_timout_coroutine()
	{
		yield return TimeHelper.get_yield(m_advertiser_id_timeout);

		// If the ID arrived in time, the listener has taken over through init_leanplum; otherwise
		// the scene loads without Leanplum.
		if(DeviceUtilities.IsAdvertiserIDObtained) 
		{
			m_coroutine_advertise_id = null;
			yield break;
		}

		activate_scene();

		m_coroutine_advertise_id = null;
	}

	private IEnumerator ui_coroutine()
	{
		yield return ZooHelper.start_activity_indicator_coroutine(this);

		UIManager.load_language();

		// Refreshes the hint every 5 until activation starts.
		while(!m_is_activating)
		{
			change_text();

			yield return TimeHelper.get_yield(5f);
		}

		m_coroutine_ui = null;
	}
	#endregion

	#region LISTENERS
	private void on_advertiser_id_obtained_listener(string id)
	{
		// Unsubscribes first so a second ID callback cannot start Leanplum again.
		DeviceUtilities.OnAdvertiserIDObtained      -= on_advertiser_id_obtained_listener;

		// Release builds running on developer devices have logging silenced.
		if(DebugManager.IsReleaseBuild && DebugManager.IsDeveloperDevice)
		{
			DebugManager.LogLevel                   = LogLevel.None;
		}

		m_advertiser_id                             = id;

		// In the editor, the received ID is replaced with the device's unique identifier.
		if(Application.isEditor)
		{
            m_advertiser_id                         = DeviceUtilities.get_system_info_device_unique_identifier();
		}

		init_leanplum();
	}

	private void on_downloads_finished_listener()
	{
		ABTestManager.OnDownloadsFinished           -= on_downloads_finished_listener;

		Debug.Log(string.Format("--- Leanplum Download Complete --- Time: {0} ---", Time.realtimeSinceStartup.ToString("N4")));

		m_is_ab_download_finished                   = true;
		activate_scene();
	}

	private static void on_static_downloads_finished_listener()
	{
		ABTestManager.OnDownloadsFinished           -= on_static_downloads_finished_listener;

		track_leanplum_metrics("DownloadTime");
	}
	#endregion

	//
	// Mono Functions
	//
	private void Start()
	{
		// Runs before the once-only guard, so debug logging is raised on every Start.
		if(DebugManager.IsDebugBuild)
		{
			DebugManager.LogLevel                   = LogLevel.Verbose;
		}

		//call only once
		if(LoadingSceneShown)   return;

		Debug.Log(string.Format("--- Starting Loading Scene Logic --- Time: {0} ---", Time.realtimeSinceStartup.ToString("N4")));

		LoadingSceneShown                           = true;

		TimeHelper.start_coroutine(this, ui_coroutine(), ref m_coroutine_ui);

		try
		{
			DeviceUtilities.OnAdvertiserIDObtained  += on_advertiser_id_obtained_listener;
		}
		catch(System.Exception)
		{
		}

		// Started regardless of the subscription, so the scene still loads if no ID ever arrives.
		TimeHelper.start_coroutine(this, advertiser_id_timout_coroutine(), ref m_coroutine_advertise_id);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		// Drops the download and advertiser handlers so those events stop calling into this
		// disabled object.
		remove_listeners();
	}

	private void OnDestroy()
	{
		remove_listeners();
	}
}
