using System;
using UnityEngine;

/// <summary>
/// Keeps the last NTP-confirmed UTC date, projects it forward by game time, and persists it in
/// PlayerPrefs.
/// </summary>
public class NetworkTime : MonoBehaviour
{
    private const string LAST_NETWORK_CONNECT_DATE_KEY = "NetworkStateManager::LastNetworkDate";
    private const float REQUERY_SECONDS = 120.0f;

    public static event Action<System.DateTime> on_date_query_success_event;
    public static event Action on_date_query_fail_event;


    public static System.DateTime LastConfirmedDate
    {
        get;
        private set;
    }
    public static float TimeOfLastConfirmedDate
    {
        get;
        private set;
    }
    public static bool IsLoginDateSet
    {
        get;
        private set;
    }
    /**
     * Returns a system.datetime value after projecting the last confirmed date
     */
    public static System.DateTime ProjectedDate
    {
        get
        {
            // test if user has valid time inside
            if (!IsLoginDateSet)
            {
                // user has invalid data, return nothing
                return new System.DateTime();
            }

            // we have valid data, lets return projected data
            System.DateTime datetime = LastConfirmedDate;
            // Projects with Time.time, which counts scaled time and stops while paused. Whole
            // seconds only, so fractions are dropped.
            datetime = datetime.Add(new System.TimeSpan(0, 0, Mathf.FloorToInt(Time.time - TimeOfLastConfirmedDate)));
            return datetime;
        }
    }


    // private section
    /**
     * Initializing properties of the class
     */
    private static bool s_is_initialized = false;
    public static void initialize()
    {
        if (s_is_initialized) { return; }

        // Add listeners
        SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
        SessionManager.OnApplicationPauseEvent += on_application_pause_listener;
        SessionManager.OnApplicationQuitEvent += on_application_quit_listener;
        NetworkStateManager.OnConnectedEvent += on_network_connected_listener;
        NetworkStateManager.on_date_set_event += on_date_set_listener;
        UnityEventManager.Instance.on_unity_update_event += on_unity_update_listener;

        // set last confirmed date to previous save
        long long_time = DateTime.MinValue.ToBinary();
        string saved_date = PlayerPrefs.GetString(LAST_NETWORK_CONNECT_DATE_KEY, long_time.ToString());
        DateTime last_confirmed_date = default(DateTime);

        // make sure the date is parsable from string
        if (long.TryParse(saved_date, out long_time))
        {
            // minor protection against invalid saves.
            try
            {
                // FromBinary throws on out-of-range values; the date then stays default, which
                // equals MinValue.
                last_confirmed_date = DateTime.FromBinary(long_time);
            }
            catch (Exception)
            {
                // saved timestamp was invalid.
            }
        }

        // Sets the baseline only; IsLoginDateSet stays false until a fresh server date arrives.
        LastConfirmedDate = last_confirmed_date;

        // update network date
        update_network_date();

        s_is_initialized = true;
    }
    /**
     * Requests the network state manager to retrieve the actual date
     */
    public static void update_network_date()
    {
        s_query_heartbeat = 0f;

        // if the network is connected, request date from server
        if (NetworkStateManager.isConnected)
        {
            NetworkStateManager.query_network_date();
        }
        // offline and date was never confirmed before
        // send a signal to home menu that it should display warning
        else if (on_date_query_fail_event != null)
        {
            IsLoginDateSet = false;
            on_date_query_fail_event.Invoke();
        }
    }
    /**
     * Called by unity update signal once per frame
     * requests the network time after X number of seconds have passed.
     */
    private static void on_unity_update_listener(float delta_time)
    {
        // While connected but unconfirmed, asks again every 120 seconds of frame time.
        if (NetworkStateManager.isConnected && !IsLoginDateSet)
        {
            if (s_query_heartbeat < REQUERY_SECONDS)
            {
                s_query_heartbeat += delta_time;
            }
            else
            {
                update_network_date();
            }
        }
    }
    private static float s_query_heartbeat = 0;
    private static void on_network_connected_listener(bool is_connected)
    {
        if (is_connected)
        {
            update_network_date();
        }
    }
    /**
     * Resume session listener
     */
    private static void on_application_resume_listener(bool new_session)
    {
        // Time.time does not advance across a background period, so the projection is invalid
        // until re-confirmed.
        IsLoginDateSet = false;
        update_network_date();
    }
    /**
     * Pause session listener
     */
    private static void on_application_pause_listener(bool new_session)
    {
        save_last_confirmed_date();
    }
    /**
     * on application quit listener
     */
    private static void on_application_quit_listener()
    {
        save_last_confirmed_date();
    }
    /**
     * When the date has successfully been set, this function will fire off
     */
    private static void on_date_set_listener(DateTime date)
    {
        // very edge case where automation tries to fetch date from server
        if (Automation.Instance.IsEnabled)
        {
            date = DateTime.UtcNow;
        }

        s_query_heartbeat = 0f;

        // this conditional shouldn't actually happen
        if (LastConfirmedDate >= date)
        {
            IsLoginDateSet = false;
            LastConfirmedDate = date;

            // send a signal to home menu that it should display warning
            if (on_date_query_fail_event != null)
            {
                on_date_query_fail_event.Invoke();
            }
        }
        // date has been confirmed
        else
        {
            LastConfirmedDate = date;
            TimeOfLastConfirmedDate = Time.time;
            
            IsLoginDateSet = true;
            // Saves the projected date; at this moment the projection equals the date just
            // received.
            save_last_confirmed_date();

            // send a success signal
            if (on_date_query_success_event != null)
            {
                on_date_query_success_event.Invoke(LastConfirmedDate);
            }
        }        
    }
    /**
     * If a time has been confirmed, save it to player prefs
     */
    private static void save_last_confirmed_date()
    {
        if (IsLoginDateSet)
        {
            PlayerPrefs.SetString(LAST_NETWORK_CONNECT_DATE_KEY, ProjectedDate.ToBinary().ToString());
        }
    }
}
