/*
 * Shows offer-wall points earned from one incentive source and lets the player collect them. It
 * can also offer a video with a cooldown. The incentive type comes from the show arguments or from
 * IncentivizeManager's last type, and refresh rebuilds every display from the points stored for
 * that type. The video cooldown's end time is stored through SaveSystem, so it survives restarts.
 * A completed video grants a small random premium reward.
 */
using System;
using UnityEngine;

public class PopupRewardVault : PopupBase
{
    #region Static Interface

    public static bool IsIncentAvailable
    {
        // The video is offered only when level is at least 5, the cooldown has passed, no Tapjoy
        // points or Tapjoy alerts are pending, and a video is available.
        get
        {
            if (PlayerManager.Level < 5)
            {
                return false;
            }

            if (Main.CurrentTime < TimeIncentAvailable)
            {
                return false;
            }
            else if (IncentivizeManager.has_points(IncentType.Tapjoy))
            {
                return false;
            }
            else if (AlertManager.is_active(AlertType.TapjoyIncent))
            {
                return false;
            }
            else if (AlertManager.is_active(AlertType.TapjoyPoints))
            {
                return false;
            }

            return IncentivizeManager.IsVideoAvailable;
        }
    }

    public static IncentType Pending
    {
        get { return s_pending; }
        set { s_pending = value; }
    }

    public static double TimeIncentAvailable
    {
        get { return SaveSystem.get_double(SAVE_KEY_TIME_INCENT_AVAILABLE); }
        private set { SaveSystem.set_double(SAVE_KEY_TIME_INCENT_AVAILABLE, value); }
    }

    /// <summary>
    /// Save key that persists TimeIncentAvailable.
    /// </summary>
    private const string SAVE_KEY_TIME_INCENT_AVAILABLE = "PopupRewardVault::TimeIncentAvailable";
    private static IncentType s_pending = IncentType.Invalid;

    public static bool show_if_pending(UISource source)
    {
        // Invalid means nothing is queued. Otherwise the queued type is shown and cleared.
        if (Pending == IncentType.Invalid)
        {
            return false;
        }

        PopupManager.show<PopupRewardVault>(Pending, source);
        Pending = IncentType.Invalid;
        return true;
    }

    #endregion

    [SerializeField]
    private Transform m_flyoff_origin;

    [SerializeField]
    private GameObject m_display_tapjoy;

    [SerializeField]
    private GameObject m_display_ironsource;

    [SerializeField]
    private GameObject[] m_display_rewards_earned;

    [SerializeField]
    private GameObject[] m_display_no_rewards;

    [SerializeField]
    private UIButton[] m_button_collect;

    [SerializeField]
    private UIButton[] m_button_video;

    [SerializeField]
    private UILabel[] m_label_reward;

    private double m_points;
    private IncentType m_incent_type = IncentType.Invalid;

    #region Event Listeners

    public void on_collect_click()
    {
        // Tapjoy points fly off as crate keys, and any other source flies off as premium
        // currency.
        var flyoff_currency = m_incent_type == IncentType.Tapjoy ? CurrencyType.CrateKey : CurrencyType.Premium;
        var duration = FlyoffManager.show_currency_flyoffs(this, flyoff_currency, m_points, 0.0f, m_flyoff_origin, false);

        if (m_incent_type == IncentType.Tapjoy)
        {
            // Points are applied with the currency source matching the incentive type, and collect
            // is disabled until the refresh after the flyoffs.
            IncentivizeManager.apply_offer_wall_points(CurrencySource.Tapjoy);
        }
        else
        {
            IncentivizeManager.apply_offer_wall_points(CurrencySource.IronSource);
        }

        UIHelper.set_available(m_button_collect, false);
        wait_to_refresh(duration);
    }

    public override void on_watch_video_click()
    {
        base.on_watch_video_click();
        // Starts the cooldown by storing the current time plus 4 * 3600 = 14400 as the next
        // allowed time.
        TimeIncentAvailable = Main.CurrentTime + 4 * 3600;
    }

    public override bool on_incent_complete(int points = 0)
    {
        // Zero or negative points still report success but grant nothing.
        if (points <= 0)
        {
            return true;
        }

        // Unity's integer Random.Range excludes the upper bound, so the reward is 3 or 4 premium.
        var amount = UnityEngine.Random.Range(3, 5);
        var reward = new RewardCurrency(CurrencyType.Premium, amount, RewardSource.VideoRewardVault, TierType.Bronze);
        PopupManager.handle_reward(reward, true, UISource.PopupRewardVaultIncentComplete);
        return true;
    }

    #endregion

    public override void refresh()
    {
        base.refresh();

        m_points = IncentivizeManager.get_points(m_incent_type);

        NGUITools.SetActive(m_display_tapjoy, m_incent_type == IncentType.Tapjoy);
        NGUITools.SetActive(m_display_ironsource, m_incent_type == IncentType.IronSource);
        NGUITools.SetActive(m_display_rewards_earned, m_points > 0);
        // Earned and no-reward displays follow the point count, and collect is available only when
        // points are above zero.
        NGUITools.SetActive(m_display_no_rewards, m_points == 0);
        NGUITools.SetActive(m_button_video, IsIncentAvailable);
        UIHelper.set_value(m_label_reward, m_points);
        UIHelper.set_available(m_button_collect, m_points > 0);
    }

    #region HELPERS

    public override void show(params object[] args)
    {
        // Two or more arguments take the type from them. Otherwise the manager's last type is
        // used, and if that is Invalid nothing is shown.
        if (args.Length > 1)
        {
            invoke_show(ZooHelper.get_enum<IncentType>(args, IncentType.Invalid), args);
        }
        else if (IncentivizeManager.LastIncentType != IncentType.Invalid)
        {
            invoke_show(IncentivizeManager.LastIncentType, args);
        }
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        // When opened from the HUD Tapjoy button with a video available, the popup closes and
        // starts the video directly.
        if (IsIncentAvailable && ShowSource == UISource.HUDBottomButtonTapjoy)
        {
            dismiss(ShowSource);
            on_watch_video_click();
            return;
        }
        else if (m_incent_type != default(IncentType) && m_incent_type != IncentType.Tapjoy)
        {
            dismiss(UISource.InvalidState);
        }

        refresh();
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        // Clears any queued type so show_if_pending does not reopen this popup.
        Pending = IncentType.Invalid;
    }

    private void invoke_show(IncentType incent_type, params object[] args)
    {
        m_incent_type = incent_type;
        base.show(args);
    }

    #endregion
}
