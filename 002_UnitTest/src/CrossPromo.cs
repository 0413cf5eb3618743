using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CyleBex;
using System;
using System.IO;
#if DEBUG
using System.Text;
#endif
/// <summary>
/// Class to manage all needed functionality for the cross promotion waterfall
/// Call CrossPromo.setup() to inialize before any other functionality can be used
/// </summary>
public static class CrossPromo
{
	#region Constants
	#region Service S3 URLs
	// Root URL at which we store our Cross Promo files in S3, leveraging CloudFront's CDN
	private const string CLOUDFRONT_URL = "https://crosspromo-cdn.example/";
	// Alternative to CloudFront - primarily for use when testing or debugging locally
	private const string DIRECT_S3_URL = "https://s3.amazonaws.com/crosspromo-s3.example/";
	// Currently split into two separate folders to separate deployed code from dev/staging code
	private const string VERSION_PATH_STRING = "Version";
	#endregion Service S3 URLs
	#region Campaign JSON constants
	// Generic file name we use to download campaign-specific information
	private const string JSON_S3_FILE_NAME = "{0}{1}.json";
	// Key for an AB Variable that allows us to have a campaign that always shows for testing purposes
	private const string ALWAYS_SHOW = "alwaysshow";
	// Keys for specific platforms
	private const string PLATFORM_AMAZON = "amazon";
	private const string PLATFORM_GOOGLE = "google";
	private const string PLATFORM_IPAD = "ipad";
	private const string PLATFORM_IOS = "ios";

	// Various categories we use when parsing campaign-specific JSON files
	private const string GENERAL_CATEGORY_NAME = "general_properties";
	private const string URL_CATEGORY_NAME = "market_urls";
	private const string PACKAGE_CATEGORY_NAME = "package_names";
	#endregion Campaign JSON constants
	private const string MIDNIGHT_TIMER_NAME = "CrossPromoMidnight";
	// Keys for saving down analytics locally on the device when the user is sent to the app market
	private const string DOWNLOAD_SAVE_KEY = "CrossPromo::LastDownload";
	private const string CAMPAIGN_SAVE_KEY = "CrossPromo::LastDownloadCampaign";
	// Key used when we log installed games in the event that all campaigns fail to show
	private const string INSTALLED_GAMES_KEY = "InstalledGames";
	// Miscellanous analytics keys
	private const string CAMPAIGN_KEY = "Campaign";
	private const string PLACEMENT_KEY = "Placement";
	private const string TOTAL_DISPLAYS_KEY = "TotalDisplays";
	private const float DOWNLOAD_TIMEOUT = 20f;
	#region Coroutine Names
	private const string RUN_WATERFALL_COROUTINE = "run_waterfall_coroutine";
	private const string CHECK_AB_VARIABLE_STATUS_COROUTINE = "check_ab_variable_status_coroutine";
	private const string MIDNIGHT_CHECK_COROUTINE = "midnight_check_coroutine";
	private static readonly YieldInstruction WAIT_FOR_END_OF_FRAME = new WaitForEndOfFrame();
	private static object s_coroutine_object = new object();
	#endregion Coroutine Names
	#endregion Constants
	#region Download and store textures
	public static Dictionary<string, Texture> DownloadedTextures { get; private set; }

	static CrossPromo()
	{
		DownloadedTextures = new Dictionary<string, Texture>();
	}
	#endregion Download and store textures
	#region Key runtime variables
	private static string s_cross_promo_version_base_url = string.Empty;
	private static string s_campaign_base_url = string.Empty;
	private static string s_market_url = string.Empty;
	private static string s_game_token = string.Empty;
	private static string s_platform_name = string.Empty;
	// Used to store critical information like impression limits, download URLs, texture name lookup, etc
	private static CampaignCriteria s_current_campaign = new CampaignCriteria();
	// Analytics-specific variables
	public static string CampaignName { get; private set; }
	public static string PackageName { get; private set; }
	public static string DisplayName { get; private set; }
	#endregion Key runtime variables
	#region Control flags
	#region Controls
	private static int s_current_progression_level = 0;
	// Used to ensure we only perform one cycle if we have to reset the waterfall
	private static bool s_start_new_cycle = false;
	// Public accessor to check if all of our prerequisite have been cleared and we can show
	public static bool IsCrossPromotionReady
	{
		get
		{
			if(!s_is_setup_complete)
				return false;

			if(!s_is_cross_promotion_ready && !s_is_running_waterfall)
				reset_campaign_waterfall();

			return s_is_cross_promotion_ready;
		}
		private set
		{
			s_is_cross_promotion_ready = value;
		}
	}
	private static bool s_is_setup_complete = false;
	private static bool s_is_fetching_file_versions = false;
	private static bool s_is_running_waterfall = false;
	private static bool s_is_cross_promotion_ready = false;
	private static string[] s_placements_to_fill = null;
	#endregion Controls
	#region Active coroutine tracking
	// Used to track any coroutines that are in progress. Since we will have many parallel downloads happening
	// that all need to complete, we need some indication they have completed
	private static List<String> s_active_coroutine_list = new List<String>();
	#endregion Active coroutine tracking
	#endregion Control flags
	#region Public events
	// Triggered when the player has kept the cross promo panel open for X seconds to indicate they are a non-clicking player
	public static event Action<string> on_cross_promo_decline_event = null;
	// Triggered when the player has initiated a download/clicked the call-to-action button on the cross promo panel
	public static event Action<string> on_cross_promo_clicked_event = null;
	// Triggered when the waterfall system is next available to show after caching a texture or when all campaigns are exhausted
	public static event Action<bool> on_cross_promo_is_available = null;
	// Triggered when an available campaign becomes ready with an update to the cross promo images for the campaign
	public static event Action on_new_cross_promo_is_available = null;
	#endregion Public events
	#region Core public cross promo functionality
	#region Required to be called functions
	/// <summary>
	/// Called during any game to begin the process of checking, caching, and displaying cross promotional material
	/// </summary>
	/// <param name="placements_to_fill">Placements to fill.</param>
	public static void setup(params string[] placements_to_fill)
	{
		// We don't have any placements defined. We cannot continue
		if(placements_to_fill == null)
			return;

		// This shouldn't be possible, but check for safety anyway
		if(placements_to_fill.Length == 0)
			return;

		// Save off placements for later use
		s_placements_to_fill = placements_to_fill;

		// Set the platform specific name
		set_platform_name();
		s_game_token = AppIDs.CrossPromoAttributionToken;

		// Determine if the last downloaded cross promo title was installed or not
		did_install_last_cross_promo();

		// Read in any saved waterfall campaigns
		read_waterfall_file_from_disk();

		// Wait for us to be online before attempting to check what VersionID to use
		if(!NetworkStateManager.isConnected)
		{
			NetworkStateManager.OnConnectedEvent += online_connection_status_listener;
		}
		else
		{
			CoroutineManager.Instance.start_coroutine(s_coroutine_object, CHECK_AB_VARIABLE_STATUS_COROUTINE, check_ab_variable_status_coroutine());
		}
	}
	/// <summary>
	/// Called once to begin the waterfall process to see what campaign will be the first to show
	/// It will set IsCrossPromotionReady = true if it has a valid campaign available
	/// And it will also send out on_connected or on_new_cross_promo_available events if appropriate
	/// </summary>
	public static void reset_campaign_waterfall()
	{
		if(!s_is_setup_complete)
			return;

		CoroutineManager.Instance.stop_coroutine(s_coroutine_object, RUN_WATERFALL_COROUTINE);
		IsCrossPromotionReady = false;
		clear_incomplete_campaign_setup();

		fetch_file_versions_json();
	}
	#endregion Required to be called functions
	#region Restricted Access
	/// <summary>
	/// Sets the platform name. Should only be tweaked if targeting new platforms in the future
	/// </summary>
	private static void set_platform_name()
	{
		if(Platforms.IsiOS)
		{
			if(Platforms.platform == Platform.iPad)
				s_platform_name = PLATFORM_IPAD;
			else
				s_platform_name = PLATFORM_IOS;
		}
		else if(Platforms.IsAmazon)
		{
			s_platform_name = PLATFORM_AMAZON;
		}
		else
		{
			s_platform_name = PLATFORM_GOOGLE;
		}
	}

	/// <summary>
	/// Occurs whenever a new show cycle has to begin, whether it's due to the campaign reaching it's total impression
	/// limit or the waterfall system restarted all cycles due to the waterfall being exhausted
	/// </summary>
	private static void clear_last_cycle()
	{
		if(s_campaigns_from_file == null)
			return;

		foreach(KeyValuePair<string, CampaignCriteria> campaign_info in s_campaigns_from_file)
		{
			CampaignCriteria current_campaign = campaign_info.Value;

			if(current_campaign == null)
				continue;

			// Reset cycle specific information (total impressions in saved file remains static)
			current_campaign.has_been_shown_this_cycle = false;
			current_campaign.sessions_this_cycle = 0;
			current_campaign.impressions_this_cycle = 0;
		}

		serialize_output_file();
	}

	private static void on_application_pause_listener(bool new_session_started)
	{
		begin_new_session();
	}

	private static void on_application_resume_listener(bool new_session_started)
	{
		did_install_last_cross_promo();
	}

	private static void on_application_quit_listener()
	{
		increase_current_campaign_session();
	}

	/// <summary>
	/// Called whenever the player comes back to our host application to see if they installed the last game from the cross promo panel
	/// </summary>
	/// <returns><c>true</c>, if last downloaded cross promo was installed, <c>false</c> otherwise.</returns>
	private static bool did_install_last_cross_promo()
	{
		bool did_install_last_download = false;

		// We started the purchase process for another game but haven't gotten back yet
		string last_downloaded_package = PlayerPrefs.GetString(DOWNLOAD_SAVE_KEY, null);
		if(string.IsNullOrEmpty(last_downloaded_package))
			return false;

		did_install_last_download = MarketUtilities.is_application_installed(last_downloaded_package);

		// Log down successful install metrics and clear the saved string
		if(did_install_last_download)
		{
			string last_downloaded_campaign = PlayerPrefs.GetString(CAMPAIGN_SAVE_KEY, null);
			if(!string.IsNullOrEmpty(last_downloaded_campaign))
			{
				Metrics.track_event(new MetricEventData("CrossPromoInstall", "CyleBex", "Ads", "CrossPromo", new Dictionary<string, string> {
						{CAMPAIGN_KEY, last_downloaded_campaign}
					}), MetricsLevel.Normal);
			}
		}

		// Clear the temporary storage of the package names
		PlayerPrefs.DeleteKey(DOWNLOAD_SAVE_KEY);
		PlayerPrefs.Save();

		return did_install_last_download;
	}

	/// <summary>
	/// Called when the application is opened from the background, but after the OS has already started application initialization
	/// This differs from CrossPromo.setup which is when the game has more explicitly been opened from a closed state
	/// </summary>
	private static void begin_new_session()
	{
		// Counts as a new session for any campaigns currently running (if it does)
		increase_current_campaign_session();

		// Do this in the event we completed midnight rollover AND reached the last campaign in 'rolled over' list
		s_start_new_cycle = false;

		reset_campaign_waterfall();
	}

	/// <summary>
	/// Anytime we (re)start the application
	/// </summary>
	private static void increase_current_campaign_session()
	{
		// Do nothing if we are not ready (i.e. no campaigns valid for us) as there is no current campaign
		if(!IsCrossPromotionReady)
			return;

		try
		{
			s_current_campaign.sessions_this_cycle = checked(s_current_campaign.sessions_this_cycle + 1);
		}
		catch(System.OverflowException)
		{
			s_current_campaign.sessions_this_cycle = int.MaxValue;
		}

		// Check if current campaign reached sessions limit. If so, save state file and advance waterfall
		if(!is_current_campaign_valid())
		{
			s_current_campaign.has_been_shown_this_cycle = true;
			add_campaign_to_output_file(s_current_campaign, CampaignName);
			reset_campaign_waterfall();
		}
		else
		{
			// Since we are using a resume or partial cache to continue playback from, save state file incase of crash or user quit
			add_campaign_to_output_file(s_current_campaign, CampaignName);
		}
	}

	public static void increase_campaign_impression_count(int how_many_additional_impressions = 1)
	{
		// Do nothing if we are not ready (i.e. no campaigns valid for us) as there is no current campaign
		if(!IsCrossPromotionReady)
			return;

		s_current_campaign.last_display_time = NetworkTime.ProjectedDate;

		try
		{
			s_current_campaign.total_impressions_ever = checked(s_current_campaign.total_impressions_ever + how_many_additional_impressions);
		}
		catch(System.OverflowException)
		{
			s_current_campaign.total_impressions_ever = int.MaxValue;
		}

		try
		{
			s_current_campaign.daily_impression_count = checked(s_current_campaign.daily_impression_count + how_many_additional_impressions);
		}
		catch(System.OverflowException)
		{
			s_current_campaign.daily_impression_count = int.MaxValue;
		}

		try
		{
			s_current_campaign.impressions_this_cycle = checked(s_current_campaign.impressions_this_cycle + how_many_additional_impressions);
		}
		catch(System.OverflowException)
		{
			s_current_campaign.impressions_this_cycle = int.MaxValue;
		}

		// Check if current campaign reached impressions limit. If so, save state file and advance waterfall
		if(!is_current_campaign_valid())
		{
			s_current_campaign.has_been_shown_this_cycle = true;
			add_campaign_to_output_file(s_current_campaign, CampaignName);
			reset_campaign_waterfall();
		}
		else
		{
			// Since we are using a resume or partial cache to continue playback from, save state file incase of crash or user quit
			add_campaign_to_output_file(s_current_campaign, CampaignName);
		}
	}

	public static void set_progression_level(int progress_indicator)
	{
		// We don't expect this to ever be negative, but check for safety anyway
		if(0 > progress_indicator)
			return;

		s_current_progression_level = progress_indicator;

		if(s_is_setup_complete && !s_is_running_waterfall && !IsCrossPromotionReady)
		{
			clear_last_cycle();
			reset_campaign_waterfall();
		}
	}

	/// <summary>
	/// Called by respective host application panel show/dismiss events
	/// </summary>
	public static void decline()
	{
		if(on_cross_promo_decline_event != null)
			on_cross_promo_decline_event(CampaignName);
	}
	#endregion Restricted Access
	#region Called internally
	/// <summary>
	/// Called when player presses the CTA button on the panel
	/// </summary>
	/// <param name="placement_name">Placement name.</param>
	public static void redirect_to_target_url(string placement_name)
	{
		// Let the host application know the player has clicked/initiated a download from our panel
		if(on_cross_promo_clicked_event != null)
			on_cross_promo_clicked_event(CampaignName);

		// Log down metrics for this action on our side
		Metrics.track_event(new MetricEventData("Pressed", "CyleBex", "Ads", "CrossPromo", new Dictionary<string, string> {
				{CAMPAIGN_KEY, CampaignName},
				{PLACEMENT_KEY, placement_name},
				{TOTAL_DISPLAYS_KEY, s_current_campaign.total_impressions_ever.ToString()}
			}), MetricsLevel.Normal);

		// Edit the URL prior to sending the player to the market to let them know which campaign they came from
		string final_url = s_market_url;
		final_url = final_url.Replace("{PLACEMENT_TYPE}", placement_name);

		// If the AB variable is set to always show, don't change the save key as it will always start from no installed games
		if(ALWAYS_SHOW != PackageName)
		{
			PlayerPrefs.SetString(DOWNLOAD_SAVE_KEY, PackageName);
			PlayerPrefs.SetString(CAMPAIGN_SAVE_KEY, CampaignName);
			PlayerPrefs.Save();
		}

		// Send the player to the market
		Application.OpenURL(final_url);
	}

	/// <summary>
	/// Allows for us to bootstrap from a network connection going down and resuming the waterfall logic
	/// </summary>
	/// <param name="is_connected">If set to <c>true</c> is connected.</param>
	private static void online_connection_status_listener(bool is_connected)
	{
		if(is_connected)
		{
			CoroutineManager.Instance.start_coroutine(s_coroutine_object, CHECK_AB_VARIABLE_STATUS_COROUTINE, check_ab_variable_status_coroutine());
			NetworkStateManager.OnConnectedEvent -= online_connection_status_listener;
		}
	}
	#endregion Called internally
	#endregion Core public cross promo functionality
	#region Coroutines
	/// <summary>
	/// Wait for the AB variable that holds the current file subdirectory version to finish downloading before we continue on the download chain
	/// </summary>
	/// <returns>The AB variable status.</returns>
	private static IEnumerator check_ab_variable_status_coroutine()
	{
		// AB variable has some valid contents, it's possible they could be gibberish, but we haven't crashed so we are in good shape
		if(ABVariables.CROSS_PROMO_CAMPAIGN_WATERFALL.Value != null &&
		   ABVariables.CROSS_PROMO_CAMPAIGN_WATERFALL.Value.Length > 0 &&
		   !string.IsNullOrEmpty(ABVariables.CROSS_PROMO_CAMPAIGN_WATERFALL.Value[0]))
		{
			// Wait for the AB Variable to complete downloading it's value
			while("uninitialized" == ABVariables.CROSS_PROMO_CAMPAIGN_WATERFALL.Value[0])
			{
				yield return WAIT_FOR_END_OF_FRAME;
			}

			// Hook a check into the event which gets triggered when the app pauses to determine when the in-progress campaign needs advancement
			SessionManager.OnApplicationPauseEvent += on_application_pause_listener;
			// Hook another check into the event which gets triggered when the application quits to get the final amount of session impressions
			SessionManager.OnApplicationQuitEvent += on_application_quit_listener;
			// Hook a check into the event which gets triggered when the app comes out of pause
			SessionManager.OnApplicationResumeEvent += on_application_resume_listener;

			// Find the version of the campaign list to pull data from
			s_cross_promo_version_base_url = string.Format("{0}{1}{2}/", 
				(Debug.isDebugBuild ? DIRECT_S3_URL : CLOUDFRONT_URL), 
				VERSION_PATH_STRING, 
				ABVariables.CROSS_PROMO_VERSION.Value);

			// Signal that we are ready to begin the campaign waterfall validation and texture caching check
			s_is_setup_complete = true;

			fetch_file_versions_json();
		}
		else
		{
			// Can't set up a valid waterfall if we don't have any campaign names
			track_error_metrics("CampaignWaterfallInvalidContents", "ABVariableBlank");
		}

		CoroutineManager.Instance.start_coroutine(s_coroutine_object, MIDNIGHT_CHECK_COROUTINE, midnight_check_coroutine());
	}
		
	private static IEnumerator midnight_check_coroutine()
	{
		while(!NetworkTime.IsLoginDateSet)
		{
			yield return WAIT_FOR_END_OF_FRAME;
		}

		// We have the network time, create a timer that will end at midnight in their timezone
		DateTime tomorrow_midnight = new DateTime(NetworkTime.ProjectedDate.Year, NetworkTime.ProjectedDate.Month, NetworkTime.ProjectedDate.Day);
		tomorrow_midnight = tomorrow_midnight.AddDays(1);
		TimeSpan time_till_midnight = tomorrow_midnight - NetworkTime.ProjectedDate;

		CyleBex.TimerManager.add_stopwatch_timer(MIDNIGHT_TIMER_NAME, time_till_midnight, default(TimeSpan), false, false, false);

		TimerStopwatch.on_timer_finished_event += midnight_waterfall_restart;
	}

	private static void midnight_waterfall_restart(string timer_name)
	{
		if(timer_name != MIDNIGHT_TIMER_NAME)
			return;

		// Perform the logic to attempt to restart the waterfall IF we are in a valid state (we aren't already performing a campaign check
		// and if we don't already have a valid campaign set). We don't stop the coroutine as we might be actively progressing through the waterfall
		// when the coroutine reaches the end and always starts the wait for midnight timer again
		if(!s_is_running_waterfall && !IsCrossPromotionReady)
		{
			clear_last_cycle();
			reset_campaign_waterfall();
		}

		TimerStopwatch.on_timer_finished_event -= midnight_waterfall_restart;

		// Re-start ourselves to ensure daily impressions are up to date based off of last session increments
		CoroutineManager.Instance.start_coroutine(s_coroutine_object, MIDNIGHT_CHECK_COROUTINE, midnight_check_coroutine());
	}

	private static void fetch_file_versions_json()
	{
		// Because file lists are kept static until completed, program flow exits if we are already active with a file version check
		if (s_is_fetching_file_versions)
			return;
		
		// A previous waterfall run has already set the file versions information, so we don't need to download more from S3
		if(s_campaign_to_file_info_mapping.Count > 0)
		{
			CoroutineManager.Instance.start_coroutine(s_coroutine_object, RUN_WATERFALL_COROUTINE, run_waterfall_coroutine());
			return;
		}
		
		// Always the same file name, tells us how many texture campaigns we have and the file extension they have
		string file_versions_url = s_cross_promo_version_base_url + "FileVersions.json";
		
		HttpCallRequest file_versions_request = new HttpCallRequest(file_versions_url, HttpCallRequest.HttpMethods.GET);
		
		file_versions_request.on_call_succeeded_event += (response) => {
			// Lock waterfall from restarting again now that we have completed the download
			s_is_fetching_file_versions = false;
			
			// Parse the input JSON into our dictionary for use during waterfall iteration
			if(!parse_file_versions_json(response.DataStr))
				return;

			delete_invalid_files();
			
			CoroutineManager.Instance.start_coroutine(s_coroutine_object, RUN_WATERFALL_COROUTINE, run_waterfall_coroutine());
		};
		
		file_versions_request.on_call_failed_event += (response) => {
			// Lock waterfall from restarting again now that we have completed the download
			s_is_fetching_file_versions = false;
			track_error_metrics("S3DownloadContentError", FILE_VERSIONS_FILE_NAME);

			CoroutineManager.Instance.start_coroutine(s_coroutine_object, RUN_WATERFALL_COROUTINE, run_waterfall_coroutine());
		};
		
		// Start our JSON file list download
		s_is_fetching_file_versions = true;
		file_versions_request.Connect();
	}
		
	/// <summary>
	/// Next step in the cross promo setup process, iterates through campaigns and downloads campaign specific JSON contents
	/// </summary>
	/// <returns>The waterfall coroutine.</returns>
	private static IEnumerator run_waterfall_coroutine()
	{
		s_is_running_waterfall = true;
		
		// Perform our final validation check before we start the waterfall check as we won't have an AB variable to pull down
		if(ABVariables.CROSS_PROMO_CAMPAIGN_WATERFALL.Value.Length == 0)
		{
			track_error_metrics("CampaignWaterfallEmpty", string.Empty);

			if(on_cross_promo_is_available != null)
				on_cross_promo_is_available(false);

			s_is_running_waterfall = false;
			yield break;
		}

		// Something came in between the start of the setup process and now and a valid campaign is now available
		// This will be hit a lot as we restart the waterfall at the top of every new session to increase our chances
		// of a cached campaign being displayed in the current session
		if(is_current_campaign_valid())
		{
			s_is_running_waterfall = false;
			yield break;
		}

		int installed_games_counter = 0;
		string installed_games_string = string.Empty;
		prune_old_saved_campaigns();
		IsCrossPromotionReady = false;
		for(int waterfall_index = 0; waterfall_index < ABVariables.CROSS_PROMO_CAMPAIGN_WATERFALL.Value.Length; waterfall_index++)
		{	
			clear_incomplete_campaign_setup();

			// Get at the current campaign name
			CampaignName = ABVariables.CROSS_PROMO_CAMPAIGN_WATERFALL.Value[waterfall_index];
			if(string.IsNullOrEmpty(CampaignName))
			{
				track_error_metrics("CampaignWaterfallInvalidContents", "CampaignNameBlank");
				continue;
			}
			
			// All files related to a campaign are all under these folders. Subfolders are going to be the campaign names
			s_campaign_base_url = string.Format("{0}{1}/", s_cross_promo_version_base_url, CampaignName);

			// Waterfall checking steps:
			// 1. Download campaign JSON file
			string campaign_json_url = string.Format(JSON_S3_FILE_NAME, s_campaign_base_url, CampaignName);
			string campaign_json_file = string.Empty;

			bool is_fetching_campaign_json = true;
			HttpCallRequest campaign_json_request = new HttpCallRequest(campaign_json_url, HttpCallRequest.HttpMethods.GET);
			campaign_json_request.on_call_succeeded_event += (response) => {
				campaign_json_file = response.DataStr;
				is_fetching_campaign_json = false;
			};
			campaign_json_request.on_call_failed_event += (response) => {
				track_error_metrics("S3DownloadContentError", "CampaignJSON");
				is_fetching_campaign_json = false;
			};
			campaign_json_request.Connect();
			
			while(is_fetching_campaign_json)
			{
				yield return WAIT_FOR_END_OF_FRAME;
			}
			
			// We couldn't download the campaign JSON. Continue to the next campaign to show
			if(string.IsNullOrEmpty(campaign_json_file))
			{
				continue;
			}

			// 2. Parse relevant downloaded JSON contents
			if(!parse_campaign_info_json(campaign_json_file))
			{
				// Campaign setup exhausted or invalid. Inform the waterfall to move to the next campaign check
				continue;
			}

			// 2.5 Check to see if this campaign is useable, if not we don't need to bother with parsing package info and textures
			if(!is_current_campaign_valid())
			{
				// Campaign setup exhausted or invalid. Inform the waterfall to move to the next campaign check
				continue;
			}

			// Check to see if game is installed before we download all the textures needed
			if(ALWAYS_SHOW != PackageName.ToLower() && MarketUtilities.is_application_installed(PackageName))
			{
				// Track installed games in case we run out of campaigns to show and need to test rollover logic
				installed_games_string = installed_games_string + PackageName + ", ";
				++installed_games_counter;
			}
			else
			{
				fetch_placement_images();

				// Wait for the download process to complete
				while(s_active_coroutine_list.Count != 0)
				{
					yield return WAIT_FOR_END_OF_FRAME;
				}

				// Not every placement has a texture, so move on to the next campaign
				if(DownloadedTextures.Count != s_placements_to_fill.Length)
				{
					continue;
				}

				// This is what tells the host application to use us, otherwise we just sit in wait
				IsCrossPromotionReady = true;
				if(on_cross_promo_is_available != null)
					on_cross_promo_is_available(true);

				// Trigger new images are available if we are currently busy with a different cross promo campaign or
				// we haven't had a chance to show the current campaign.
				if(on_new_cross_promo_is_available != null && !s_current_campaign.has_been_shown_this_cycle)
					on_new_cross_promo_is_available();

				if(!string.IsNullOrEmpty(installed_games_string))
				{
					Metrics.track_event(new MetricEventData("InstalledGamesList", "CyleBex", "Ads", "CrossPromo", new Dictionary<string, string>
						{
							{INSTALLED_GAMES_KEY, installed_games_string}
						}), MetricsLevel.Normal);
				}

				s_is_running_waterfall = false;
				yield break;
			}
		}

		// We exhausted the waterfall. Start a new cycle (one time only) and reset ourselves to see if anything got cached/it's a new day and 'rolled over'
		clear_last_cycle();
		if(!s_start_new_cycle)
		{
			s_start_new_cycle = true;
			reset_campaign_waterfall();
		}

		if(ABVariables.CROSS_PROMO_CAMPAIGN_WATERFALL.Value.Length > 0 && 
		   ABVariables.CROSS_PROMO_CAMPAIGN_WATERFALL.Value.Length == installed_games_counter)
		{
			// All campaigns completed with no fill. No analytics blackout, report it every time this occurs
			track_error_metrics("AllCampaignsCompletedNoFill", string.Empty);
		}
		else
		{
			track_error_metrics("NoViableCampaign", string.Empty);
		}

		if(on_cross_promo_is_available != null)
			on_cross_promo_is_available(false);

		s_is_running_waterfall = false;
	}
	#endregion Coroutines
	#region Waterfall validation critera functions
	/// <summary>
	/// Verifies if a given campaign has not already hit it's dynamic impression criteria and fits all specified run-time criteria
	/// </summary>
	/// <returns><c>true</c>, if current campaign is valid, <c>false</c> otherwise.</returns>
	private static bool is_current_campaign_valid()
	{
		if(s_current_campaign.has_been_shown_this_cycle)
			return false;

		if(s_current_campaign.minimum_level > s_current_progression_level)
			return false;

		if(s_current_campaign.daily_impression_limit != 0)
		{
			// Year or day of the year has changed (i.e. new year counts or new day counts since last impression (last day counts))
			if(NetworkTime.ProjectedDate.Year > s_current_campaign.last_display_time.Year ||
			   NetworkTime.ProjectedDate.DayOfYear > s_current_campaign.last_display_time.DayOfYear)
			{
				s_current_campaign.daily_impression_count = 0;
			}

			if(s_current_campaign.daily_impression_count >= s_current_campaign.daily_impression_limit)
				return false;
		}

		if(s_current_campaign.recently_shown_cooldown_seconds > 0 && NetworkTime.ProjectedDate < s_current_campaign.on_cooldown_until_time)
			return false;

		if(s_current_campaign.waterfall_advance_criteria == "impressions")
		{
			if(s_current_campaign.impressions_this_cycle >= s_current_campaign.criteria_value)
				return false;
		}
		else if(s_current_campaign.waterfall_advance_criteria == "sessions")
		{
			if(s_current_campaign.sessions_this_cycle >= s_current_campaign.criteria_value)
				return false;
		}
		
		return true;
	}
	#endregion Waterfall validation critera functions
	#region Campaign cleanup
	private static void clear_incomplete_campaign_setup()
	{
		for(int x = 0; x < s_active_coroutine_list.Count; ++x)
		{
			CoroutineManager.Instance.stop_coroutine(s_coroutine_object, s_active_coroutine_list[x]);
		}
		s_active_coroutine_list.Clear();
		
		// Clear the following variables temporarily as we will set them in every iteration if correct
		DownloadedTextures.Clear();
		s_market_url = string.Empty;
		CampaignName = string.Empty;
		PackageName = string.Empty;
		DisplayName = string.Empty;
		
		// Can be over-written in subsequent iterations if vital pieces like impression limit or time delay are missing
		// Default to no restrictions - it's a valid campaign and it will be in the waterfall
		s_current_campaign = new CampaignCriteria();
	}
	#endregion Campaign cleanup
	#region Caching textures
	private static void fetch_placement_images()
	{
		// Not much to cache if we don't have a single campaign to get it's cache from
		if(string.IsNullOrEmpty(CampaignName) || string.IsNullOrEmpty(s_campaign_base_url))
			return;

		for(int placement_index = 0; placement_index < s_placements_to_fill.Length; ++placement_index)
		{
		 	// Current placement setting
		 	string current_placement = s_placements_to_fill[placement_index];

		 	// We want (e.g. mplus/04.29.2017_1.1/ska_endcaps.png)
		 	string file_name_no_extension = CampaignName + "_" + current_placement;
		 	string complete_file_name_with_extension = file_name_no_extension + ".png";
			
			// Check if this file exist in the mapping
			Dictionary<string, string> file_extensions_for_campaign;
			if(s_campaign_to_file_info_mapping.TryGetValue(CampaignName, out file_extensions_for_campaign))
			{
				string campaign_image_extension;
				if(file_extensions_for_campaign.TryGetValue(complete_file_name_with_extension, out campaign_image_extension))
				{
					// Match on filename with saved file, format it (e.g. mplus/04.29.2017_1.1/ska_endcaps.png.0000000)
					string path_to_file_on_disk = string.Format("{0}/{1}/{2}.{3}", CrossPromoSaveDirectory, CampaignName, file_name_no_extension, campaign_image_extension);

					Texture cached_texture = load_image_from_disk(path_to_file_on_disk);
					if(cached_texture != null)
					{
						if(Debug.isDebugBuild && DownloadedTextures.ContainsKey(current_placement))
						{
#if DEBUG
							StringBuilder sb = new StringBuilder();
							sb.Append("CrossPromo: Cached Image exists for ")
							.Append(current_placement).Append(", ")
							.Append(path_to_file_on_disk).Append(", ")
							.Append("saving new copy over. Expected behavior during initial setup and hotswap conditions.")
							.Append(System.Environment.StackTrace);
							Debug.LogError(sb.ToString());
#endif
						}

						DownloadedTextures[current_placement] = cached_texture;
					}
					else
					{
						add_coroutine_to_active_list(current_placement, fetch_texture_coroutine(current_placement, campaign_image_extension));
					}
				}
			}
			else
			{
				// Undo the complete file matching as we don't have the load file in our recorded version initial check, download the .PNG
				string path_to_file_on_disk = string.Format("{0}/{1}/{2}.png", CrossPromoSaveDirectory, CampaignName, file_name_no_extension);
				
				Texture cached_texture = load_image_from_disk(path_to_file_on_disk);
				if(cached_texture != null)
				{
					if(Debug.isDebugBuild && DownloadedTextures.ContainsKey(current_placement))
					{
#if DEBUG
						StringBuilder sb = new StringBuilder();
						sb.Append("CrossPromo: Cached Image exists for ")
							.Append(current_placement).Append(", ")
							.Append(path_to_file_on_disk).Append(", ")
							.Append("saving new copy over. Expected behavior during initial setup and hotswap conditions.")
							.Append(System.Environment.StackTrace);
						Debug.LogError(sb.ToString());
#endif
					}
					
					DownloadedTextures[current_placement] = cached_texture;
				}
				else
				{
					add_coroutine_to_active_list(current_placement, fetch_texture_coroutine(current_placement, "png"));
				}
			}
		}
	}

	/// <summary>
	/// Checks to see if a file exist on disk and if it does, tries to read it
	/// </summary>
	/// <returns>The image from disk.</returns>
	/// <param name="filepath">Filepath.</param>
	private static Texture load_image_from_disk(string filepath)
	{
		if(File.Exists(filepath))
		{
			try
			{
				byte[] cached_image = File.ReadAllBytes(filepath);
				Texture2D cached_texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
				bool is_valid_texture = cached_texture.LoadImage(cached_image);

				if(is_valid_texture)
				{
					return cached_texture;
				}
				else
				{
					Texture2D.Destroy(cached_texture);
				}
			}
			catch(System.Exception)
			{
			}
		}

		return null;
	}
	#endregion Caching textures
	#region Downloading and saving textures
	
	/// <summary>
	/// Allows us to have multiple in-progress downloads and track when they are done before concluding setup phase
	/// </summary>
	/// <returns>The texture coroutine.</returns>
	/// <param name="placement">Placement Type to fill.</param>
	/// <param name="save_file_extension">Local filename extension to save the texture as (possibly diffrent from source file).</param>
	private static IEnumerator fetch_texture_coroutine(string placement, string save_file_extension)
	{
		// We want our file name to be under the campaign folder in our version directory (e.g. mplus/04.29.2017_1.1/ska_endcaps.png)
		string texture_url = string.Format("{0}{1}_{2}.png", s_campaign_base_url, CampaignName, placement);
		
		// Download the current campaign/placement texture
		WWW texture_request = new WWW(texture_url);
		
		// Used to track that the download was either too slow or completely stalled out
		bool did_timeout = false;
		float start_download_time = Time.unscaledTime;
		
		// Wait for our download to finish successfully or time out
		while(!texture_request.isDone)
		{
			if(DOWNLOAD_TIMEOUT >= (Time.unscaledTime - start_download_time))
			{
				yield return WAIT_FOR_END_OF_FRAME;
			}
			else
			{
				did_timeout = true;
				break;
			}
		}
		
		// Clear resources to keep memory free. Indicate download error and don't track this campaign
		if(did_timeout)
		{
			texture_request.Dispose();
			track_error_metrics("S3DownloadTimeout", "Texture");
			s_active_coroutine_list.Remove(placement);
			yield break;
		}
		
		// Another type of download failure where a number of conditions failed and we don't have usable texture data. Indicate download error and don't track this campaign
		if(!string.IsNullOrEmpty(texture_request.error))
		{
			track_error_metrics("S3DownloadContentError", "TextureRequestError");
			s_active_coroutine_list.Remove(placement);
			yield break;
		}
		
		// Another type of download failure where a number of conditions failed and we don't have usable texture data. Indicate download error and don't track this campaign
		if(texture_request.bytes == null || texture_request.bytes.Length == 0)
		{
			track_error_metrics("S3DownloadContentError", "TextureNullOrEmptyBytes");
			s_active_coroutine_list.Remove(placement);
			yield break;
		}

		// Save the downloaded file to disk
		try
		{
			// Build up the campaign folder and subfolder structure
			string campaign_save_directory = CrossPromoSaveDirectory + "/" + CampaignName;
			if(!Directory.Exists(campaign_save_directory))
				Directory.CreateDirectory(campaign_save_directory);

			// Build up the file name with extension on disk
			string save_file_name = string.Format("{0}/{1}_{2}.{3}", campaign_save_directory, CampaignName, placement, save_file_extension);
			File.WriteAllBytes(save_file_name, texture_request.bytes);
		}
		catch(System.Exception e)
		{
#if DEBUG
			StringBuilder sb = new StringBuilder();
			sb.Append("CrossPromo: Error attempting to save image to disk")
				.Append(e.Message).Append(System.Environment.StackTrace);
			Debug.LogError(sb.ToString());
#endif
		}
		
		if(Debug.isDebugBuild && DownloadedTextures.ContainsKey(placement))
		{
#if DEBUG
			StringBuilder sb = new StringBuilder();
			sb.Append("CrossPromo: Texture already exists for ")
				.Append(placement).Append(", saving new copy over. Expected behavior during initial setup and hotswap conditions.")
				.Append(System.Environment.StackTrace);
			Debug.LogError(sb.ToString());
#endif
		}

		DownloadedTextures[placement] = texture_request.texture;
		s_active_coroutine_list.Remove(placement);
	}
	#endregion Downloading and saving textures
	#region Analytics
	private static void track_error_metrics(string error, string details = "")
	{
		Dictionary<string, object> metrics_data = new Dictionary<string, object> {
			{"Error", error},
			{CAMPAIGN_KEY, CampaignName},
		};
		
		if(!string.IsNullOrEmpty(details))
			metrics_data["Details"] = details;

		// Update our own internal metrics tracking here. These are aggressive tracking and debug metrics, so it doesn't
		// make sense to send push notifications (which could be hooked into this event) with debug metrics
		Metrics.track_event(new MetricEventData("Debug", "CyleBex", "CrossPromo", new Dictionary<string, string> {
				{"AdditionalData", MiniJsonExtensions.to_json(metrics_data)}
			}), MetricsLevel.Debug);
	}
	#endregion Analytics
	#region Coroutine helpers
	private static void add_coroutine_to_active_list(string coroutine_name, IEnumerator coroutine_to_track)
	{
		if(CoroutineManager.Instance.start_coroutine(s_coroutine_object, coroutine_name, coroutine_to_track))
		{
			s_active_coroutine_list.Add(coroutine_name);
		}
	}
	#endregion Coroutine helpers
	#region File management (reading/writing/deleting filesystem)
	#region Stores last downloaded file on disk
#region Internal version for FileVersions.json file
	/// <summary>
	/// Stores mapping of each campaign name to inner dictionary which maps file name archived to file extension on disk
	/// </summary>
	private static Dictionary<string, Dictionary<string, string>> s_campaign_to_file_info_mapping = new Dictionary<string, Dictionary<string, string>>();
	// Campaign progress records loaded from and saved to disk
	private static Dictionary<string, CampaignCriteria> s_campaigns_from_file = null;
#endregion Internal version for FileVersions.json file
	#region Paths for save files on disk
	// Used to store the current campaign we are downloading/trying to display
	private static string s_save_directory = string.Empty;
	private static string CrossPromoSaveDirectory
	{
		get
		{
			if(!string.IsNullOrEmpty(s_save_directory))
				return s_save_directory;
			
			s_save_directory = Application.persistentDataPath;
			s_save_directory += "/CrossPromo";
			return s_save_directory;
		}
	}
	#endregion Paths for save files on disk
	#endregion Stores last downloaded file on disk
	#region Parses downloaded campaign JSON files
	#region FileVersions.json JSON constants
	private const string TOP_LEVEL_JSON_NODE_NAME = "cross_promotion_campaign";
	private const string JSON_SAVE_FILE_NAME = "CrossPromoWaterfall.json";
	
	private const string FILE_VERSIONS_TOP_LEVEL_NODE_NAME = "file_versions";
	private const string FILE_VERSIONS_FILE_NAME = "FileVersions.json";
	#endregion FileVersions.json JSON constants
	#region Campaign-specific JSON configuration constants
	// These are all loaded directly from the JSON that comes in as campaign specific information
	private const string JSON_FACING_NAME = "user_facing_name";
	private const string JSON_CAMPAIGN_REVISION = "campaign_revision";
	private const string JSON_MIN_LEVEL = "minimum_level";
	private const string JSON_DAILY_LIMIT = "daily_impression_limit";
	private const string JSON_SHOWN_COOLDOWN = "recently_shown_cooldown_seconds";
	private const string JSON_ADVANCE_CRITERIA = "waterfall_advance_criteria";
	private const string JSON_CRITERIA_VALUE = "criteria_value";
	#endregion Campaign-specific JSON configuration constants
	#region Campaign-specific JSON record keeping constants
	// These are written to and read from disk to determine if we have already shown a campaign, when the last time we showed the current campaign
	// and since the last time we showed the cross promotion, how many sessions and total impressions (since never seeing this campaign)
	private const string JSON_HAS_BEEN_SHOWN = "has_been_shown_this_cycle";
	private const string JSON_CYCLE_SESSIONS = "sessions_this_cycle";
	private const string JSON_DAILY_IMPRESSIONS = "daily_impression_count";
	private const string JSON_TOTAL_IMPRESSIONS = "total_impressions_ever";
	private const string JSON_CYCLE_IMPRESSIONS = "impressions_this_cycle";
	private const string JSON_LAST_DISPLAY = "last_display_time";
	private const string JSON_COOLDOWN_UNTIL = "on_cooldown_until_time";
	#endregion Campaign-specific JSON record keeping constants
	private class CampaignCriteria
	{
		// Campaign-specific information downloaded from S3
		public string user_facing_name;					// Campaign-specific waterfall config
		public int campaign_revision;					// Campaign-specific waterfall config
		public int minimum_level;						// Campaign-specific waterfall config
		public int daily_impression_limit;				// Campaign-specific waterfall config
		public int recently_shown_cooldown_seconds;		// Campaign-specific waterfall config
		public string waterfall_advance_criteria;		// "impressions" or "sessions"
		public int criteria_value;						// Campaign-specific waterfall config
		public int sessions_this_cycle;					// Key used to determine campaign validity for respective criteria set
		public int daily_impression_count;				// Key used to determine campaign validity for respective criteria set
		public int total_impressions_ever;				// Locally stored value to track how many impressions user has seen of single campaign
		public int impressions_this_cycle;				// Key used to determine campaign validity for respective criteria set
		public bool has_been_shown_this_cycle = true;	// Locally stored value to track if the user has seen this campaign before
		public DateTime last_display_time = new DateTime();		// Last display time we saw this campaign
		public DateTime on_cooldown_until_time = new DateTime();// Last time this campaign played + cooldown = 'on_cooldown_until_time' (to reset flag if it is in the past)
	}
	#endregion Parses downloaded campaign JSON files
	#region Global file deletion
	#region Removes old campaigns and invalid campaign files from disk
	private static void delete_invalid_files()
	{
		// Abort on errors
		if(s_campaign_to_file_info_mapping.Count == 0)
			return;

		if(!Directory.Exists(CrossPromoSaveDirectory))
		    return;

		try
		{
			DirectoryInfo campaign_dir = new DirectoryInfo(CrossPromoSaveDirectory);
			DirectoryInfo[] campaign_subdirs = campaign_dir.GetDirectories();

			// Delete campaign folder if it's not on the list of in-play campaigns
			foreach(DirectoryInfo subdir in campaign_subdirs)
			{
				// Campaign exists in list of campaigns being shown
				Dictionary<string, string> campaign_file_mappings;
				if(!s_campaign_to_file_info_mapping.TryGetValue(subdir.Name, out campaign_file_mappings))
				{
					// Folder listed has no matching campaign so delete the folder entirely
					recursive_file_delete(subdir.FullName, true);
					continue;
				}

				// Campaign exists, check all files inside the folder
				FileInfo[] campaign_files = subdir.GetFiles();

				foreach(FileInfo campaign_file in campaign_files)
				{
					string name_without_extension = Path.GetFileNameWithoutExtension(campaign_file.Name);
					string file_name_with_extension = name_without_extension + ".png";
					
					// File doesn't exist in latest download list, delete outright
					string file_extension;
					if(!campaign_file_mappings.TryGetValue(file_name_with_extension, out file_extension))
					{
						campaign_file.Delete();
						continue;
					}

					// Verify the extension is as expected (e.g. ska_endcaps.png.0000000)
					string selected_extension = Path.GetExtension(campaign_file.Name);
					if(string.IsNullOrEmpty(selected_extension))
						continue;

					int decimal_position = selected_extension.IndexOf(".");
					if(decimal_position < 0)
						continue;

					// Strip off the leading '.'
					selected_extension = selected_extension.Substring(decimal_position + 1);

					// Invalid match, delete file
					if(selected_extension != file_extension)
					{
						campaign_file.Delete();
					}
				}
			}
		}
		catch(System.Exception e)
		{
#if DEBUG
			StringBuilder sb = new StringBuilder();
			sb.Append("CrossPromo: Error in clearing inactive campaign ")
						.Append(e.Message).Append(Environment.StackTrace);
			Debug.LogError(sb.ToString());
#endif
		}
	}
	#endregion Removes old campaigns and invalid campaign files from disk
	#region Waterfall file keys
	private static string CrossPromoJsonSaveFile
	{
		get
		{
			return CrossPromoSaveDirectory + "/" + JSON_SAVE_FILE_NAME;
		}
	}
	#endregion Waterfall file keys
	private static bool parse_file_versions_json(string file_versions_text)
	{
		// Input text must exist
		if(string.IsNullOrEmpty(file_versions_text))
			return false;
		
		// File versions must exist at this point
		Hashtable file_versions_file = JSONUtility.decode_json(file_versions_text, false) as Hashtable;
		if(file_versions_file == null)
			return false;
		
		// The root JSON node must exist
		Hashtable root_node = file_versions_file[FILE_VERSIONS_TOP_LEVEL_NODE_NAME] as Hashtable;
		if(root_node == null)
			return false;
		
		// Exit out if we throw any issues parsing a node that should exist
		foreach(DictionaryEntry node in root_node)
		{

			// Campaign name cannot be blank or entire downloading process is useless as we wouldn't have a subfolder to download more campaign-specific
			// files to refer to later on in the process
			string campaign_name = node.Key as string;
			if(string.IsNullOrEmpty(campaign_name))
				continue;
						
			Hashtable file_names_dictionary = node.Value as Hashtable;
			if(file_names_dictionary == null)
				continue;
			
			// File extensions is not a required value as we are read from the root download folder when missing
			s_campaign_to_file_info_mapping[campaign_name] = parse_file_info_for_specific_campaign(file_names_dictionary);
		}

		return true;
	}

	private static Dictionary<string, string> parse_file_info_for_specific_campaign(Hashtable table)
	{
		Dictionary<string, string> recorded_files = new Dictionary<string, string>();

		foreach(DictionaryEntry node in table)
		{
			// Only parsing a single dimensional array of file name to extension
			string file_name = node.Key as string;
			if(string.IsNullOrEmpty(file_name))
				continue;
			
			// Extension is required at this point as we have a valid campaign folder and need to download a single file from it
			string file_extension = node.Value as string;
			if(string.IsNullOrEmpty(file_extension))
				continue;
			
			recorded_files[file_name] = file_extension;
		}

		return recorded_files;
	}

	/// <summary>
	/// Parses a given campaign-specific json which has all of our configuration criteria and asset download locations
	/// It sets the application global variables as it completes and it is possible to have a incomplete campaign setup if any of the checks fail
	/// </summary>
	/// <returns><c>true</c>, if campaign info json was parsed, <c>false</c> otherwise.</returns>
	/// <param name="json_string">Input JSON with critical campaign configuration data.</param>
	private static bool parse_campaign_info_json(string json_string)
	{
		Hashtable campaign_details = JSONUtility.decode_json(json_string, false) as Hashtable;
		if(campaign_details == null)
			return false;
		
		// All of our parsing logic below has to be under this node
		if(!campaign_details.ContainsKey(TOP_LEVEL_JSON_NODE_NAME))
			return false;
		
		// The root JSON node must exist
		Hashtable root_node = campaign_details[TOP_LEVEL_JSON_NODE_NAME] as Hashtable;
		if(root_node == null)
			return false;
		
		// Exit out if we throw any issues parsing a node that should exist
		foreach(DictionaryEntry node in root_node)
		{
			// Setup loop
			if(node.Value == null)
				continue;
			
			string category = node.Key as string;
			if(category == GENERAL_CATEGORY_NAME)
			{
				if(!parse_general_info(node.Value as Hashtable))
					return false;
			}
			else if(category == URL_CATEGORY_NAME)
			{
				parse_url_info(node.Value as Hashtable);
			}
			else if(category == PACKAGE_CATEGORY_NAME)
			{
				if(!parse_package_info(node.Value as Hashtable))
					return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Parses the general campaign-specific information (e.g. minimum progression level or impression limits)
	/// </summary>
	/// <returns><c>true</c>, if info was parsed, <c>false</c> otherwise.</returns>
	/// <param name="data">Data.</param>
	private static bool parse_general_info(Hashtable data)
	{
		if(data == null)
			return false;

		// Facing name must be available otherwise campaign is non-viable
		if(data.ContainsKey(JSON_FACING_NAME))
		{
			s_current_campaign.user_facing_name = data[JSON_FACING_NAME] as string;
			DisplayName = s_current_campaign.user_facing_name;
		}
		else
		{
			return false;
		}

		// Default values for campaign shown. Since we don't load it from disk for a new campaign, it is possible to have no shown variables recorded
		// at all. Properly instantiate those vars now to avoid them hanging on local variable values from previous campaign
		s_current_campaign.has_been_shown_this_cycle = false;
		s_current_campaign.sessions_this_cycle = 0;
		s_current_campaign.impressions_this_cycle = 0;
		s_current_campaign.daily_impression_count = 0;
		s_current_campaign.total_impressions_ever = 0;
		s_current_campaign.last_display_time = new DateTime();
		s_current_campaign.on_cooldown_until_time = new DateTime();

		// Campaign tracking revision has to be available, otherwise we can't tell if the read campaign from disk is out dated
		// AND we can't even look at the file on disk which has all the 'has showed this panel*' criteria...
		if(data.ContainsKey(JSON_CAMPAIGN_REVISION))
		{
			try
			{
				s_current_campaign.campaign_revision = System.Convert.ToInt32(data[JSON_CAMPAIGN_REVISION]);
			}
			catch(System.Exception)
			{
				return false;
			}

			// Check if campaign has been proviously displayed during this cycle of waterfall. If it has been recorded as shown during this cycle and
			// the campaign revision isn't updated, we should also skip the rest of validation checks
			if(restore_saved_campaign(s_current_campaign, CampaignName))
				return true;
		}
		else
		{
			return false;
		}
		
		// Read in campaign-specific information
		foreach(DictionaryEntry node in data)
		{
			string key = node.Key as string;
			if(key == null)
				continue;
				
			// Cached at top of function, skip re-processing
			if(key == JSON_FACING_NAME)
				continue;

			// Cached at top of function, skip re-processing
			if(key == JSON_CAMPAIGN_REVISION)
				continue;
			
			if(!parse_specific_criteria(s_current_campaign, key, node.Value))
				return false;
		}
			
		return true;
	}
	#region Specific sub-parsing functions
	private static bool parse_specific_criteria(CampaignCriteria current_working_campaign, string data_key, object data_value)
	{
		// Check the waterfall requirements for the execution flow and make sure all criteria are met before we promote the campaign
		// as 'usable' for the player
		if(data_value == null || string.IsNullOrEmpty(data_key))
			return false;

		try
		{
			// Global waterfall criteria
			if(data_key == JSON_MIN_LEVEL)
			{
				current_working_campaign.minimum_level = System.Convert.ToInt32(data_value);
			}
			else if(data_key == JSON_DAILY_LIMIT)
			{
				current_working_campaign.daily_impression_limit = System.Convert.ToInt32(data_value);
			}
			else if(data_key == JSON_SHOWN_COOLDOWN)
			{
				current_working_campaign.recently_shown_cooldown_seconds = System.Convert.ToInt32(data_value);
			}
			else if(data_key == JSON_ADVANCE_CRITERIA)
			{
				current_working_campaign.waterfall_advance_criteria = (string)data_value;
			}
			else if(data_key == JSON_CRITERIA_VALUE)
			{
				current_working_campaign.criteria_value = System.Convert.ToInt32(data_value);
			}
			// Local campaign saved tallies
			else if(data_key == JSON_HAS_BEEN_SHOWN)
			{
				current_working_campaign.has_been_shown_this_cycle = System.Convert.ToBoolean(data_value);
			}
			else if(data_key == JSON_CYCLE_SESSIONS)
			{
				current_working_campaign.sessions_this_cycle = System.Convert.ToInt32(data_value);
			}
			else if(data_key == JSON_DAILY_IMPRESSIONS)
			{
				current_working_campaign.daily_impression_count = System.Convert.ToInt32(data_value);
			}
			else if(data_key == JSON_TOTAL_IMPRESSIONS)
			{
				current_working_campaign.total_impressions_ever = System.Convert.ToInt32(data_value);
			}
			else if(data_key == JSON_CYCLE_IMPRESSIONS)
			{
				current_working_campaign.impressions_this_cycle = System.Convert.ToInt32(data_value);
			}
			else if(data_key == JSON_LAST_DISPLAY)
			{
				current_working_campaign.last_display_time = System.Convert.ToDateTime(data_value);
			}
			else if(data_key == JSON_COOLDOWN_UNTIL)
			{
				current_working_campaign.on_cooldown_until_time = System.Convert.ToDateTime(data_value);
			}
		}
		catch(System.Exception)
		{
			// The conversion failed, whether due to bad input or some format change we didn't expect
			return false;
		}

		return true;
	}

	/// <summary>
	/// Parses URL-specific campaign information (DirectSales URL for TapDB for now)
	/// </summary>
	/// <param name="data">Data.</param>
	private static void parse_url_info(Hashtable data)
	{
		if(data == null)
			return;

		// The URL information is static (google deeplink redirect) for android and the specific TapDB tracking is dependent on the
		// campaign name. We can't give an error if the URL isn't matching a campaign as there is no mapping structure
		string platform = data[s_platform_name] as string;
		if(string.IsNullOrEmpty(platform))
		{
			track_error_metrics("S3DownloadContentError", "MarketUrlBlank");
			return;
		}
		
		// Android URLs need game token
		platform = platform.Replace("{GAME_TOKEN}", s_game_token);

		if(platform.Contains("{ADVERTISER_ID}"))
		{
			if(string.IsNullOrEmpty(DeviceUtilities.AdvertiserID))
			{
				platform = platform.Replace("&advertising_id={ADVERTISER_ID}", null);
			}
			else
			{
				platform = platform.Replace("{ADVERTISER_ID}", WWW.EscapeURL(DeviceUtilities.AdvertiserID));
			}
		}
		
		s_market_url = platform;
	}

	/// <summary>
	/// Parses package-specific campaign information (for our MarketUtilities check)
	/// </summary>
	/// <returns><c>true</c>, if URL info was parsed, <c>false</c> otherwise.</returns>
	/// <param name="data">Data.</param>
	private static bool parse_package_info(Hashtable data)
	{
		if(data == null)
			return false;
		
		PackageName = data[s_platform_name] as string;
		if(string.IsNullOrEmpty(PackageName))
		{
			track_error_metrics("S3DownloadContentError", "PackageNameBlank");
			return false;
		}
		
		return true;
	}
	#endregion Specific sub-parsing functions
	/// <summary>
	/// Called during setup phase to retrieve a checked out copy of a campaign from disk. This campaign only becomes useful if we
	/// verify the revision checks out and when we pass that __AND__ verify that it fits all of the relevent criteria to try to show it.
	/// We just have the has been shown check for simplicity 'any' campaign has to pass, watch the cooldown period as the best representation
	/// to verify if we should play, when the waterfall reloads, and when you back out of the app 
	/// </summary>
	private static bool read_waterfall_file_from_disk()
	{
		// Only need to load the saved file from disk one time per app session
		if(s_campaigns_from_file == null)
		{
			s_campaigns_from_file = new Dictionary<string, CampaignCriteria>();
		}
		else
		{
			return false;
		}
		
		string json_contents = null;
		try
		{
			if(File.Exists(CrossPromoJsonSaveFile))
			{
				json_contents = File.ReadAllText(CrossPromoJsonSaveFile);
			}
			else
			{
				return false;
			}
		}
		catch(System.Exception e)
		{
#if DEBUG
			StringBuilder sb = new StringBuilder();
			sb.Append("CrossPromo: Error in attempting to read saved campaign file ")
				.Append(e.Message).Append(Environment.StackTrace);
			Debug.LogError(sb.ToString());
#endif
			return false;
		}

		// Can't parse an empty JSON
		if(string.IsNullOrEmpty(json_contents))
			return false;
		
		// Stop processing as we can't parse the root JSON
		Hashtable campaign_details = JSONUtility.decode_json(json_contents, false) as Hashtable;
		if(campaign_details == null)
			return false;
		
		// All of our parsing logic below has to be under this node
		if(!campaign_details.ContainsKey(TOP_LEVEL_JSON_NODE_NAME))
			return false;
		
		// The root JSON node must exist
		Hashtable root_node = campaign_details[TOP_LEVEL_JSON_NODE_NAME] as Hashtable;
		if(root_node == null)
			return false;
		
		// Exit out if we throw any issues parsing a node that should exist
		foreach(DictionaryEntry node in root_node)
		{
			// Each campaign is a node at the root level
			Hashtable campaign = node.Value as Hashtable;
			if(campaign == null)
				continue;
			
			CampaignCriteria saved_campaign = new CampaignCriteria();
			
			// Loop over nodes of a specific campaign setup where each node is one of our critical waterfall stages
			foreach(DictionaryEntry campaign_node in campaign)
			{
				string key = campaign_node.Key as string;
				// Parse out the facing name here as it is the only thing NOT read in from disk for this campaign subset
				if (key == JSON_FACING_NAME)
				{
					saved_campaign.user_facing_name = campaign_node.Value as string;
				}

				// Verify file version 
				if(key == JSON_CAMPAIGN_REVISION)
				{
					try
					{
						saved_campaign.campaign_revision = System.Convert.ToInt32(campaign_node.Value);
					}
					catch(System.Exception)
					{
						return false;
					}
				}
				
				if(campaign_node.Value != null && !parse_specific_criteria(saved_campaign, key, campaign_node.Value))
					return false;
			}

			s_campaigns_from_file.Add(node.Key as string, saved_campaign);
		}
		
		return true;
	}

	private static void prune_old_saved_campaigns()
	{
		// Nothing to prune on first game download
		if(s_campaigns_from_file == null || s_campaigns_from_file.Count == 0)
			return;

		// We only care about files that exist in the saved file that isn't in the current waterfall list. A last_shown time 
		// check will handle the new campaigns downloaded per context of the current waterfall list contents from the AB variable
		List<string> campaign_prune_list = new List<string>();

		foreach(KeyValuePair<string, CampaignCriteria> campaign_info in s_campaigns_from_file)
		{
			string current_campaign = campaign_info.Key;
			if(current_campaign == null)
				continue;

			campaign_prune_list.Add(current_campaign);
		}

		// Iterate over waterfalls to prune - if there are matches, they should be removed
		for(int waterfall_index = 0; waterfall_index < ABVariables.CROSS_PROMO_CAMPAIGN_WATERFALL.Value.Length; ++waterfall_index)
		{
			string campaign_name = ABVariables.CROSS_PROMO_CAMPAIGN_WATERFALL.Value[waterfall_index];
			if(string.IsNullOrEmpty(campaign_name))
				continue;

			campaign_prune_list.Remove(campaign_name);
		}

		// All raw campaigns have matching entries in the waterfall, return
		if(campaign_prune_list.Count == 0)
			return;

		// Campaigns to prune exist, remove data from memory and serialize to disk only when needed to avoid hardware writes
		for(int campaign_index = 0; campaign_index < campaign_prune_list.Count; ++campaign_index)
		{
			s_campaigns_from_file.Remove(campaign_prune_list[campaign_index]);
		}
	}
	
	/// <summary>
	/// Checks the cache to see if there's something on file, we verify if it matches criteria for today (counts, cooldown, etc) but we
	/// don't verify if it hit the session/impression count yet. If it did match then the campaign_criteria is restored to our known cache file
	/// copy and save campaign returns true. Otherwise it returns false and the partially read out campaign_criteria remains static with
	/// default values created during an new campaign pull from S3
	/// </summary>
	/// <returns><c>true</c>, if saved campaign was restored, <c>false</c> otherwise.</returns>
	/// <param name="check_against_this_campaign">Check against this locally read out campaign (from S3 campaign text/json).</param>
	private static bool restore_saved_campaign(CampaignCriteria check_against_this_campaign, string campaign_name)
	{
		// Load campaign from disk isn't performed only at game first launch
		if(s_campaigns_from_file == null)
			return false;

		// No campaigns loaded into the file
		if(s_campaigns_from_file.Count == 0)
			return false;

		// The saved campaign from disk that matches the locally loaded campaign name
		CampaignCriteria saved_campaign = new CampaignCriteria();

		if(s_campaigns_from_file.TryGetValue(campaign_name, out saved_campaign))
		{
			// It doesn't matter if we have or have not shown this campaign if the revision version doesn't match, it's already coming from S3 and might be
			// brand new OR it could be a new campaign we haven't shown that just overwrote a revision we have
			if(check_against_this_campaign.campaign_revision > saved_campaign.campaign_revision)
				return false;

			// Has an impression limit or a time since last play restriction that needs to be verified properly due to us faking very low level state reads
			overwrite_campaign(s_current_campaign, saved_campaign);
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Simple function to overwrite one campaign with another's contents
	/// </summary>
	/// <param name="overwrite_this">Campaign to overwrite.</param>
	/// <param name="with_this_one">Campaign to use as the overwrite template.</param>
	private static void overwrite_campaign(CampaignCriteria overwrite_this, CampaignCriteria with_this_one)
	{
		overwrite_this.user_facing_name = with_this_one.user_facing_name;
		overwrite_this.campaign_revision = with_this_one.campaign_revision;
		overwrite_this.minimum_level = with_this_one.minimum_level;
		overwrite_this.daily_impression_limit = with_this_one.daily_impression_limit;
		overwrite_this.recently_shown_cooldown_seconds = with_this_one.recently_shown_cooldown_seconds;
		overwrite_this.waterfall_advance_criteria = with_this_one.waterfall_advance_criteria;
		overwrite_this.criteria_value = with_this_one.criteria_value;
		overwrite_this.has_been_shown_this_cycle = with_this_one.has_been_shown_this_cycle;
		overwrite_this.sessions_this_cycle = with_this_one.sessions_this_cycle;
		overwrite_this.daily_impression_count = with_this_one.daily_impression_count;
		overwrite_this.total_impressions_ever = with_this_one.total_impressions_ever;
		overwrite_this.impressions_this_cycle = with_this_one.impressions_this_cycle;
		overwrite_this.last_display_time = with_this_one.last_display_time;
		overwrite_this.on_cooldown_until_time = with_this_one.on_cooldown_until_time;
	}

	/// <summary>
	/// Writes dictionary of campaigns to and from disk, updates and maintains file with campaign progression data
	/// </summary>
	/// <param name="add_this_campaign">Add this campaign to the save file. Recorded under input campaign name which could be the same for an update to an existing campaign</param>
	/// <param name="campaign_name">Campaign name.</param>
	private static void add_campaign_to_output_file(CampaignCriteria add_this_campaign, string campaign_name)
	{
		// Handles the situation where we never loaded from disk
		if(s_campaigns_from_file == null)
			return;
		
		if(string.IsNullOrEmpty(campaign_name))
			return;

		// If this campaign is done in the current show cycle, set it's on cooldown time for the future
		if(s_current_campaign.has_been_shown_this_cycle)
			s_current_campaign.on_cooldown_until_time = NetworkTime.ProjectedDate.AddSeconds(s_current_campaign.recently_shown_cooldown_seconds);

		// Check for campaign in record tracking on disk, overwrite data if it exists, create new entry if it doesn't
		if(s_campaigns_from_file.ContainsKey(campaign_name))
		{
			overwrite_campaign(s_campaigns_from_file[campaign_name], add_this_campaign);
		}
		else
		{
			CampaignCriteria temp_add_campaign = new CampaignCriteria();
			overwrite_campaign(temp_add_campaign, add_this_campaign);
			s_campaigns_from_file.Add(campaign_name, temp_add_campaign);
		}

		serialize_output_file();
	}

	private static void serialize_output_file()
	{
		// Serialize everything for current campaign into a json string stream
		Dictionary<string, object> games_dict = new Dictionary<string, object>();
		foreach(KeyValuePair<string, CampaignCriteria> saved_campaign_data in s_campaigns_from_file)
		{
			Dictionary<string, object> current_campaign = new Dictionary<string, object>();
			current_campaign[JSON_FACING_NAME] = saved_campaign_data.Value.user_facing_name;
			current_campaign[JSON_CAMPAIGN_REVISION] = saved_campaign_data.Value.campaign_revision;
			current_campaign[JSON_MIN_LEVEL] = saved_campaign_data.Value.minimum_level;
			current_campaign[JSON_DAILY_LIMIT] = saved_campaign_data.Value.daily_impression_limit;
			current_campaign[JSON_SHOWN_COOLDOWN] = saved_campaign_data.Value.recently_shown_cooldown_seconds;
			current_campaign[JSON_ADVANCE_CRITERIA] = saved_campaign_data.Value.waterfall_advance_criteria;
			current_campaign[JSON_CRITERIA_VALUE] = saved_campaign_data.Value.criteria_value;
			current_campaign[JSON_HAS_BEEN_SHOWN] = saved_campaign_data.Value.has_been_shown_this_cycle;
			current_campaign[JSON_CYCLE_SESSIONS] = saved_campaign_data.Value.sessions_this_cycle;
			current_campaign[JSON_DAILY_IMPRESSIONS] = saved_campaign_data.Value.daily_impression_count;
			current_campaign[JSON_TOTAL_IMPRESSIONS] = saved_campaign_data.Value.total_impressions_ever;
			current_campaign[JSON_CYCLE_IMPRESSIONS] = saved_campaign_data.Value.impressions_this_cycle;
			current_campaign[JSON_LAST_DISPLAY] = saved_campaign_data.Value.last_display_time.ToString();
			current_campaign[JSON_COOLDOWN_UNTIL] = saved_campaign_data.Value.on_cooldown_until_time.ToString();

			games_dict[saved_campaign_data.Key] = current_campaign;
		}
		
		// Finish printing the save file
		Dictionary<string, object> confirmation_dictionary = new Dictionary<string, object> {
			{TOP_LEVEL_JSON_NODE_NAME, games_dict}
		};
		
		// Save the resulting JSON to disk
		string output = MiniJsonExtensions.to_json(confirmation_dictionary);
		try
		{
			if(!Directory.Exists(CrossPromoSaveDirectory))
				Directory.CreateDirectory(CrossPromoSaveDirectory);

			File.WriteAllText(CrossPromoJsonSaveFile, output);
		}
		catch(System.Exception e)
		{
#if DEBUG
			StringBuilder sb = new StringBuilder();
			sb.Append("CrossPromo: Error in saving prefs from input file string \n").Append(e.Message)
						.Append("\n").Append(Environment.StackTrace);
			Debug.LogError(sb.ToString());
#endif
		}
	}
	
	private static void recursive_file_delete(string file_path, bool delete_base_directory = false)
	{
		try
		{
			DirectoryInfo base_directory = new DirectoryInfo(file_path);

			// Designed to delete entire directories (i.e. you pass in the output of CrossPromoDirectory (without trailing slash) for a full wipe of the on-disk data
			if(delete_base_directory)
			{
				base_directory.Delete(true);
			}
			else
			{
				// Designed to delete everything but the root, preserving the root CrossPromo folder
				FileInfo[] files = base_directory.GetFiles();
				for(int x = 0; x < files.Length; ++x)
				{
					files[x].Delete();
				}
				
				DirectoryInfo[] dirs = base_directory.GetDirectories();
				for(int x = 0; x < dirs.Length; ++x)
				{
					dirs[x].Delete(true);
				}
			}
		}
		catch(System.Exception e)
		{
#if DEBUG
			StringBuilder sb = new StringBuilder();
			sb.Append("CrossPromo: Error in recursive file delete\n")
				.Append(e.Message).Append("\n")
				.Append(Environment.StackTrace);
			Debug.LogError(sb.ToString());
#endif
		}
	}
	
	[System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void delete_all_cross_promo_files(bool delete_base_directory = false)
	{
		recursive_file_delete(CrossPromoSaveDirectory, delete_base_directory);
	}
	#endregion Global file deletion
	#endregion File management (reading/writing/deleting filesystem)
}
