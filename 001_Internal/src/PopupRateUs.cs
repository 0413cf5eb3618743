/*
 * Rate-us prompt with three buttons: decline, feedback and rate. Each raises its own static event
 * so outside listeners can react.
 */
using System;
using UnityEngine;

public class PopupRateUs : PopupBase
{
    [SerializeField]
    private string m_feedback_email;

    /// <summary>
    /// Each event is raised after the popup's own handling of the click, and only when something
    /// has subscribed.
    /// </summary>
    public static event Action on_popup_rate_us_decline_event, on_popup_rate_us_feedback_event, on_popup_rate_us_rate_event;

    #region Event Listeners

    public void on_decline_click()
    {
        dismiss(UISource.PopupRateUsButtonDecline);

        if (on_popup_rate_us_decline_event != null)
        {
            on_popup_rate_us_decline_event();
        }
    }

    public void on_feedback_click()
    {
        // When the in-game feedback screen is available, the popup closes and opens it. Otherwise
        // the popup stays open and m_feedback_email is passed to open_url.
        if (ScreenSendFeedback.IsAvailable)
        {
            dismiss(UISource.PopupRateUsButtonFeedback);
            ScreenManager.show<ScreenSendFeedback>(UISource.PopupRateUsButtonFeedback);
        }
        else
        {
            UIManager.open_url(m_feedback_email);
        }

        // Raised on both feedback paths.
        if (on_popup_rate_us_feedback_event != null)
        {
            on_popup_rate_us_feedback_event();
        }
    }

    public void on_rate_us_click()
    {
        dismiss(UISource.PopupRateUsButtonRateUs);

        if (on_popup_rate_us_rate_event != null)
        {
            on_popup_rate_us_rate_event();
        }

        // Opened after the dismiss and the rate event.
        UIManager.open_url(Main.WebAddressMarket);
    }

    #endregion
}
