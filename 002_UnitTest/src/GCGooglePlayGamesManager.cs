using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections.Generic;
using System.Linq;

using GooglePlayGames;
using GooglePlayGames.BasicApi;

/// <summary>
/// The game manager for Google Play Games
/// </summary>
public class GCGooglePlayGamesManager : ScriptableObject {
    public const string GAMES_MANAGER_NAME = "GCGooglePlayGamesManager";
    public const string GAMES_MANAGER_ASSET_PATH = "Assets/Resources/GCGooglePlayGamesManager.asset";
    /// <summary>
    /// Minimum gap before an application resume triggers another load_data; with a last request at
    /// 12:00:00, a resume at 12:00:09 reloads nothing and one at 12:00:10 reloads.
    /// </summary>
    private const float SECONDS_BETWEEN_DATA_REQUESTS = 10f;
    /// <summary>
    /// PlayerPrefs key gating automatic sign-in at startup. A missing key reads as 1, so a fresh
    /// install signs in automatically until a logout or failed login stores 0.
    /// </summary>
    private const string AUTO_SIGN_IN_AVAILABLE_SAVE_KEY = "GCGooglePlayGamesManager.AutoSignInAvailable";

    /// <summary>
    /// Called when the Games Manager has been initialized
    /// </summary>
    public static event Action on_initialize_complete_event;

    /// <summary>
    /// Called when a Google login is attempted
    /// </summary>
    public static event Action on_login_attempt_event;

    /// <summary>
    /// Called when a user has been logged in
    /// </summary>
    public static event Action on_login_complete_event;

    /// <summary>
    /// Called when a user login has failed
    /// </summary>
    public static event Action on_login_failed_event;

    /// <summary>
    /// Called when a user has logged out
    /// </summary>
    public static event Action on_logout_complete_event;

    /// <summary>
    /// Called when a single friend has been loaded
    /// </summary>
    public static event Action<GCGooglePlayGamesFriend> on_friend_loaded_event;

    /// <summary>
    /// Called when all friends have been loaded
    /// </summary>
    public static event Action on_friends_loaded_event;

    /// <summary>
    /// Called when the current user information is updated
    /// </summary>
    public static event Action<GCGooglePlayGamesFriend> on_current_user_updated_event;

    /// <summary>
    /// Whether or not the next data upload request should be done locally
    /// on the device
    /// </summary>
    public bool EnableLocalRequestForUpload { get; set; }

    /// <summary>
    /// The game manager singleton instance
    /// </summary>
    public static GCGooglePlayGamesManager Instance {
        get {
            if (s_instance == null) {
                // The asset has to sit in a Resources folder under GAMES_MANAGER_NAME. If it is
                // not found, Instance is null and the load is tried again on every access.
                s_instance = Resources.Load(GAMES_MANAGER_NAME) as GCGooglePlayGamesManager;
            }

            return s_instance;
        }
    }

    /// <summary>
    /// Whether or not friends have been loaded
    /// </summary>
    /// <value><c>true</c> if friends loaded; otherwise, <c>false</c>.</value>
    public bool FriendsLoaded { get; private set; }

    /// <summary>
    /// Whether or not this game manager has been initialized
    /// </summary>
    public bool IsInitialized { get; private set; }

    /// <summary>
    /// Whether or not Google Play Games data is available - i.e. the user is
    /// signed in
    /// </summary>
    public bool IsLoggedIn {
        get {
            // Each check below returns false, so callers that need a signed-in user skip their
            // work without calling into PlayGamesPlatform. CurrentUser is set only by
            // load_current_user, so an authenticated session still reads as logged out until that
            // has run.
            if(Platforms.IsAmazon || Platforms.IsiOS)
                return false;

            if(!NetworkStateManager.isConnected) {
                return false;
            }

            if(CurrentUser == null)
                return false;

            return PlayGamesPlatform.Instance.IsAuthenticated();
        }
    }

    /// <summary>
    /// Access token that represents the currently signed in user
    /// </summary>
    public string AccessToken {
        get {
            // Gives an empty string, never null, when nobody is signed in.
            if(!IsLoggedIn)
                return string.Empty;

            return PlayGamesPlatform.Instance.GetAccessToken();
        }
    }

    /// <summary>
    /// The current user's google play games user model
    /// </summary>
    public GCGooglePlayGamesFriend CurrentUser {
        get {
            return m_current_user;
        }
    }

    /// <summary>
    /// List of all loaded google play games friends
    /// </summary>
    /// <value>The google play games friends.</value>
    public List<GCGooglePlayGamesFriend> Friends {
        get {
            return m_friends;
        }
    }

    /// <summary>
    /// Gets a list of all friend ids
    /// </summary>
    /// <returns>The friend ids.</returns>
    public List<string> FriendIds {
        get {
            return Friends
                .Select(friend => friend.Id)
                .ToList();
        }
    }

    /// <summary>
    /// The default image to be used for Google Play Friends with no profile
    /// pictures
    /// </summary>
    public Texture2D DefaultUserImage {
        get {
            return m_default_user_picture;
        }
    }
    [SerializeField]
    private Texture2D m_default_user_picture;
    private GCGooglePlayGamesFriend m_current_user;
    private List<GCGooglePlayGamesFriend> m_friends = new List<GCGooglePlayGamesFriend>();
    private DateTime m_last_data_request = new DateTime();
    private static GCGooglePlayGamesManager s_instance = null;

    /// <summary>
    /// Initializes Google Play Games
    /// </summary>
    /// <param name="automatic_signin">Whether or not we should sign in the
    /// user immediately.</param>
    public void initialize(bool automatic_signin = true, bool enable_cloud_save = false, bool enable_logging = false) {
        // Runs at most once; later calls, including ones with other arguments, are ignored.
        if(IsInitialized)
            return;

        if(Platforms.IsAmazon || Platforms.IsiOS)
            return;

        // Registered before the platform is configured and only on the first successful call, so
        // the resume listener is never added twice.
        SessionManager.OnApplicationResumeEvent += on_application_resume_listener;

        PlayGamesClientConfiguration config;

        // If we are utilizing cloud save, ensure we also request the saved
        // games scope permission
        if(enable_cloud_save) {
            config = new PlayGamesClientConfiguration.Builder()
                .EnableSavedGames()
                .Build();
        }
        else if(!string.IsNullOrEmpty(AppIDs.GooglePlayGamesWebClientID)){
           config = new PlayGamesClientConfiguration.Builder ()
              .AddOauthScope ("profile")
              .Build ();
        }
        else {
            config = new PlayGamesClientConfiguration.Builder()
                .Build();
        }

        // The configuration must be set before Activate so the platform starts with these scopes.
        PlayGamesPlatform.InitializeInstance(config);

        PlayGamesPlatform.DebugLogEnabled = enable_logging;

        PlayGamesPlatform.Activate();

        IsInitialized = true;

        // Check if we're already logged in - probably because the manager
        // has been initialized after the user has already signed in
        if(PlayGamesPlatform.Instance.IsAuthenticated())
            load_data();
        else if(automatic_signin && PlayerPrefs.GetInt(AUTO_SIGN_IN_AVAILABLE_SAVE_KEY, 1) == 1)
            login();

        if(on_initialize_complete_event != null)
            on_initialize_complete_event();
    }

    /// <summary>
    /// Attempts to login to Google Play Games
    /// </summary>
    public void login(bool silent = true) {
        if(Platforms.IsiOS)
            return;

        if(on_login_attempt_event != null)
            on_login_attempt_event();

        // The result arrives later through on_login_complete, which may start a second,
        // interactive attempt.
        PlayGamesPlatform.Instance.Authenticate(success => {
            on_login_complete(success, silent);
        }, silent);
    }

    /// <summary>
    /// Logs the current user out
    /// </summary>
    public void logout() {
        if(!IsLoggedIn)
            return;

        // Local state is cleared before SignOut, so CurrentUser is already null when
        // on_logout_complete_event handlers run.
        m_current_user = null;
        m_friends.Clear();

        PlayGamesPlatform.Instance.SignOut();
        // Stops automatic sign-in on later launches until a login succeeds again.
        PlayerPrefs.SetInt(AUTO_SIGN_IN_AVAILABLE_SAVE_KEY, 0);

        if(on_logout_complete_event != null)
            on_logout_complete_event();
    }

    /// <summary>
    /// Retrieves a Google Play Games friend by user id
    /// </summary>
    /// <returns>Null if the id doesn't exist in this manager.</returns>
    /// <param name="user_id">The user id of the player to look for.</param>
    public GCGooglePlayGamesFriend get_friend(string user_id) {
        if(string.IsNullOrEmpty(user_id))
            return null;

        if(m_current_user != null && user_id == m_current_user.Id)
            return m_current_user;

        // Returns null when no friend has that id.
        return m_friends.Find(item => item.Id == user_id);
    }

    private void load_data() {
        // Stamped before loading, so resume throttling counts from the start of the request.
        m_last_data_request = DateTime.Now;

        load_current_user();
        load_friends();
    }

    private void load_current_user() {
        var user = PlayGamesPlatform.Instance.localUser;
        m_current_user = new GCGooglePlayGamesFriend(user, PlayGamesPlatform.Instance.GetUserDisplayName());

        if (on_current_user_updated_event != null)
            on_current_user_updated_event.Invoke(m_current_user);
    }

    private void load_friends() {
        PlayGamesPlatform.Instance.LoadFriends(
            PlayGamesPlatform.Instance.localUser,
            on_friends_loaded);
    }


    private void on_login_complete(bool result, bool silent) {
        if(result) {
            bool isAuthenticated = false;
            isAuthenticated = PlayGamesPlatform.Instance.IsAuthenticated();

            if(isAuthenticated) {
                // load_data runs first because m_current_user is read below to build the metric.
                load_data();

                if(on_login_complete_event != null)
                    on_login_complete_event();

                // Re-enables automatic sign-in on later launches.
                PlayerPrefs.SetInt(AUTO_SIGN_IN_AVAILABLE_SAVE_KEY, 1);

                var additional_data = new Dictionary<string, string>();
                additional_data.Add("UserId", m_current_user.Id);
                 var additional_json = MiniJsonExtensions.to_json(additional_data);

                var metric_data = new MetricEventData(
                    "Connect",
                    "CyleBex",
                    "Social",
                    "GooglePlayGames",
                    new Dictionary<string, string> {
                        {"AdditionalData", additional_json}
                    });

                Metrics.track_event(metric_data, MetricsLevel.High);
                return;
            }
        }

        PlayerPrefs.SetInt(AUTO_SIGN_IN_AVAILABLE_SAVE_KEY, 0);

        // A failed silent attempt is retried once with UI. A failed interactive attempt raises
        // on_login_failed_event, so the retry cannot loop.
        if(silent) {
            // Failed attempt at silent login
            login(false);
        }else{
            if(on_login_failed_event != null)
                on_login_failed_event();
        }
    }

    /// <summary>
    /// Callback for when friends have been loaded
    /// </summary>
    /// <param name="status">Whether loading succeeded.</param>
    private void on_friends_loaded(bool status){

        // On failure nothing fires, and FriendsLoaded keeps its previous value.
        if(!status)
            return;

        IUserProfile[] users = new IUserProfile[0];

        users = PlayGamesPlatform.Instance.localUser.friends;

        // An empty list still raises on_friends_loaded_event but leaves FriendsLoaded unchanged.
        if(users.Length == 0) {
            if(on_friends_loaded_event != null)
                on_friends_loaded_event();
            return;
        }


        foreach(var user in users) {

            // Existing entries are updated in place, so references held by listeners stay valid.
            // Friends missing from the new list are never removed.
            var friend = m_friends.Find(item => item.Id == user.id);

            if(friend != null) {
                friend.load_user(user, string.Empty);
            }else{
                friend = new GCGooglePlayGamesFriend(user, string.Empty);
                m_friends.Add(friend);
            }

            if(on_friend_loaded_event != null)
                on_friend_loaded_event(friend);


        }

        if(on_friends_loaded_event != null)
            on_friends_loaded_event();

        // Set after on_friends_loaded_event, so its handlers still see the previous value.
        FriendsLoaded = true;

    }

    private void on_application_resume_listener(bool new_session) {
        bool isAuthenticated = false;
        isAuthenticated = PlayGamesPlatform.Instance.IsAuthenticated();

        // Repeated resumes within SECONDS_BETWEEN_DATA_REQUESTS of the last load_data do not
        // reload the user.
        if(isAuthenticated && DateTime.Now >= m_last_data_request.AddSeconds(SECONDS_BETWEEN_DATA_REQUESTS)) {
            load_data();
        }
    }

    /// <summary>
    /// Gets a list of all friends sorted alphabetically by their
    /// user name
    /// </summary>
    /// <returns>The friends sorted by name.</returns>
    public List<GCGooglePlayGamesFriend> get_friends_sorted_by_name() {
        return Friends
            .OrderBy (x => x.UserName)
            .ToList();
    }
}
