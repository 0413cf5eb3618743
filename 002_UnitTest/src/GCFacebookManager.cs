/*
 * Wraps the Facebook Unity SDK for a single persistent manager object and reports every outcome
 * through static events. initialize starts the SDK, and once a session exists load_facebook_data
 * runs a chain: the current user query, then the friends query, then a poller that fetches app
 * requests on a timer. Friends, the current user and pending requests are held in lists shared by
 * the callbacks and the public accessors. Friend pictures are downloaded through a queue that caps
 * concurrent downloads. Sent and accepted app requests are also posted to the cloud data handler,
 * with results reported through the success and failure events.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Newtonsoft.Json;

/// --------------------------------------------------------------------------------
/// Contains single sign on authentication between Game Circle Plus and Facebook
/// Includes APIs for finding user friends, getting picture urls, etc.
///
///	Also contains APIs that facilitate requests for friends to download the game
/// 
/// --------------------------------------------------------------------------------

public class GCFacebookManager : MonoBehaviour
{
    #region Static Fields

    /// <summary>
    /// Name used both to find the manager object in the scene and to load its prefab from Resources
    /// in Instance.
    /// </summary>
    public const string FACEBOOK_MANAGER_NAME = "GCFacebook";
    public const string FACEBOOK_MANAGER_ASSET_DIRECTORY = "Assets/Resources";
    public const string FACEBOOK_MANAGER_ASSET_PATH = FACEBOOK_MANAGER_ASSET_DIRECTORY + "/GCFacebook.prefab";

    /// <summary>
    /// Key stored in each app request's data payload so the receiving side can tell request kinds
    /// apart; form_data_json writes it only when the caller has not set it already.
    /// </summary>
    public const string APP_REQUEST_TYPE_KEY = "AppRequestType";
    public const string DEFAULT_APP_REQUEST_TYPE = "DefaultAppRequest";
    public const string APP_INVITE_REQUEST_TYPE = "AppInvite";

    /// <summary>
    /// Each event is null-checked before it is raised, so raising with no subscribers is harmless;
    /// subscribers are never cleared here.
    /// </summary>
    public static event Action on_initialize_complete_event = null;
    public static event Action on_fb_data_loaded_event = null;
    public static event Action on_fb_gaining_focus_event = null;
    public static event Action on_fb_losing_focus_event = null;

    public static event Action on_login_attempt_event = null;
    public static event Action on_login_complete_event = null;
    public static event Action<string> on_login_failed_event = null;
    public static event Action on_logout_complete_event = null;

    public static event Action<GCFacebookFriend> on_friend_loaded_event = null;
    public static event Action on_friends_loaded_event = null;
    public static event Action<List<GCFacebookRequest>> on_requests_loaded_event = null;

    public static event Action<GCFacebookFriend> on_current_user_updated_event = null;

    public static event Action on_feed_post_successful_event = null;
    public static event Action<string> on_feed_post_failed_event = null;

    public static event Action<List<string>, string> on_app_request_completed_event = null;
    public static event Action<string> on_app_request_failed_event = null;

    public static event Action<List<string>, string> on_app_invite_completed_event = null;
    public static event Action<string> on_app_invite_failed_event = null;

    public static event Action on_app_requests_sent_data_post_success_event = null;
    public static event Action<string> on_app_requests_sent_data_post_failed_event = null;

    public static event Action on_app_requests_accepted_data_post_success_event = null;
    public static event Action<string> on_app_requests_accepted_data_post_failed_event = null;

    public static event Action on_friends_invited_data_post_success_event = null;
    public static event Action<string> on_friends_invited_data_post_failed_event = null;

	private const string PERMISSION_SAVE_KEY = "GCFace::PermissionRequested";
	private const string INVITES_REMAINING_SAVE_KEY = "GCFace::InvitesRemaining";

    /// <summary>
    /// Serves as both the cap on concurrent picture downloads and the number of one-second checks
    /// on_login_complete makes before reporting a failed login.
    /// </summary>
    private const int MAX_NUMBER_OF_WWW_CALLS		= 5;
	/// <summary>
	/// Passed as MaxRetries on every cloud post of app request data.
	/// </summary>
	private const int MAX_DATA_POST_RETRY_ATTEMPTS	= 3;

	private const string FRIENDS_KEY 		= "friends";
	private const string DATA_KEY    		= "data";
	private const string FRIEND_SUMMARY_KEY = "summary";
	private const string FRIEND_COUNT_KEY	= "total_count";
	private const string TO_KEY      		= "to";
	private const string ID_KEY      		= "id";
	private const string REQUEST_KEY		= "request";
	private const string ERROR_KEY   		= "error";
	private const string CANCELLED_KEY 		= "cancelled";

    private const string SUBTYPE_1_CYLEBEX = "CyleBex";
    private const string SUBTYPE_2_SOCIAL   = "Social";
    private const string SUBTYPE_3_FACEBOOK = "Facebook";
    
    private const string ADDITIONAL_DATA_KEY = "AdditionalData";

    /// <summary>
    /// Graph field modifier appended to the picture field, so the query asks for
    /// picture.width(256).height(256) instead of the default picture.
    /// </summary>
    private const string HI_RES_PICTURE_QUERY_OPTION = ".width(256).height(256)";

    /// <summary>
    /// Registered with GCCloudDataHandler in initialize so the loaded user data contains these
    /// types; parse_data then hands each user's block to the matching friend.
    /// </summary>
    private static GCCloudDataHandler.UserDataTypes[] s_requested_user_data_types = new GCCloudDataHandler.UserDataTypes[]{
		GCCloudDataHandler.UserDataTypes.FriendsInvited, 
		GCCloudDataHandler.UserDataTypes.TotalAppRequestsAccepted, 
		GCCloudDataHandler.UserDataTypes.TotalAppRequestsSent, 
		GCCloudDataHandler.UserDataTypes.RecentAppRequestsAccepted,
		GCCloudDataHandler.UserDataTypes.RecentAppRequestsSent,
		GCCloudDataHandler.UserDataTypes.LastPlayedTime,
    };

    #endregion

    #region Fields

    /// <summary>
    /// Seconds poll_app_requests_coroutine waits between app request queries once the first query
    /// has been made.
    /// </summary>
    [SerializeField] private int m_request_check_time_secs   = 120;
    [SerializeField] private bool m_load_app_requests        = true;
    /// <summary>
    /// When false, sent and accepted requests are neither validated nor posted to the cloud; the
    /// Facebook calls still happen.
    /// </summary>
    [SerializeField] private bool m_post_app_request_data_to_cloud = true;
    [SerializeField] private bool m_use_hi_res_pic_for_user    = true;
    [SerializeField] private bool m_use_hi_res_pic_for_friends = true;

    [SerializeField] private Texture2D m_default_user_picture;
    private GCFacebookFriend m_current_user;

    private List<GCFacebookFriend> m_friends = new List<GCFacebookFriend>();

    private bool m_is_initialized;

    private bool m_requests_call_pending;
    /// <summary>
    /// Friends waiting for a picture download; new entries go at the end and the loader takes from
    /// the end, so the most recent request is served first.
    /// </summary>
    private List<GCFacebookFriend> m_picture_queue = new List<GCFacebookFriend>();
    /// <summary>
    /// Requests fetched from the graph and not yet deleted; duplicates are kept out by RequestId in
    /// on_app_requests_processed.
    /// </summary>
    private List<GCFacebookRequest> m_unprocessed_requests = new List<GCFacebookRequest>();
    /// <summary>
    /// Download slots still free: decremented when a picture download starts and restored when it
    /// ends, so at most MAX_NUMBER_OF_WWW_CALLS run at once.
    /// </summary>
    private int m_current_free_calls = MAX_NUMBER_OF_WWW_CALLS;
    /// <summary>
    /// Guards the app request poller so load_facebook_data starts it once per login; logout resets
    /// it.
    /// </summary>
    private bool m_app_requests_started;
	/// <summary>
	/// Never reset, so each failed friends load waits five seconds longer than the previous one
	/// before retrying.
	/// </summary>
	private int m_num_load_friend_attempts;

    private readonly string[] READ_PERMISSIONS = new string[] { "user_friends" };
    /// <summary>
    /// Owner key passed to CoroutineManager for every coroutine started here, so they can be
    /// stopped by name.
    /// </summary>
    private static object s_coroutine_object           = new object();
    /// <summary>
    /// Appended to picture loader coroutine names so each started loader gets a name not already in
    /// use.
    /// </summary>
    private static int s_coroutine_counter             = 0;

    private static GCFacebookManager s_instance = null;

    #endregion

    #region Properties

    /// <summary>
    /// Set true at the end of every successful friends response, including one with no friends.
    /// </summary>
    public bool FriendsLoaded { get; private set; }

    public bool IsInitialized
    {
        get { return m_is_initialized; }
    }

    // Can handle offline logout events
    public bool IsLoggedIn
    {
        get
        {
            // A session can persist while offline, so being offline counts as logged out even when
            // the SDK still holds a token.
            if (!NetworkStateManager.isConnected
                && FB.IsLoggedIn)
            {
                return false;
            }

            // A session without a loaded profile also counts as logged out; login uses the same
            // condition to force a logout first.
            if (CurrentUser == null
                && FB.IsLoggedIn)
            {
                return false;
            }
            return FB.IsLoggedIn;
        }
    }

    public GCFacebookFriend CurrentUser
    {
        get { return m_current_user; }
    }

    public List<GCFacebookFriend> Friends
    {
        get { return m_friends; }
    }

    public List<String> FriendIds
    {
        // Builds a new list each call by projecting the friend ids.
        get { return Friends.Select(friend => friend.Id).ToList(); }
    }

    public bool AreRequestsPending
    {
        get { return m_unprocessed_requests.Count != 0; }
    }

    public List<GCFacebookRequest> Requests
    {
        // Returns the live pending list; deleting requests through delete_app_request changes what
        // callers see here.
        get { return m_unprocessed_requests; }
    }

    public AccessToken CurrentAccessToken
    {
        get { return AccessToken.CurrentAccessToken; }
    }
    
    public Texture2D DefaultUserImage
    {
        get
        {
            return m_default_user_picture;
        }
    }

    public string UserID
    {
        get
        {
            // Uses IsLoggedIn rather than the SDK flag, so while offline or before the profile
            // loads this returns an empty string even if a token exists.
            if (!IsLoggedIn)
            {
                return string.Empty;
            }

            return AccessToken.CurrentAccessToken.UserId;
        }
    }

    public string SessionToken
    {
        get
        {
            if (!IsLoggedIn)
            {
                return string.Empty;
            }

            return AccessToken.CurrentAccessToken.TokenString;
        }
    }

    #endregion

    #region Singleton Methods

    public GCFacebookManager(){}

    public static GCFacebookManager Instance
    {
        get
        {
            // Lookup order is an existing scene object with the manager name, then an instance of
            // the prefab of that name from Resources, then adding the component if the object
            // lacks it.
            if (s_instance == null)
            {
                // Check if the game object exists in scene, otherwise create it
                var manager_obj = GameObject.Find(GCFacebookManager.FACEBOOK_MANAGER_NAME);
                if (manager_obj == null)
                {
                    var prefab_object = Resources.Load(GCFacebookManager.FACEBOOK_MANAGER_NAME);
                    manager_obj = Instantiate(prefab_object) as GameObject;
                    manager_obj.name = GCFacebookManager.FACEBOOK_MANAGER_NAME;
 
                } 

                s_instance = manager_obj.GetComponent<GCFacebookManager>();
                // No component in specified object, resort to create component, should never happen
                if (s_instance == null)
                {
                    s_instance = manager_obj.AddComponent<GCFacebookManager>();
                }

                // Keeps the manager object across scene loads so its state and coroutines survive.
                DontDestroyOnLoad(manager_obj);
            }

            return s_instance;
        }
    }
    #endregion

    #region Public Methods

    public void initialize(bool enable_logging = false)
    {
        // The flag is only set in on_init_complete, so this early return applies once the SDK has
        // reported that init has finished.
        if (m_is_initialized)
        {
            return;
        }

        // Resume reloads user data when a session exists, and cloud data loads are merged into the
        // current user and friends by on_data_loaded_listener.
        SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
		GCCloudDataHandler.add_requested_user_data_types( s_requested_user_data_types );
		GCCloudDataHandler.OnDataLoadedEvent    += on_data_loaded_listener;

        // FB has issue on some platforms where it will throw an exception on initialization during iap purchases.
        try
        {
            // on_hide_unity and on_init_complete are handed to the SDK as its hide and init
            // callbacks; any exception from Init is swallowed.
            FB.Init(AppIDs.FacebookID, null, false, enable_logging, false, false, true, null, "en_US", on_hide_unity, on_init_complete);
        }
        catch (Exception)
        {
            // nop
        }
    }

    /// <summary>
    /// Raises on_fb_data_loaded_event only when user data was present and merged.
    /// </summary>
    private void on_data_loaded_listener()
    {
        var user_data = GCCloudDataHandler.get_user_data();
        if ( user_data == null )
        {
            return;
        }

        parse_data( user_data ); 
        if ( on_fb_data_loaded_event != null )
		{
			on_fb_data_loaded_event();	
		}
    }

    /// <summary>
    /// Each entry is keyed by a user id; entries whose value is not a dictionary, or whose id
    /// matches neither the current user nor a known friend, are skipped.
    /// </summary>
    private void parse_data(Dictionary<string, object> data)
	{
        foreach ( var pair in data )
		{
            var id = pair.Key;
			var user_data = pair.Value as Dictionary<string, object>;
			if ( user_data == null )
            {
                continue;
            }

            var friend = CurrentUser.Id == id ? CurrentUser : get_friend(id);
            if ( friend == null )
            {
                continue;
            }

			friend.load_user_data( user_data );
        }
    }

    public void login()
    {
        // We have a session and aren't logged in, logout first and login once finished, only needed on GCPlus sign in
        if (FB.IsLoggedIn && CurrentUser == null)
        {
            on_logout_complete_event += on_logout_complete_with_pending_login_listener;
            logout();

            return;
        }

        // Stopping the logout poller here keeps a pending logout from raising
        // on_logout_complete_event after this new login has begun.
        CoroutineManager.Instance.stop_coroutine( s_coroutine_object, "gcfacebook_manager_poll_for_logout_coroutine" );

        var permissions = string.Empty;
        foreach (var permission in READ_PERMISSIONS)
        {
            permissions += permission + ",";
        }

        permissions = permissions.TrimEnd(new Char[]{','});
        if ( on_login_attempt_event != null )
        {
            on_login_attempt_event();
        }

        // The SDK callback only starts a coroutine, since on_login_complete may wait several
        // seconds for the session to appear.
        FB.LogInWithReadPermissions(READ_PERMISSIONS, (ILoginResult result) => 
            {
                StartCoroutine( on_login_complete( result ) );
                return;
            });
    }

    public void logout()
    {
        // Without an SDK session nothing is cleared and no logout event is raised.
        if (!FB.IsLoggedIn)
        {
            return;
        }

        FB.LogOut();

        // stop polling for app requests
        CoroutineManager.Instance.stop_coroutine( s_coroutine_object, "gcfacebook_manager_poll_app_requests_coroutine" );
        m_app_requests_started = false;
         
        m_current_user = null;
        m_friends.Clear();

        // The logout event is raised from this coroutine once the SDK flag drops, not from this
        // call.
        CoroutineManager.Instance.start_coroutine(s_coroutine_object, "gcfacebook_manager_poll_for_logout_coroutine", poll_for_logout_coroutine() ) ;
    }

    public GCFacebookFriend get_friend(string user_id)
    {
        if (string.IsNullOrEmpty(user_id))
        {
            return null;
        }

        // The current user is checked before the friends list, so an id matching both returns the
        // current user.
        if (m_current_user != null && user_id == m_current_user.Id)
        {
            return m_current_user;
        }

        var friend = m_friends.Find(item => item.Id == user_id);
        return friend;
    }

    /// <summary>
    /// Returns null for a missing dictionary or a record without an id; a known id returns the
    /// stored instance so callers share one object per friend.
    /// </summary>
    public GCFacebookFriend create_friend(Dictionary<string,object> dict)
    {
        if (dict == null)
        {
            return null;
        }

        var friend = new GCFacebookFriend(dict);
        if ( string.IsNullOrEmpty( friend.Id ) )
        {
            return null;
        }

        var found_friend = m_friends.Find(item => item.Id == friend.Id);
        if (found_friend != null)
        {
            // friend still exists, already created
            return found_friend;
        }

        m_friends.Add(friend);
        return friend;
    }

    // Delete app request from open graph
    public void delete_app_request(List<GCFacebookRequest> requests, bool discard_requests = false)
    {
        if (requests == null ||
            requests.Count == 0)
        {
            return;
        }

        // Post Accepted Requests to the Cloud to award users rewards
        if (!discard_requests && m_post_app_request_data_to_cloud)
        {
            var request_types = new List<string>();

			// build list of unique request types for grouping
			foreach( var request in requests )
			{
				if( !request_types.Contains( request.RequestType ) )
				{
					request_types.Add( request.RequestType );
				}
			}

			// separate requests by type
			foreach( string request_type in request_types )
			{
				var ids = requests.Where( x => ( x.RequestType == request_type ) ).Select( x => x.RequestId ).ToList();
                post_app_request_accepted_data(request_type, ids);
            }
        }

        // Walks backwards while removing from the pending list; each request is deleted from the
        // graph whether or not it was still pending.
        for (var i = requests.Count - 1; i >= 0; i--)
        {
            FB.API(requests[i].RequestId, HttpMethod.DELETE, null);
            if (m_unprocessed_requests.IndexOf(requests[i]) >= 0)
            {
                m_unprocessed_requests.Remove(requests[i]);
            }
        }
    }

    public void post_to_feed(FacebookPostData feed_post)
    {
        if (feed_post == null)
        {
            return;
        }

        if (!FB.IsLoggedIn)
        {
            return;
        }

        // Raises the gaining-focus event before the dialog opens; on_post_to_feed_complete raises
        // the losing-focus event when it closes.
        on_hide_unity(false);
        FB.FeedShare( string.Empty,
					  feed_post.PostURL,
					  feed_post.PostName,
					  feed_post.PostCaption,
					  feed_post.PostDescription,
					  feed_post.PostPictureURL, 
					  string.Empty,
					  (IShareResult result) =>
                      {
                          on_post_to_feed_complete(result, feed_post);
                          return;
                      }
            );
    }

    public void show_app_invite_request(string message, string title, string app_request_type, Dictionary<string,object> data)
    {
        // An empty type falls back to the invite type, which is also stored in the request data by
        // form_data_json.
        if (string.IsNullOrEmpty(app_request_type))
        {
            app_request_type = APP_INVITE_REQUEST_TYPE;
        }

        var json_data = form_data_json(app_request_type, data);

        var filters = new List<object>();
        // The "app_non_users" filter limits the picker to friends who do not use the app.
        filters.Add("app_non_users");

        on_hide_unity(false);
        FB.AppRequest( message, null, filters, null, null, json_data, title,
                       (IAppRequestResult result) =>
                       {
                           on_app_invite_complete(result, app_request_type, json_data);
                           return;
                       }
            );
    }

    public void send_app_request(string message, string title, string app_request_type, Dictionary<string,object> data, List<string> friend_ids = null )
    {
        if (string.IsNullOrEmpty(app_request_type))
        {
            app_request_type = DEFAULT_APP_REQUEST_TYPE;
        }
		
		List<object> filters = null;
		
		// if friend ids, put filters to null, as this is what FB seems to expect
		if ( friend_ids != null ) {
			// strip out any empty ids
			friend_ids.RemoveAll( string.IsNullOrEmpty );
		}
		else {
			// no friend ids, show all available app-users
			filters = new List<object>();
			filters.Add( "app_users" );
		}
		
		var json_data = form_data_json(app_request_type, data);

        on_hide_unity(false);
        FB.AppRequest( message, friend_ids, filters, null, null, json_data, title,
                       (IAppRequestResult result) =>
                       {
                           on_app_request_complete(result, app_request_type, json_data, friend_ids);
                           return;
                       }
            );

    }
    #endregion

    #region Private Methods	

    /// <summary>
    /// A caller-supplied dictionary is changed in place by adding the type key; an explicit
    /// AppRequestType already present is kept.
    /// </summary>
    private string form_data_json(string app_request_type, Dictionary<string,object> data)
    {
        if (data == null)
        {
            data = new Dictionary<string, object>();
        }

        if ( !data.ContainsKey( APP_REQUEST_TYPE_KEY ) )
        {
            data.Add( APP_REQUEST_TYPE_KEY, app_request_type );
        }
        return data.to_json();
    }

    private void load_facebook_data()
    {
        load_current_user();
		
		// The app-request poller is started at most once per login, and logout lets it start again.
		// Later resumes only reload the user.
		if ( m_load_app_requests && !m_app_requests_started ) {
			m_app_requests_started = true;
			CoroutineManager.Instance.start_coroutine( s_coroutine_object, "gcfacebook_manager_poll_app_requests_coroutine", poll_app_requests_coroutine() ) ;
		}
	}

	private void load_current_user()
	{
		// Requests the profile fields plus pictures, optionally high resolution; the response is
		// handled by on_current_user_loaded, which then loads friends.
		var query = string.Format("/me?fields=id,name,first_name,last_name,picture{0},ids_for_business", m_use_hi_res_pic_for_user ? HI_RES_PICTURE_QUERY_OPTION : string.Empty);
		FB.API(query, HttpMethod.GET, on_current_user_loaded);
    }

    private void load_friends()
    {
		// Counted before the call so on_friends_loaded can scale its retry delay: 5 s after the
		// first failure, 10 s after the second.
		m_num_load_friend_attempts ++;
		// A single query with a limit of 1000; no further pages are requested here.
		var query = string.Format("/me/friends?fields=id,name,first_name,last_name,picture{0}&limit=1000", m_use_hi_res_pic_for_friends ? HI_RES_PICTURE_QUERY_OPTION : string.Empty);
        FB.API(query, HttpMethod.GET, on_friends_loaded);
    }

    // list of dictionaries is generic deserialized data from mini json
    private List<Dictionary<string,object>> decode_json_and_extract_list(string json)
    {
        var list = new List<Dictionary<string,object>>();
        if (string.IsNullOrEmpty(json))
        {
            return list;
        }

        var dict = MiniJsonExtensions.dictionary_from_json(json);
        if (dict == null)
        {
            return list;
        }

        // See if the json dictionary is actually a single FB user object
        if (dict.ContainsKey(ID_KEY))
        {
            list.Add(dict);
            return list;
        }

        // This is not a single FB user object - it should have a data key then
        object res_list;
        if (!dict.TryGetValue(DATA_KEY, out res_list))
        {
            return list;
        }

        var items = res_list as List<object>;
        if (items == null)
        {
            return list;
        }

        // Entries in the array that are not objects are dropped.
        list = list_of_dictionaries_from_list_of_objects(items);
        return list;
    }

    // friend list is a list of dictionaries
    private List<Dictionary<string,object>> decode_json_and_extract_friends(string json, out int friend_count)
    {
        friend_count = 0;
        var friend_list = new List<Dictionary<string, object>>();
        if (string.IsNullOrEmpty(json))
        {
            return friend_list;
        }

        var dict = MiniJsonExtensions.dictionary_from_json(json);
        if (dict == null)
        {
            return friend_list;
        }

        object res_list;
        // A summary total_count of zero returns at once; a missing summary leaves the count at
        // zero but still reads the data array.
        if (dict.TryGetValue(FRIEND_SUMMARY_KEY, out res_list))
        {
            var res_dict = res_list as Dictionary<string, object>;
            if (res_dict != null && res_dict.TryGetValue(FRIEND_COUNT_KEY, out res_list))
            {
                friend_count = Convert.ToInt32(res_list);
                if (friend_count == 0)
                {
                    return friend_list;
                }
            }
        }

        if (!dict.TryGetValue(DATA_KEY, out res_list))
        {
            return friend_list;
        }

        var items = res_list as List<object>;
        if (items == null)
        {
            return friend_list;
        }

        friend_list = list_of_dictionaries_from_list_of_objects(items);
        return friend_list;
    }

    /// <summary>
    /// Keeps only entries that are dictionaries, in their original order.
    /// </summary>
    private List<Dictionary<string,object>> list_of_dictionaries_from_list_of_objects(List<object> orig_list)
    {
        var res_list = new List<Dictionary<string,object>>(orig_list.Count);

        foreach (var item in orig_list)
        {
            var item_dict = item as Dictionary<string,object>;
            if (item_dict != null)
            {
                res_list.Add(item_dict);
            }
        }
        return res_list;
    }

    /// <summary>
    /// Raises the logout metric and event only after the SDK stops reporting a session, checking
    /// once per frame.
    /// </summary>
    private IEnumerator poll_for_logout_coroutine()
    {
        // this shouldn't take more than a frame
        while (FB.IsLoggedIn)
        {
            yield return GameHelper.WAIT_FOR_END_OF_FRAME;
        }

        Metrics.track_event( new MetricEventData("Logout", SUBTYPE_1_CYLEBEX, SUBTYPE_2_SOCIAL, SUBTYPE_3_FACEBOOK, null), MetricsLevel.Normal );

        if ( on_logout_complete_event != null )
        {
            on_logout_complete_event();
        }
    }

    private void on_logout_complete_with_pending_login_listener()
    {
        // Unsubscribes itself first, so the pending login runs once and a later logout does not
        // trigger another login.
        on_logout_complete_event -= on_logout_complete_with_pending_login_listener;
        login();
    }

    public void cancel_load_friend_picture_request( GCFacebookFriend friend )
    {
        // A download already in flight cannot be cancelled, and a loaded picture is left alone;
        // only a queued request is removed and failed.
        if( friend.Loader != null)
        {
            return;
        }

        if(friend.PictureLoaded)
        {
            return;
        }

        if(m_picture_queue.Contains(friend))
        {
            m_picture_queue.Remove(friend);
            friend.fail_picture_load("Load cancelled");
        }
    }

    public void load_friend_picture( GCFacebookFriend friend )
    {

        // some sucessful loads are returning a zero by zero sized texture
        // so check to see if we have a network connection
        if ( !NetworkStateManager.isConnected )
        {
            return;
        }

		if ( friend == null ) {
			return;
		}

        if ( friend.Loader != null )
        {
            return;
        }

        if(friend.HasDefaultPicture)
        {
            friend.fail_picture_load("Friend picture is FB default");
            return;
        }

        if ( friend.PictureLoaded )
        {
            friend.fail_picture_load("Picture Already Loaded");
            return;
        }

        if (string.IsNullOrEmpty(friend.PictureURL))
        {
            friend.fail_picture_load("Friend has no Picture URL");
            return;
        }

        // Removing and re-adding moves a friend already waiting to the end of the queue, which is
        // the next one the loader takes.
        if ( m_picture_queue.Contains( friend ) )
        {
            m_picture_queue.Remove( friend );
        }
        m_picture_queue.Add( friend );

        // With no free slot the friend stays queued; a finishing download starts the next loader,
        // so the queue keeps draining.
        if ( m_current_free_calls > 0 )
        {
            s_coroutine_counter++;
            CoroutineManager.Instance.start_coroutine(s_coroutine_object, "gcfacebook_manager_load_next_friend_picture_coroutine_" + s_coroutine_counter, load_next_friend_picture_coroutine() ) ;
        }
    }

    private IEnumerator load_next_friend_picture_coroutine()
    {
        // Several loaders can be started in one frame, so the slot and queue checks are repeated
        // when each one runs.
        if(m_current_free_calls <= 0)
        {
            yield break;
        }

        if ( m_picture_queue.Count == 0 )
        {
            yield break;
        }

        m_current_free_calls--;

        var friend = m_picture_queue[m_picture_queue.Count - 1];
        m_picture_queue.RemoveAt(m_picture_queue.Count - 1);

		var url = friend.PictureURL;
		if ( url.IndexOf( "https" ) >= 0 ) {
			url = url.Replace( "https", "http" );
		}
		friend.Loader = new WWW( friend.PictureURL );
        // Yielding the WWW waits until the download finishes, with either an error or a texture.
        yield return friend.Loader;

		if( !string.IsNullOrEmpty ( friend.Loader.error ) )
		{
			friend.fail_picture_load( "WWW failed to load:" + friend.Loader.error );
        }
        else
        {
            friend.Picture = friend.Loader.texture;
        }

        // Clearing Loader before freeing the slot lets load_friend_picture and cancel requests
        // treat this friend as idle again.
        friend.Loader = null;
        m_current_free_calls++;

        // Each finishing download starts at most one new loader, keeping the number running at the
        // slot limit while work remains.
        if ( m_picture_queue.Count > 0 )
        {
            s_coroutine_counter++;
            CoroutineManager.Instance.start_coroutine(s_coroutine_object, "gcfacebook_manager_load_next_friend_picture_coroutine_" + s_coroutine_counter, load_next_friend_picture_coroutine() ) ;
        }
    }

    private IEnumerator poll_app_requests_coroutine()
    {
        // The first app request query waits, checking once a second, until the friends list has
        // entries.
        while (m_friends.Count == 0)
        {
            yield return new WaitForSeconds(1.0f);
        }

        while (true)
        {
            // Pending starts false, so the first query goes out without a delay; after each query
            // the flag is set, and the next pass waits the check interval before querying again.
            if (m_requests_call_pending)
            {
                yield return new WaitForSeconds(m_request_check_time_secs);
            }

            FB.API("/me/apprequests", HttpMethod.GET, on_app_requests_processed);
            m_requests_call_pending = true;
        }
    }
    #endregion

    #region Delegate Methods

    /// <summary>
    /// Sets the initialized flag before anything else so initialize no longer re-runs, then resumes
    /// a saved session if there is one.
    /// </summary>
    private void on_init_complete()
    {
        m_is_initialized = true;
        FB.ActivateApp();

        if (FB.IsLoggedIn)
        {
            load_facebook_data();
        }

        if ( on_initialize_complete_event != null )
        {
            on_initialize_complete_event();
        }
    }

    private IEnumerator on_login_complete(ILoginResult result)
    {
        if (result != null
            && !string.IsNullOrEmpty(result.Error))
        {
            // FB returning with a login error doesn't mean the user did'n get logged in
            // Source: http://stackoverflow.com/questions/29598870/unable-to-get-facebook-friends-using-the-newly-sdk-version-v-4/29620151#29620151
            // Note: appears like they respond with a localized error msg, so we can't key off the problem itself - always assume the error is because user not connected
        }

        // A session may already exist despite an error; if not, the session is checked once a
        // second for up to five seconds before the failure event is raised.
        if (FB.IsLoggedIn)
        {
            load_facebook_data();
            yield break;
        }

        int check_count = 0;

        while (check_count < MAX_NUMBER_OF_WWW_CALLS)
        {
            yield return new WaitForSeconds(1.0f);
            check_count++;

            if (FB.IsLoggedIn)
            {
                load_facebook_data();
                yield break;
            }
        }

        if (on_login_failed_event != null)
        {
            on_login_failed_event(result.Error);
        }
    }

    /// <summary>
    /// Errors and empty responses end the chain here, so neither the login event nor the friends
    /// load happens for them.
    /// </summary>
    private void on_current_user_loaded(IGraphResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
        {
            return;
        }

        var list = decode_json_and_extract_list( result.RawResult );
		if ( list.Count == 0 )
        {
            return;
        }

        var user = new GCFacebookFriend(list[0]);
        // The same id updates the existing object in place so references held by listeners stay
        // valid; a different id replaces it.
        if (m_current_user != null
            && user.Id == m_current_user.Id)
        {
            // nothing changed, update to existing friend
            m_current_user.load_user(list[0]);
        }
        else
        {
            m_current_user = user;
        }

        // Wait till user name is resolved before sending back to the main thread
        if ( on_login_complete_event != null )
        {
            on_login_complete_event();
        }

        if ( on_current_user_updated_event != null )
        {
            on_current_user_updated_event( m_current_user );
        }

        var dict = new Dictionary<string, string>();
        dict.Add("UserId", m_current_user.Id);
        Metrics.track_event( new MetricEventData("Connect", SUBTYPE_1_CYLEBEX, SUBTYPE_2_SOCIAL, SUBTYPE_3_FACEBOOK, new Dictionary<string, string>{{ADDITIONAL_DATA_KEY, dict.to_json()}}), MetricsLevel.High );

        // Friends are loaded only after the current user is known, which continues the chain
        // started by load_facebook_data.
        load_friends();
    }

    private void on_friends_loaded(IGraphResult result)
    {
        // reattempt if failed to load
        if (!string.IsNullOrEmpty(result.Error))
        {
			GameHelper.wait_to_call( this, load_friends, (float)m_num_load_friend_attempts * 5f, false );
            return;
        }

		int friend_count;
		var friend_list = decode_json_and_extract_friends( result.RawResult, out friend_count );        
		if ( friend_count == 0 )
        {
            // no (real) friends - call loaded complete
        }
        else if (friend_list.Count == 0)
        {
            // Can't read friends - we're not authorized
            // read permissions needed!
        }

        // Ids already known, whether a friend or the current user, are skipped, so
        // on_friend_loaded_event fires only for newly added friends.
        foreach ( var friend_dict in friend_list )
        {
            var friend = new GCFacebookFriend( friend_dict );
            if ( get_friend( friend.Id ) != null )
            {
                continue;
            }

            var existing_friend = m_friends.Find( item => item.Id == friend.Id );
            if ( existing_friend != null )
            {
                // friend still exists, replace existing with the newest version
                friend = existing_friend;
                friend.load_user( friend_dict );
            }
            else
            {
                m_friends.Add( friend );
            }

            if ( on_friend_loaded_event != null )
            {
                on_friend_loaded_event( friend );
            }
        }
		
		// Set and reported after every successful response, even when the list was empty or
		// unreadable.
		FriendsLoaded = true;
		
        if ( on_friends_loaded_event != null )
        {
            on_friends_loaded_event();
        }
    }

    private void on_app_requests_processed(IGraphResult result)
    {
        // Clearing the flag on every exit path lets the poller send the next query after its wait.
        if (!string.IsNullOrEmpty(result.Error))
        {
            m_requests_call_pending = false;
            return;
        }

        var list = decode_json_and_extract_list( result.RawResult );
        if ( list.Count > 0 )
        {
            // add these to the total requests
            foreach (var dict in list)
            {
                var request = new GCFacebookRequest(dict);

                // make sure requests don't get processed more than once
                if ( !m_unprocessed_requests.Exists( x => x.RequestId == request.RequestId ) )
                {
                    m_unprocessed_requests.Add(request);

                    var data = new Dictionary<string, object>();
                    data.Add("FriendId", request.FriendUID);
                    data.Add("RequestType", request.RequestType);
                    data.Add("RequestData", request.Data.to_json());

                    Metrics.track_event( new MetricEventData("RequestReceived", SUBTYPE_1_CYLEBEX, SUBTYPE_2_SOCIAL, SUBTYPE_3_FACEBOOK, new Dictionary<string, string>{{ADDITIONAL_DATA_KEY, data.to_json()}}), MetricsLevel.Normal );
                }
            }
        }
        // no new requests and none left unprocessed, nothing to report
        else if (m_unprocessed_requests.Count <= 0)
        {
            m_requests_call_pending = false;
            return;
        }

        if (on_requests_loaded_event != null)
        {
            on_requests_loaded_event(m_unprocessed_requests);
        }

        m_requests_call_pending = false;
    }

    // post_data is the data originally triggering the post - we don't know what GCPlus will return, but we can assume its date is correct
    private void on_post_to_feed_complete(IShareResult result, FacebookPostData post_data)
    {
        // Reports the dialog closing first, whether the post failed or succeeded.
        on_hide_unity(true);
        if (!string.IsNullOrEmpty(result.Error))
        {
            if (on_feed_post_failed_event != null)
            {
                on_feed_post_failed_event(result.Error);
            }
            return;
        }

        if (on_feed_post_successful_event != null)
        {
            on_feed_post_successful_event();
        }

        var data = new Dictionary<string, object>();
        data.Add("PostName", post_data.PostName);
        data.Add("PostURL", post_data.PostURL);
        data.Add("PostDescription", post_data.PostDescription);
        data.Add("PostCaption", post_data.PostCaption);

        Metrics.track_event( new MetricEventData("Share", SUBTYPE_1_CYLEBEX, SUBTYPE_2_SOCIAL, SUBTYPE_3_FACEBOOK, new Dictionary<string, string>{{ADDITIONAL_DATA_KEY, data.to_json()}}), MetricsLevel.High );
    }

    private void on_app_request_complete(IAppRequestResult result, string app_request_type, string json_data, List<string> friend_ids)
    {
        on_hide_unity(true);
        var dict = parse_request_result(result);
        object value;
        // parse_request_result puts either an error key or both request and to keys into the
        // dictionary, so past this check both lookups below are present.
        if (dict.TryGetValue(ERROR_KEY, out value))
        {
            var error = value.ToString();

            if (on_app_request_failed_event != null)
            {
                on_app_request_failed_event(error);
            }

            var data = new Dictionary<string, object>();
            data.Add("Error", error);

            Metrics.track_event( new MetricEventData("RequestFailed", SUBTYPE_1_CYLEBEX, SUBTYPE_2_SOCIAL, SUBTYPE_3_FACEBOOK, new Dictionary<string, string>{{ADDITIONAL_DATA_KEY, data.to_json()}}), MetricsLevel.Normal);

            return;
        }

		// if we didn't specify any friends, we can query the response from facebook for all the returned friends
        if (friend_ids == null)
        {
            friend_ids = dict[TO_KEY] as List<string>;
        }

        var request_id = dict[REQUEST_KEY].ToString();

        if (m_post_app_request_data_to_cloud)
        {
            post_app_requests_sent_data(app_request_type, request_id, friend_ids);
        }

        if (on_app_request_completed_event != null)
        {
            on_app_request_completed_event(friend_ids, app_request_type);
        }

        var metric_data = new Dictionary<string, object>();
        metric_data.Add("FriendIds", friend_ids);
        metric_data.Add("RequestType", app_request_type);
        metric_data.Add("RequestData", json_data);

        Metrics.track_event( new MetricEventData("RequestSent", SUBTYPE_1_CYLEBEX, SUBTYPE_2_SOCIAL, SUBTYPE_3_FACEBOOK, new Dictionary<string, string>{{ADDITIONAL_DATA_KEY, metric_data.to_json()}}), MetricsLevel.Normal );
    }

    /// <summary>
    /// Every check reports through the same failure event and aborts the post; one empty id in the
    /// list fails the whole post.
    /// </summary>
    private void post_app_requests_sent_data( string request_type, string request_id, List<string> friend_ids )
    {
        if (string.IsNullOrEmpty(request_type))
        {
            if (on_app_requests_sent_data_post_failed_event != null)
            {
                on_app_requests_sent_data_post_failed_event("GCFacebookManager: Empty request type");
            }

            return;
        }

        if (string.IsNullOrEmpty(request_id))
        {
            if (on_app_requests_sent_data_post_failed_event != null)
            {
                on_app_requests_sent_data_post_failed_event("GCFacebookManager: Empty request id");
            }
            return;
        }

        if (friend_ids == null
            || friend_ids.Count == 0)
        {
            if (on_app_requests_sent_data_post_failed_event != null)
            {
                on_app_requests_sent_data_post_failed_event("GCFacebookManager: Invalid friends");
            }
            return;
        }

        foreach (var friend_id in friend_ids)
        {
            if (string.IsNullOrEmpty(friend_id))
            {
                if (on_app_requests_sent_data_post_failed_event != null)
                {
                    on_app_requests_sent_data_post_failed_event("GCFacebookManager: Invalid friend");
                }
                return;
            }
        }

        var client = CurrentUser.Id;

        // The relay's finished event later reports the server result through
        // on_post_requests_sent_finished_listener; an ArgumentException from building or posting
        // it is reported at once instead.
        try
        {
            var ps = new PostAppRequestSentData(client, request_id, request_type, friend_ids);
            ps.on_call_finished_event += on_post_requests_sent_finished_listener;
            ps.MaxRetries = MAX_DATA_POST_RETRY_ATTEMPTS;
			GCCloudDataHandler.post_user_data( ps );
        }
        catch (ArgumentException argument_exception)
        {
            if (on_app_requests_sent_data_post_failed_event != null)
            {
                on_app_requests_sent_data_post_failed_event(argument_exception.Message);
            }
        }
    }

    private void on_post_requests_sent_finished_listener( GCServerRelay obj )
    {
        // The relay is matched by type, so a relay of another kind is reported as a failure.
        var relay = obj as PostAppRequestSentData;

        if (relay == null)
        {
            if (on_app_requests_sent_data_post_failed_event != null)
            {
                on_app_requests_sent_data_post_failed_event("GCFacebookManager: PostPlayerScores not received from server");
            }
            return;
        }

        if (relay.ServerCode == ServerResponseCodes.FINE)
        {
            if (on_app_requests_sent_data_post_success_event != null)
            {
                on_app_requests_sent_data_post_success_event();
            }
        }
        else if (on_app_requests_sent_data_post_failed_event != null)
        {
            // The failure text is the numeric code and the enum name joined by a colon.
            on_app_requests_sent_data_post_failed_event((int)relay.ServerCode + ":" + relay.ServerCode.ToString());
        }             
    }

    /// <summary>
    /// Validates in the same order as the sent path: type, then a non-empty id list, then each id;
    /// the first problem ends the call.
    /// </summary>
    private void post_app_request_accepted_data( string request_type, List<string> request_ids )
    {
        if (string.IsNullOrEmpty(request_type))
        {
            if (on_app_requests_accepted_data_post_failed_event != null)
            {
                on_app_requests_accepted_data_post_failed_event("GCFacebookManager: Empty request type");
            }
            return;
        }

        if (request_ids.Count == 0)
        {
            if (on_app_requests_accepted_data_post_failed_event != null)
            {
                on_app_requests_accepted_data_post_failed_event("GCFacebookManager: Empty request ids");
            }
            return;
        }

        foreach (var request_id in request_ids)
        {
            if (string.IsNullOrEmpty(request_id))
            {
                if (on_app_requests_accepted_data_post_failed_event != null)
                {
                    on_app_requests_accepted_data_post_failed_event("GCFacebookManager: Empty request id");
                }
                return;
            }
        }

        var client = CurrentUser.Id;

        try
        {
            // Retries and the result are handled by the relay, and
            // on_post_requests_accepted_finished_listener turns the result into the success or
            // failure event.
            var ps = new PostAppRequestAcceptedData(client, request_type, request_ids);
            ps.on_call_finished_event += on_post_requests_accepted_finished_listener;
            ps.MaxRetries = MAX_DATA_POST_RETRY_ATTEMPTS;
			GCCloudDataHandler.post_user_data( ps );
        }
        catch (ArgumentException argument_exception)
        {
            if (on_app_requests_accepted_data_post_failed_event != null)
            {
                on_app_requests_accepted_data_post_failed_event(argument_exception.Message);
            }
        }
    }

    private void on_post_requests_accepted_finished_listener( GCServerRelay obj )
    {
        var relay = obj as PostAppRequestAcceptedData;

        if (relay == null)
        {
            if (on_app_requests_accepted_data_post_failed_event != null)
            {
                on_app_requests_accepted_data_post_failed_event("GCFacebookManager: PostPlayerScores not received from server");
            }
            return;
        }

        if (relay.ServerCode == ServerResponseCodes.FINE)
        {
            if (on_app_requests_accepted_data_post_success_event != null)
            {
                on_app_requests_accepted_data_post_success_event();
            }
        }
        else if (on_app_requests_accepted_data_post_failed_event != null)
        {
            // Same code and name format as for sent requests.
            on_app_requests_accepted_data_post_failed_event((int)relay.ServerCode + ":" + relay.ServerCode.ToString());
        }             
    }

    private void on_app_invite_complete(IAppRequestResult result, string app_request_type, string json_data)
    {
        // Unlike send_app_request there are no caller ids here, so the invited ids always come
        // from the dialog response.
        on_hide_unity(true);
        var dict = parse_request_result(result);
        object value;
        if (dict.TryGetValue(ERROR_KEY, out value))
        {
            var error = value.ToString();
            if (on_app_invite_failed_event != null)
            {
                on_app_invite_failed_event(error);
            }

            var data = new Dictionary<string, object>();
            data.Add("Error", error);

            Metrics.track_event( new MetricEventData("InviteFailed", SUBTYPE_1_CYLEBEX, SUBTYPE_2_SOCIAL, SUBTYPE_3_FACEBOOK, new Dictionary<string, string>{{ADDITIONAL_DATA_KEY, data.to_json()}}), MetricsLevel.Normal);

            return;
        }

        var friend_ids  = dict[TO_KEY] as List<string>;
        var request_id = dict[REQUEST_KEY].ToString();

		if (m_post_app_request_data_to_cloud)
        {
            post_app_requests_sent_data(app_request_type, request_id, friend_ids);
        }

        if (on_app_invite_completed_event != null)
        {
            on_app_invite_completed_event(friend_ids, app_request_type);
        }

        var metric_data = new Dictionary<string, object>();
        metric_data.Add("FriendIds", friend_ids);
        metric_data.Add("RequestType", app_request_type);
        metric_data.Add("RequestData", json_data);
        // This metric also passes the number of invited friends and is tracked at the low level.
        Metrics.track_event( new MetricEventData("InviteSent", SUBTYPE_1_CYLEBEX, SUBTYPE_2_SOCIAL, SUBTYPE_3_FACEBOOK, new Dictionary<string, string>{{ADDITIONAL_DATA_KEY, metric_data.to_json()}}, friend_ids.Count ), MetricsLevel.Low );
    }

    /// <summary>
    /// Follows the same relay pattern as the other finished listeners but raises the
    /// friends-invited events.
    /// </summary>
    private void on_post_friends_invited_finished_listener(object obj)
    {
        var relay = obj as PostAppRequestSentData;

        if (relay == null)
        {
            if (on_friends_invited_data_post_failed_event != null)
            {
                on_friends_invited_data_post_failed_event("GCFacebookManager: PostAppRequestSentData not received from server");
            }
            return;
        }

        if (relay.ServerCode == ServerResponseCodes.FINE)
        {
            if (on_friends_invited_data_post_success_event != null)
            {
                on_friends_invited_data_post_success_event();
            }
        }
        else if (on_friends_invited_data_post_failed_event != null)
        {
            on_friends_invited_data_post_failed_event((int)relay.ServerCode + ":" + relay.ServerCode.ToString());
        }    
    }

    // returns a Dictionary with an error entry on failure
    // if to has value is missing - probably the command didn't go through
    // if to dictionary is empty - the current user canceled out
    private Dictionary<string, object> parse_request_result(IAppRequestResult result)
    {
        // Checks run in order: SDK error, unparsable text, cancellation, missing request, missing
        // or non-list to; the first that matches becomes the only entry.
        var data_dict = new Dictionary<string, object>();
        if (!string.IsNullOrEmpty(result.Error))
        {
            data_dict.Add(ERROR_KEY, result.Error);
            return data_dict;
        }

        var dict = MiniJsonExtensions.dictionary_from_json(result.RawResult);
        if (dict == null)
        {
            data_dict.Add(ERROR_KEY, "Failed to parse FBResult.Text");
            return data_dict;
        }

        if (dict.ContainsKey(CANCELLED_KEY))
        {
            data_dict.Add(ERROR_KEY, "Cancelled");
            return data_dict;
        }

        object request_val;
        if (!dict.TryGetValue(REQUEST_KEY, out request_val))
        {
            data_dict.Add(ERROR_KEY, "Missing key: 'request'");
            return data_dict;
        }

        object val;
        if (!dict.TryGetValue(TO_KEY, out val))
        {
            data_dict.Add(ERROR_KEY, "Missing key: 'to'");
            return data_dict;
        }

        var values = val as List<object>;
        if (values == null)
        {
            data_dict.Add(ERROR_KEY, "Failed to parse friend IDs ('to' key)");
            return data_dict;
        }

        // On success the result holds the request id as a string and the recipients as a list of
        // strings under to.
        data_dict.Add(REQUEST_KEY, request_val as string);
        var id_list = new List<string>();
        foreach (string id in values)
        {
            id_list.Add(id);
        }

        data_dict.Add(TO_KEY, id_list);
        return data_dict;
    }

    //** Report to host game whether our activiy vaule is false ie background true is focusing on Facebook
    private void on_hide_unity(bool is_game_shown)
    {
        if (is_game_shown)
        {
            if (on_fb_losing_focus_event != null)
            {
                on_fb_losing_focus_event();
            }
        }
        else
        {
            if (on_fb_gaining_focus_event != null)
            {
                on_fb_gaining_focus_event();
            }
        }
    }

    private void on_application_resume_listener(bool new_session)
    {
        // Reloading on resume refreshes the user and friends; the app request poller is not
        // started again if it is still running.
        if (FB.IsLoggedIn)
        {
            load_facebook_data();
        }
    }

    #endregion

    #region Extras
    /// <summary>
    ///  The list of user's friends, that are also game users
    /// </summary>
    public List<GCFacebookFriend> get_friends_sorted_by_name() 
    {
        return Friends.OrderBy( x => x.FullName ).ToList();
    }

    /// <summary>
    /// Returns a new list in ascending LastPlayedTime order, which parse_data fills in from loaded
    /// cloud data.
    /// </summary>
    public List<GCFacebookFriend> get_friends_sorted_by_last_play_time()
    {
        return Friends.OrderBy( x => x.LastPlayedTime ).ToList();
    }

    #endregion
}
