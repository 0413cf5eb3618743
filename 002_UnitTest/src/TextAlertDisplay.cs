/*
 * Shows short debug alerts in a tappable text box in the middle of the screen, one at a time, in
 * the order they were queued. The Instance getter finds or creates the host object and calls
 * initialize. initialize enables the system only when QAToolkit reports it is available or the
 * build is a debug build, and then starts display_text_timer_coroutine. display_debug_alert queues
 * a DisplayInfo, and the coroutine dequeues each one and shows it for about five seconds, flashing
 * its colour if asked. OnGUI draws whatever m_current_text holds, and dismiss clears that text to
 * end the current alert early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TextAlertDisplay : MonoBehaviour
{
    /// <summary>
    /// The inverted colour is computed when the alert is queued, so flashing only swaps between two
    /// stored colours.
    /// </summary>
    private struct DisplayInfo 
    {
        public string m_text;
        public bool m_flashing_enabled;
        public Color m_text_color;
        public Color m_inverted_text_color;
        public DisplayInfo(string text, bool flashing_enabled, Color text_color, Color inverted_text_color)
        {
            m_text = text;
            m_flashing_enabled = flashing_enabled;
            m_text_color = text_color;
            m_inverted_text_color = inverted_text_color;
        }
    }

    public static TextAlertDisplay Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject text_alert_object = GameObject.Find("DebugManagerTextAlertDisplay");

                if (text_alert_object == null)
                {
                    text_alert_object = Instantiate(new GameObject("DebugManagerTextAlertDisplay", typeof(TextAlertDisplay)));
                }

                s_instance = text_alert_object.GetComponent<TextAlertDisplay>();
                s_instance.initialize();
                DontDestroyOnLoad(text_alert_object);
            }

            return s_instance;
        }
    }

    /// <summary>
    /// Initializes the system, if it is not available it does not initialize.
    /// </summary>
    private void initialize()
    {
        // When disabled, no style is set up and no coroutine starts, and display_debug_alert drops
        // every alert.
        m_system_enabled = Singleton<QAToolkit>.Instance.IsAvailable;

        m_system_enabled = m_system_enabled || Debug.isDebugBuild;

        if(!m_system_enabled) 
            return;

        // Creates the basic configuration for the GUI display
        m_gui_style.wordWrap = true;
        m_gui_style.fontSize = Mathf.FloorToInt(Math.Max(Screen.height, Screen.width) * FONT_SIZE_PER_PIXEL);
        m_gui_style.alignment = TextAnchor.MiddleCenter;
        m_gui_style.normal.background = make_colored_texture(new Color(0.0f, 0.0f, 0.0f, 0.8f));
        // This later assignment replaces the size computed above, so a screen 1080 pixels high
        // gets 1080 / 30 = 36.
        m_gui_style.fontSize = Screen.height / 30;

        StartCoroutine(display_text_timer_coroutine());
    }

    /// <summary>
    /// Displays the given text for few seconds, flashing if requested and changing its text color if provided.
    /// </summary>
    public void display_debug_alert(string alert_text, bool flashing_enabled = false, Color? text_color = null)
    {
        if(!m_system_enabled)
            return;

        // Without a given colour the alert uses the default red.
        Color actual_color = text_color != null ? text_color.Value : DEFAULT_TEXT_COLOR;
        m_current_text_queue.Enqueue(new DisplayInfo(alert_text, flashing_enabled, actual_color, invert_color(actual_color)));
    }

    /// <summary>
    /// Waits for the requested amount of time before dismissing the alert display. If flashing is requested, it flashes between
    /// the text color and its inverted color.
    /// </summary>
    private IEnumerator display_text_timer_coroutine()
    {
        // Polls the queue every 0.1 s. Time is counted as 0.1 per yield rather than measured, so
        // the 5 s display lasts about 50 waits.
        while(true)
        {
            if(m_current_text_queue.Count > 0)
            {
                float display_time = 0.0f;
                float flashing_time = 0.0f;

                DisplayInfo info = m_current_text_queue.Dequeue();
                m_current_text = info.m_text;
                m_gui_style.normal.textColor = info.m_text_color;
                m_text_rect = new Rect(Vector2.zero, m_gui_style.CalcSize(new GUIContent(m_current_text)));

                // When a tap calls dismiss, m_current_text becomes empty and this loop ends early.
                // An alert queued with empty text ends at once.
                while(display_time < DISPLAY_TIME && !string.IsNullOrEmpty(m_current_text))
                {
                    if(info.m_flashing_enabled == true)
                    {
                        // The colours swap roughly every half second, each time the counter passes
                        // FLASH_TIME.
                        if(flashing_time > FLASH_TIME)
                        {
                            m_color_inverted = !m_color_inverted;
                            m_gui_style.normal.textColor = (m_color_inverted) ? info.m_inverted_text_color : info.m_text_color;
                            flashing_time = 0.0f;
                        }

                        flashing_time += 0.1f;
                    }

                    display_time += 0.1f;
    
                    yield return COROUTINE_YIELD_INSTRUCTION;
                }

                // Also resets the flash state so the next alert starts in its normal colour.
                dismiss();
            }

            yield return COROUTINE_YIELD_INSTRUCTION;
        }
    }

    /// <summary>
    /// Renders the display element if the current text is not empty.
    /// </summary>
    private void OnGUI()
    {
        if(string.IsNullOrEmpty(m_current_text))
            return;

        if(m_gui_style == null)
            return;

        // The box spans the middle 80% of the width and starts at half the screen height. Its
        // height is the text height plus one font size of padding, capped at 20% of the screen.
        Rect group_rect = new Rect(Screen.width / 10, Screen.height / 2, Screen.width * 0.8f, 
            Math.Min(Screen.height * 0.2f, m_text_rect.height + m_gui_style.fontSize));

        if(GUI.Button(group_rect, m_current_text, m_gui_style))
        {
            dismiss();
        }
    }

    private void dismiss()
    {
        m_current_text = string.Empty;
        m_color_inverted = false;
    }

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

    /// <summary>
    /// Inverts the given color by rotating the hue 180 degrees (between 0 and 1).
    /// </summary>
    private Color invert_color(Color color)
    {
        float hue;
        float saturation;
        float brightness;
        Color.RGBToHSV(color, out hue, out saturation, out brightness);

        // Greys have no usable hue, so they fall back to the default colour, and flashing them
        // alternates with red.
        if(hue <= 0.0001f && saturation <= 0.0001f)
            return DEFAULT_TEXT_COLOR;

        // Rotates the hue by half a turn, so red at 0 becomes cyan at 0.5 and green at 1/3 becomes
        // about 0.83.
        hue = (hue > 0.5f) ? (hue - 0.5f) : (hue + 0.5f);

        return Color.HSVToRGB(hue, saturation, brightness);
    }

    private static TextAlertDisplay s_instance = null;

    private readonly Color DEFAULT_TEXT_COLOR = new Color(1.0f, 0.0f, 0.0f);
    /// <summary>
    /// One wait instance is shared by every yield in the coroutine.
    /// </summary>
    private readonly YieldInstruction COROUTINE_YIELD_INSTRUCTION = new WaitForSeconds(0.1f);

    private const float DISPLAY_TIME = 5.0f;
    private const float FLASH_TIME = 0.5f;
    private const float FONT_SIZE_PER_PIXEL = 0.019f;

    private bool m_system_enabled = false;
    private bool m_color_inverted = false;
    private Queue<DisplayInfo> m_current_text_queue = new Queue<DisplayInfo>();

    private GUIStyle m_gui_style = new GUIStyle();
    private string m_current_text = string.Empty;
    private Rect m_text_rect;
}
