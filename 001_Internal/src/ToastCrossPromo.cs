/*
 * Shows a cross-promotion toast to players at level 9 or above once a promotion is ready. The
 * first relevance check with no stored dismissal time only stamps the time. A click opens a
 * no-internet popup when offline, or otherwise redirects to the promoted target unless gameplay
 * automation is active. A click or an expired countdown records an impression and stamps the
 * dismissal time.
 */
using UnityEngine;

public class ToastCrossPromo : ToastBase
{
    public const string PLACEMENT = "toast";

    const string SAVE_KEY_TIME_DISMISSED = "ToastCrossPromo::TimeDismissed";
    const int LEVEL_REQUIREMENT = 9;
    /// <summary>
    /// Forces the toast in debug builds only and is cleared on every dismissal.
    /// </summary>
    static bool s_debug_force_display = false;

    [SerializeField] WidgetIcon2D m_widget_icon_2D;

    protected override string SaveKeyTimeDismissed { get { return SAVE_KEY_TIME_DISMISSED; } }
    
    public override void on_click()
    {
        base.on_click();
        
        if (!NetworkStateManager.isConnected)
        {
            PopupManager.show<PopupNoInternet>(UISource.ToastCrossPromo);
        }
        else if (!GameplayAutomation.IsActive)
        {
            // During gameplay automation no redirect happens, but the impression is still counted
            // below.
            CrossPromo.redirect_to_target_url(PLACEMENT);
        }
        
        // Runs after either branch, so an offline click also counts an impression.
        refresh_initial_toast_state();
    }
    
    public override bool is_relevant()
    {
        if (m_remaining_wait > 0)
        {
            return true;
        }
        
        if (PlayerManager.Level < LEVEL_REQUIREMENT)
        {
            return false;
        }

        if (DebugManager.IsDebugBuild && s_debug_force_display)
        {
            return true;
        }
        
        // When the dismissal time is 0, it is set to now and the toast is skipped on this check,
        // so the first check never shows it.
        if (TimeDismissed == 0)
        {
            TimeDismissed = Main.CurrentTime;
            return false;
        }
        
        return CrossPromo.IsCrossPromotionReady;
    }
    
    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        s_debug_force_display = false;
    }
    
    protected override void on_show_start()
    {
        base.on_show_start();

        Texture texture = null;
        // The texture stays null if nothing was downloaded for this placement.
        CrossPromo.DownloadedTextures.TryGetValue(PLACEMENT, out texture);
        m_widget_icon_2D.set_texture(texture);
    }
    
    protected override void on_wait()
    {
        // Counts an impression when the countdown reaches zero, since on_wait also runs after the
        // final tick.
        if (m_remaining_wait <= 0)
        {
            refresh_initial_toast_state();
        }
    }
    
    void refresh_initial_toast_state()
    {
        TimeDismissed = Main.CurrentTime;
        CrossPromo.increase_campaign_impression_count(1);
        m_remaining_wait = 0.0f;
    }
}
