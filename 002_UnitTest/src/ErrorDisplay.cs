/*
 * Shows Unity log errors, and optionally warnings, as a tappable panel on screen in debug builds,
 * and appends each accepted message to a log file on device storage. initialize hooks
 * Application.logMessageReceived and, outside the editor, DebugManager.OnLogEvent. Both feed
 * debug_display_error, which filters by the whitelist, writes the file, stores an
 * ErrorDisplayValue and picks which entry is shown. OnGUI draws the current entry with back,
 * forward, dismiss-all and lock controls, and the dismiss helpers and cycle_displayed_text move
 * through the list. Changes to the list or the index go through update_current_display_text, which
 * clamps the index and refreshes the shown text and level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using CyleBex.NativeUtilities;

/// <summary>
/// All error messages that would normally be output to Xcode are also stored in a text file on the
/// device's internal or external storage.
/// </summary>
public class ErrorDisplay : MonoBehaviour
{
    /// <summary>
    /// Returns true when any whitelist entry occurs anywhere in the message as a substring, so one
    /// short entry can suppress many different messages. The matching is case-sensitive.
    /// </summary>
    public bool is_whitelisted(string message)
    {
        foreach(string whitelist_message in m_whitelist)
        {
            if(message.Contains(whitelist_message))
                return true;
        }

        return false;
    }

    /// <summary>
    /// The path is rebuilt on every read, so it follows SaveFileDirectory if the storage permission
    /// changes while the app runs.
    /// </summary>
    public static string SaveFilePath
    {
        get
        {
            return SaveFileDirectory + '/' + SaveFileName;
        }
    }

    /// <summary>
    /// External storage is used only while the write-external-storage permission is granted.
    /// </summary>
    private static string SaveFileDirectory
    {
        get
        {
            if (DeviceUtilities.is_permission_granted(AndroidDangerousPermissions.WRITE_EXTERNAL_STORAGE))
            {
                return DeviceUtilities.get_external_storage_path();
            }
            else
            {
                // default to the internal storage path
                return DeviceUtilities.get_internal_storage_path();
            }
        }
    }
    private static string SaveFileName
    {
        get
        {
            return LOG_FILE_NAME;
        }
    }

    /// <summary>
    /// Finds the scene object named ASSET_FILE_NAME, or instantiates the prefab of that name from
    /// Resources, then keeps it across scene loads. It does not call initialize, so no log capture
    /// starts until initialize is called.
    /// </summary>
    public static ErrorDisplay Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject error_display_object = GameObject.Find(ASSET_FILE_NAME);

                if (error_display_object == null)
                {
                    // The asset is in the project, use it, otherwise use/create the one on the Resources folder.
                    UnityEngine.Object error_display = Resources.Load(ASSET_FILE_NAME);
                    error_display_object = Instantiate(error_display) as GameObject;
                    // Instantiate gives the copy a "(Clone)" suffix, so the object is renamed to
                    // let the exact-name GameObject.Find above locate it on later calls.
                    error_display_object.name = ASSET_FILE_NAME;
                }

                s_instance = error_display_object.GetComponent<ErrorDisplay>();
                DontDestroyOnLoad(error_display_object);
            }

            return s_instance;
        }
    }

    public void initialize()
    {
        m_gui_style.wordWrap = true;
        // The font scales with the longer screen side: on 1920x1080, 1920 * 0.019 = 36.48, which
        // is floored to 36.
        m_gui_style.fontSize = Mathf.FloorToInt(Math.Max(Screen.height, Screen.width) * FONT_SIZE_PER_PIXEL);
        m_gui_style.alignment = TextAnchor.LowerLeft;
        m_gui_style.normal.textColor = m_text_color;

        // Both subscriptions route into debug_display_error, and DebugManager messages are only
        // listened to outside the editor.
        Application.logMessageReceived += handle_log;

        if (!Application.isEditor)
        {
            DebugManager.OnLogEvent += on_debug_log_listener;
        }
        else
        {
            // Turning this off in the editor overrides the serialized setting.
            m_output_to_file = false;//we should limit compilation isues caused by this API.
        }

        // The arrow buttons are one ninth of the width by one twenty-eighth of the height, using
        // integer division, so 1920x1080 gives 213 by 38.
        m_arrow_rect = new Rect(0, 0, Screen.width / 9, Screen.height / 28);

        // The directory is created first because File.AppendAllText does not create missing
        // folders. The header marks the start of each session in the appended file.
        if (m_output_to_file)
        {
            // creates the folder that will contain the log file
            string directory = SaveFileDirectory;
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            string init_message = "//==========================================================================="
                        + "\n" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString()
                        + "\n//===========================================================================\n";

            //if game crashed on iOS, the Output file would be 0 bytes, which make crashlogs provided by apple unrelated with C# code,
            //the current mechanism to track C# error at real time is to write it to disk as the game runs, so later there can be a corelation with 
            //C# code related crash. 

            try
            {
                // Write failures are swallowed so storage problems never stop initialization.
                System.IO.File.AppendAllText(directory + '/' + SaveFileName, init_message);
            }
            catch (System.Exception)
            {
            }
        }
    }

    [SerializeField]
    private Color m_text_color = Color.white;

    /// <summary>
    /// A negative delay makes dismissable_delay_coroutine exit without setting
    /// m_display_dismissable.
    /// </summary>
    [SerializeField]
    private float m_error_dismissable_delay = -1.0f;
    [SerializeField]
    private Color m_error_background_color = new Color(1.0f, 0.0f, 0.0f, 0.78f);

    [SerializeField]
    private float m_warning_dismissable_delay = 1.0f;
    [SerializeField]
    private Color m_warning_background_color = new Color(1.0f, 0.686f, 0.0f, 0.78f);

    /// <summary>
    /// Substrings checked by is_whitelisted. Matching messages are neither written to the file nor
    /// shown.
    /// </summary>
    [SerializeField]
    private string[] m_whitelist;
    [SerializeField]
    private bool m_output_to_file = true;
    [SerializeField]
    private bool m_pause_editor_on_error = false;
    [SerializeField]
    private bool m_show_warnings = false;
    [SerializeField]
    private bool m_pause_editor_on_warning = false;

    /// <summary>
    /// Holds the level of the entry currently shown, as set by update_current_display_text, and is
    /// LogNone when the list is empty. It picks the background colour, the dismiss delay and
    /// whether the editor pauses.
    /// </summary>
    private LogLevel m_error_log_level = LogLevel.LogNone;

    private GUIStyle m_gui_style = new GUIStyle();

    private Texture2D m_warning_background = null;
    private Texture2D m_error_background = null;

    private Vector2 m_scrollview_current_position = Vector2.zero;

    /// <summary>
    /// Content size of m_current_text. It serves both as the scroll view's content rect and as the
    /// rect of the clickable text button.
    /// </summary>
    private Rect m_text_rect;

    private List<ErrorDisplayValue> m_text_strings = new List<ErrorDisplayValue>();
    private struct ErrorDisplayValue
    { 
        public string Text;
        public LogLevel Level;

        public ErrorDisplayValue(string text, LogLevel level)
        {
            Text = text;
            Level = level;
        }
    }
    private string m_current_text = string.Empty;

    private bool m_display_dismissable = false;

    private GUISkin m_scrollview_gui_skin = null;
    /// <summary>
    /// Thumb thickness, set on the first call to get_scrollview_gui_skin and then added to the
    /// panel height in OnGUI.
    /// </summary>
    private float m_scrollbar_size = 0.0f;

    private int m_current_text_index = 0;
    /// <summary>
    /// When true, new messages are appended without moving the view away from the entry being read.
    /// The Locked/Unlocked toggle in OnGUI sets it.
    /// </summary>
    private bool m_index_locked = false;

    private Rect m_arrow_rect;
    private GUIStyle m_arrow_style = null;

    private static ErrorDisplay s_instance = null;

    /// <summary>
    /// Drops LogNone and LogDebug, and drops LogWarning unless m_show_warnings is set. Every other
    /// level, including LogVerbose, is passed on.
    /// </summary>
    private void on_debug_log_listener(LogLevel log_level, string message)
    {
        if (log_level == LogLevel.LogNone || log_level == LogLevel.LogDebug)
        {
            return;
        }
        else if(log_level == LogLevel.LogWarning && !m_show_warnings)
        {
            return;
        }

        debug_display_error(log_level, message);
    }

    /// <summary>
    /// Plain Log messages are ignored, and warnings only pass when m_show_warnings is set. Errors,
    /// exceptions and asserts are shown with Unity's stack trace appended after a blank line.
    /// </summary>
    private void handle_log(string message, string stack_trace, LogType log_type)
    {
        if(log_type == LogType.Log)
            return;
        else if(log_type == LogType.Warning && !m_show_warnings)
            return;
        
        debug_display_error(log_type, message + "\n\n" + stack_trace);
    }

    /// <summary>
    /// Writes the error to the display and possibly the save file, depending on whether m_output_to_file is true.
    /// </summary>
    private void debug_display_error(LogType log_type, string error_message)
    {
        // Maps Unity log types onto LogLevel. Any type not listed keeps the LogError default.
        LogLevel log_level = LogLevel.LogError;

        switch(log_type)
        {
        case LogType.Error:
        case LogType.Exception:
        case LogType.Assert:
            log_level = LogLevel.LogError;
            break;
        case LogType.Warning:
            log_level = LogLevel.LogWarning;
            break;
        case LogType.Log:
            log_level = LogLevel.LogVerbose;
            break;
        }

        debug_display_error(log_level, error_message);
    }

    /// <summary>
    /// The order matters: the whitelist is checked first, then the file is written in every build,
    /// and only debug builds go on to add the entry to the display.
    /// </summary>
    private void debug_display_error(LogLevel log_level, string error_message)
    {
        if(!Application.isPlaying || log_level == LogLevel.LogNone)
            return;

        if (is_whitelisted(error_message))
            return;


        if (m_output_to_file)
        {
            const string message_seperator = "\n\n//========================================\n\n";
            try
            {
                System.IO.File.AppendAllText(SaveFileDirectory + '/' + SaveFileName, error_message + message_seperator);
            }
            catch (System.Exception)
            {
            }
        }

        // Release builds stop here, so file logging continues without any display on screen.
        if (!Debug.isDebugBuild)
            return;
        

        m_text_strings.Add(new ErrorDisplayValue(error_message, log_level));

        // When unlocked, the view jumps to the newest entry, so the fourth message gives index 3.
        // When locked, the index stays put unless this is the first entry.
        if (!m_index_locked)
        {
            m_current_text_index = (m_text_strings.Count - 1);
        }
        else if(m_text_strings.Count == 1)
        {
            m_current_text_index = 0;
        }

        update_current_display_text();

        // Each new message makes the panel non-dismissable until the coroutine's delay passes. The
        // delay comes from the level of the entry now displayed, which update_current_display_text
        // has just set.
        m_display_dismissable = false;

        StartCoroutine(dismissable_delay_coroutine((m_error_log_level == LogLevel.LogError) ? m_error_dismissable_delay : m_warning_dismissable_delay));

        // Debug.Break pauses the editor player. The warning case requires the editor, while the
        // error case only checks m_pause_editor_on_error.
        if ((Application.isEditor && (m_error_log_level == LogLevel.LogWarning && m_pause_editor_on_warning)) ||
            (m_error_log_level == LogLevel.LogError && m_pause_editor_on_error))
        {
            Debug.Break();
        }
    }

    /// <summary>
    /// Draws nothing in release builds or when no entry is shown.
    /// </summary>
    private void OnGUI()
    {
        if(!Debug.isDebugBuild)
            return;

        if(string.IsNullOrEmpty(m_current_text))
            return;

        if(m_gui_style == null)
            return;

        if(m_arrow_style == null)
        {
            m_arrow_style = new GUIStyle(GUI.skin.button);
            m_arrow_style.fontSize = m_gui_style.fontSize;
        }

        // The background textures are built on first use and cached, one per colour.
        m_gui_style.normal.background = (m_error_log_level == LogLevel.LogError) ? get_error_background() : get_warning_background();

        GUISkin previous_skin = GUI.skin;
        // Fetching the skin before any heights are computed also sets m_scrollbar_size on the
        // first frame. The previous skin is restored at the end.
        GUI.skin = get_scrollview_gui_skin();

        float banner_height = 0.0f;
        // A top ad banner is treated as 512x80 scaled to the screen width, so a screen 1080 wide
        // gives 80 / 512 * 1080 = 168.75 pixels.
        if (AdSystem.BannerVisible && AdSystem.BannerPosition == AdSystemBannerPosition.Top)
        {
            banner_height = (BANNER_HEIGHT / BANNER_WIDTH) * Screen.width;
        }

        // The panel height is the text height, capped at a third of the screen with integer
        // division, plus room for the scrollbar. The panel sits at the bottom edge, raised by any
        // banner height.
        float total_text_height = Math.Min(Screen.height / 3, m_text_rect.height) + m_scrollbar_size;

        Rect group_rect = new Rect(0.0f, Screen.height - banner_height - total_text_height, Screen.width, total_text_height);

        Rect arrow_rect = m_arrow_rect;
        arrow_rect.y = Screen.height - banner_height - total_text_height - arrow_rect.height;

        string arrow_string;

        // At either end of the list the button is disabled and its label empty. Otherwise each
        // label counts the entries lying that way, so index 2 of 5 entries shows "2 <--" and "-->
        // 2".
        if(m_text_strings.Count <= 1 || m_current_text_index == 0)
        {
            GUI.enabled = false;
            arrow_string = string.Empty;
        }
        else
        {
            arrow_string = m_current_text_index.ToString();
        }

        if(GUI.Button(arrow_rect, arrow_string + " <--", m_arrow_style))
        {
            cycle_displayed_text(-1);
        }

        GUI.enabled = true;

        arrow_rect.x = Screen.width - arrow_rect.width;

        if(m_text_strings.Count <= 1 || m_current_text_index == (m_text_strings.Count - 1))
        {
            GUI.enabled = false;
            arrow_string = string.Empty;
        }
        else
        {
            arrow_string = (m_text_strings.Count - 1 - m_current_text_index).ToString();
        }

        if(GUI.Button(arrow_rect, "--> " + arrow_string, m_arrow_style))
        {
            cycle_displayed_text(1);
        }

        GUI.enabled = true;

        // Dismiss-all is only clickable once the dismissable delay has elapsed.
        GUI.enabled = m_display_dismissable;

        arrow_rect.x = Screen.width * 0.75f - arrow_rect.width;

        if(GUI.Button(arrow_rect, "X", m_arrow_style))
        {
            dismiss_all_tapped();
        }

        GUI.enabled = true;

        arrow_rect.x = Screen.width * 0.25f;
        arrow_rect.width += (arrow_rect.width / 2);
        // The lock toggle sits at a quarter of the width and is half again as wide as the arrows.
        m_index_locked = GUI.Toggle(arrow_rect, m_index_locked, m_index_locked ? "Locked" : "Unlocked", m_arrow_style);

        m_scrollview_current_position = GUI.BeginScrollView(group_rect, m_scrollview_current_position, m_text_rect);

        // Tapping the text dismisses only the entry shown, and dismiss_tapped ignores the tap
        // until the delay has passed.
        if(GUI.Button(m_text_rect, m_current_text, m_gui_style))
        {
            dismiss_tapped();
        }

        GUI.EndScrollView();

        GUI.skin = previous_skin;
    }

    private Texture2D get_warning_background()
    {
        if(m_warning_background == null)
        {
            m_warning_background = make_colored_texture(m_warning_background_color);
        }

        return m_warning_background;
    }

    private Texture2D get_error_background()
    {
        if(m_error_background == null)
        {
            m_error_background = make_colored_texture(m_error_background_color);
        }

        return m_error_background;
    }

    /// <summary>
    /// The skin is built once. It sizes the scrollbar thumbs to 5% of the shorter screen side, so
    /// 1920x1080 gives min(96, 54) = 54 pixels, and gives them plain white textures.
    /// </summary>
    private GUISkin get_scrollview_gui_skin()
    {
        if(m_scrollview_gui_skin == null)
        {
            m_scrollbar_size = Math.Min(Screen.width * 0.05f, Screen.height * 0.05f);

            GUIStyle vertical_style = GUI.skin.verticalScrollbarThumb;
            vertical_style.fixedWidth = m_scrollbar_size;
            vertical_style.normal.background = make_colored_texture(Color.white);

            GUIStyle horizontal_style = GUI.skin.horizontalScrollbarThumb;
            horizontal_style.fixedHeight = m_scrollbar_size;
            horizontal_style.normal.background = make_colored_texture(Color.white);

            m_scrollview_gui_skin = GUI.skin;
            m_scrollview_gui_skin.verticalScrollbar.fixedWidth = m_scrollbar_size;
            m_scrollview_gui_skin.horizontalScrollbar.fixedHeight = m_scrollbar_size;
            m_scrollview_gui_skin.verticalScrollbarThumb = vertical_style;
            m_scrollview_gui_skin.horizontalScrollbarThumb = horizontal_style;
        }

        return m_scrollview_gui_skin;
    }

    /// <summary>
    /// Builds a 2x2 texture of a single colour, which the GUIStyle stretches to fill its
    /// background.
    /// </summary>
    private Texture2D make_colored_texture(Color color)
    {
        Color[] pixel_group = new Color[4];
        for (int i = 0; i < pixel_group.Length; i++)
        {
            pixel_group[i] = color;
        }

        Texture2D texture = new Texture2D(2, 2);
        texture.SetPixels(pixel_group);
        texture.Apply();

        return texture;
    }

    private IEnumerator dismissable_delay_coroutine(float seconds)
    {
        if(seconds < 0.0f)
            yield break;

        yield return new WaitForSeconds(seconds);

        m_display_dismissable = true;
    }

    private void dismiss_tapped()
    {
        if(!m_display_dismissable)
            return;

        // Removing the last entry leaves the index at Count - 1 = -1 on an empty list.
        // update_current_display_text then clamps it back to 0 and clears the text.
        m_text_strings.RemoveAt(m_current_text_index);

        m_current_text_index = Math.Min(m_current_text_index, m_text_strings.Count - 1);

        update_current_display_text();

        m_scrollview_current_position = Vector2.zero;
    }

    private void dismiss_all_tapped()
    {
        if(!m_display_dismissable)
            return;

        m_text_strings.Clear();
        m_current_text_index = 0;

        update_current_display_text();

        m_scrollview_current_position = Vector2.zero;
    }

    /// <summary>
    /// Shifts the index by -1 or +1 and clamps it to the list bounds, so presses at either end have
    /// no effect.
    /// </summary>
    private void cycle_displayed_text(int index_shift)
    {
        m_current_text_index += index_shift;

        m_current_text_index = Math.Max(0, Math.Min(m_current_text_index, m_text_strings.Count - 1));

        update_current_display_text();
    }

    private void update_current_display_text()
    {
        // Clamping here keeps the index valid for every caller. An empty list clears the text,
        // which makes OnGUI draw nothing.
        m_current_text_index = Math.Max(0, Math.Min(m_current_text_index, m_text_strings.Count - 1));

        if(m_text_strings.Count == 0)
        {
            m_current_text = string.Empty;
            m_error_log_level = LogLevel.LogNone;
        }
        else
        {
            m_current_text = m_text_strings[m_current_text_index].Text;
            m_error_log_level = m_text_strings[m_current_text_index].Level;
            m_text_rect = new Rect(Vector2.zero, m_gui_style.CalcSize(new GUIContent(m_current_text)));
        }
    }

    /// <summary>
    /// Used both as the scene object name that Instance searches for and as the Resources path of
    /// the prefab.
    /// </summary>
    public const string ASSET_FILE_NAME = "DebugManagerErrorDisplay";
    public const string ASSET_DIRECTORY_PATH = "Assets/Resources/";
    public const string ASSET_FILE_PATH = "Assets/Resources/DebugManagerErrorDisplay.prefab";
    public const string LOG_FILE_NAME = "GCErrorDisplay_Log.txt";
    private const string DISMISSABLE_DELAY_COROUTINE_NAME = "ErrorDisplayDismissable";
    /// <summary>
    /// Reference banner size. Only the ratio is used, to scale the banner height to the screen
    /// width.
    /// </summary>
    private const float BANNER_HEIGHT = 80.0f;
    private const float BANNER_WIDTH = 512.0f;
    private const float FONT_SIZE_PER_PIXEL = 0.019f;
}
