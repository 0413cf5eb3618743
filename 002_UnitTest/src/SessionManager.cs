using System;
using UnityEngine;

/// <summary>
/// Raises pause, resume and quit events, counts sessions, and accumulates total unscaled play time
/// in PlayerPrefs.
/// </summary>
public class SessionManager : MonoBehaviour
{
    private static bool s_start_new_session_on_next_resume = true;
    private static bool s_is_elasped_time_loaded = false;

    private const string SESSION_OBJECT_NAME = "SessionManager";
    private const string SESSION_NUMBER_SAVE_KEY = "Sessions:num_played";
    private const string TOTAL_ELAPSED_GAME_TIME_SAVE_KEY = "SessionManager.GameTime.Elapsed";

    private static float s_total_seconds_in_game = 0;
    
    public static float TotalSecondsInGame
    {
        get
        {
            // Reading before the first Update still returns the saved total.
            if (!s_is_elasped_time_loaded)
                Instance.load();
            return s_total_seconds_in_game;
        }
        private set
        {
            s_total_seconds_in_game = value;
        }
    }

    /// <summary>
    /// Called when the application is pauses or unpauses.
    /// </summary>
    public static event Action<bool> OnApplicationPauseEvent
    {
        add
        {
            Instance.on_application_pause_event += value;
        }
        remove
        {
            // Unlike the other managers, removing a handler creates the instance if it is missing.
            Instance.on_application_pause_event -= value;
        }
    }

    /// <summary>
    /// Called when an application resumes.
    /// </summary>
    public static event Action<bool> OnApplicationResumeEvent
    {
        add
        {
            Instance.on_application_resume_event += value;
        }
        remove
        {
            Instance.on_application_resume_event -= value;
        }
    }

    /// <summary>
    /// Called when an application is about to quit.
    /// </summary>
    public static event Action OnApplicationQuitEvent
    {
        add
        {
            Instance.on_application_quit_event += value;
        }
        remove
        {
            Instance.on_application_quit_event -= value;
        }
    }

    public static void set_start_new_session_on_resume(bool new_session_on_resume)
    {
        s_start_new_session_on_next_resume = new_session_on_resume;
    }

    private static SessionManager s_instance;

    private event Action<bool> on_application_pause_event;
    private event Action<bool> on_application_resume_event;
    private event Action on_application_quit_event;

    private static SessionManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject session_object = GameObject.Find(SESSION_OBJECT_NAME);
                if (session_object == null)
                {
                    session_object = new GameObject(SESSION_OBJECT_NAME);
                }
                
                s_instance = session_object.GetComponent<SessionManager>();
                if (s_instance == null)
                {
                    s_instance = session_object.AddComponent<SessionManager>();
                }
                // Loading here and incrementing the session count happen on first access of any
                // static member that touches Instance, even a plain subscription.
                s_instance.load();

                // This must be done before the first update loop (before any forced iapg requests).
                increment_session_played();

                DontDestroyOnLoad(session_object);
            }

            return s_instance;
        }
    }

    private void Start()
    {
        if (s_instance != null && s_instance != this)
        {
            Destroy(this);
        }
    }

    void OnApplicationPause(bool paused)
    {
        // The total is saved on both pause and resume.
        save();

        if (paused)
        {
            if (on_application_pause_event != null)
            {
                on_application_pause_event(s_start_new_session_on_next_resume);
            }
        }
        else
        {
            // The flag is consumed: after one resume it resets to true, so a skip set by
            // set_start_new_session_on_resume lasts for one resume only.
            bool new_session = s_start_new_session_on_next_resume;
            s_start_new_session_on_next_resume = true;

            // Don't count a new session when in a call as the app is actually still running in the background
            // If we're counting all resumes as unique sessions start it here
            // If we are there for starting a new session only on certain events we just do one short session here so we don't need to count this as a new session at all
            if (new_session)
            {
                increment_session_played();
            }

            if (on_application_resume_event != null)
            {
                on_application_resume_event(new_session);
            }
        }
    }

    void OnApplicationQuit()
    {
        save();

        if (on_application_quit_event != null)
        {
            on_application_quit_event();
        }
    }

    void Update()
    {
        if (!s_is_elasped_time_loaded)
            load();
        // Unscaled time keeps counting while the game's timeScale is 0.
        TotalSecondsInGame += Time.unscaledDeltaTime;
    }

    private void load()
    {
        if (s_is_elasped_time_loaded)
            return;

        TotalSecondsInGame = PlayerPrefs.GetFloat(TOTAL_ELAPSED_GAME_TIME_SAVE_KEY, 0f);
        s_is_elasped_time_loaded = true;
    }

    private void save()
    {
        PlayerPrefs.SetFloat(TOTAL_ELAPSED_GAME_TIME_SAVE_KEY, TotalSecondsInGame);
    }

    public static int get_num_sessions_played()
    {
        // Accessing Instance already increments once, so this branch only runs if the stored count
        // was not positive after that.
        if (Instance.m_num_sessions <= 0)
        {
            // normally this will be saved per session start via OnApplicationResume(),
            // but in case SessionManager is never accessed prior to asking how many sessions have been played,
            // perform the increment on request instead.
            increment_session_played();
        }

        return Instance.m_num_sessions;
    }

    private static void increment_session_played()
    {
        // Re-reads the stored count each time, so the saved value stays the source of truth.
        Instance.m_num_sessions = PlayerPrefs.GetInt(SESSION_NUMBER_SAVE_KEY, 0);
        Instance.m_num_sessions += 1;   // this session is the next number
        PlayerPrefs.SetInt(SESSION_NUMBER_SAVE_KEY, Instance.m_num_sessions);
    }

    private int m_num_sessions;
}
