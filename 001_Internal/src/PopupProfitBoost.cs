/*
 * Shows the profit boost for the active lineage and lets the player start it with currency, a
 * token or a watched video, and opens the upgrades popup. refresh reads the manager state to
 * choose which activate button, sub displays, tier outline and timer labels are visible, and fills
 * every label; it runs on show start, when a timer completes and after a purchase. Activation sets
 * m_is_flyoff_delay above zero, which makes refresh start ux_coroutine to play a duration flyoff
 * and, past a player level check, to open the upgrades popup once per lineage. The static
 * IsPending flag lets a video reward reopen this popup later through show_if_pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupProfitBoost : PopupBase
{       
    #region Const
    /// <summary>
    /// Save key behind IsAlertSuppressed; once opening the upgrades sets it, the stored flag keeps
    /// the upgrades alert hidden on later refreshes.
    /// </summary>
    private const string SAVE_KEY_ALERT_SUPRESSED = "PopupProfitBoost::AlertSupressed";
    #endregion

    #region Serialized
    [SerializeField]
    private WidgetCurrency m_widget_currency;
    [SerializeField]
    private WidgetStarRarity m_widget_star_rarity;
    [SerializeField]
    private Transform m_flyoff_origin;
    [SerializeField]
    private UIButton m_button_purchase;
    [SerializeField]
    private UIButton m_button_video;
    [SerializeField]
    private UILabel m_label_active;
    [SerializeField]
    private UILabel m_label_actived;
    [SerializeField]
    private UILabel m_label_activate_price;
    [SerializeField]
    private UILabel m_label_duration;
    [SerializeField]
    private UILabel m_label_inactive;
    [SerializeField]
    private UILabel m_label_timer_profit_boost;
    [SerializeField]
    private UILabel m_label_timer_reset;
    [SerializeField]
    private UILabel m_label_title;
    [SerializeField]
    private GameObject m_display_active;
    [SerializeField]
    private GameObject m_display_actived;
    [SerializeField]
    private GameObject m_display_inactive;
    [SerializeField]
    private GameObject m_display_upgrades;
    [SerializeField]
    private GameObject m_display_upgrades_alert;
    [SerializeField]
    private GameObject[] m_display_none;
    [SerializeField]
    private GameObject[] m_display_bronze;
    [SerializeField]
    private GameObject[] m_display_silver;
    [SerializeField]
    private GameObject[] m_display_gold;
    [SerializeField]
    private GameObject[] m_display_platinum;
    [SerializeField]
    private UILabel[] m_label_multiplier;
    #endregion

    #region Member
    /// <summary>
    /// Seconds to wait before the flyoff; any value above zero makes refresh start ux_coroutine. It
    /// is 0.1 after a currency purchase and 1.25 after a video reward, drops to 0 once the
    /// coroutine has waited, and goes to -1 on dismiss.
    /// </summary>
    private float m_is_flyoff_delay = -1f;
    /// <summary>
    /// Per-lineage record of whether ux_coroutine has already opened the upgrades popup; it is
    /// built on first use with every LineageType set to false.
    /// </summary>
    private Dictionary<LineageType, bool> m_is_redirected;
    /// <summary>
    /// Handle of the running ux_coroutine; it is stopped at the start of each refresh and cleared
    /// when the coroutine ends or all coroutines stop.
    /// </summary>
    private Coroutine m_coroutine_ux;
    #endregion

    #region Properties
    /// <summary>
    /// Static, so it does not depend on a popup instance. A video reward sets it, show_if_pending
    /// consumes it, and dismissing this popup clears it.
    /// </summary>
    public static bool IsPending { get; set; }
    /// <summary>
    /// Returns whichever activate button is active, checking the purchase button first, or null
    /// when neither is active.
    /// </summary>
    public Transform TransformButtonActivate
    {
        get
        {
            if (ZooHelper.is_active(m_button_purchase, false)) {
                return m_button_purchase.transform;
            }
            if (ZooHelper.is_active(m_button_video, false)) {
                return m_button_video.transform;
            }
            return null;

        }
    }
    public bool IsAlertSuppressed { get { return SaveSystem.get_bool(SAVE_KEY_ALERT_SUPRESSED); } private set { SaveSystem.set_bool(SAVE_KEY_ALERT_SUPRESSED, value); } }
    #endregion

    #region Show
    /// <summary>
    /// Shows this popup and clears the flag only when IsPending is set; the return value tells
    /// whether the popup was shown.
    /// </summary>
    public static bool show_if_pending(UISource source)
    {
        if (!IsPending)
        {
            return false;
        }
        PopupManager.show<PopupProfitBoost>(source);
        IsPending = false;
        return true;
    }
    #endregion

    #region Button Click Events
    public void on_purchase_click()
    {
        CurrencyDelta activate_price = ProfitBoostManager.get_activation_price();
        // The source is premium when the price is in premium currency, and soft otherwise.
        ProfitBoostSource source = activate_price.CurrencyType == CurrencyType.Premium ? ProfitBoostSource.CurrencyPremium : ProfitBoostSource.CurrencySoft;

        // Premium prices are charged through remove_amount_currency_premium, where a null result
        // means failure; other prices go through remove_amount, which returns false on failure. On
        // failure the not-enough-currency popup opens and nothing is activated.
        if (activate_price.IsCurrencyPremium ? CurrencyManager.remove_amount_currency_premium(activate_price) == null : !CurrencyManager.remove_amount(activate_price))
        {
            PopupManager.show<PopupNotEnoughCurrencyPremium>(activate_price, UISource.PopupProfitBoostButtonActivate);
            return;
        }

        PopupNotificationsReminder.IsPending = true;

        ProfitBoostManager.activate_boost(LineageManager.ActiveLineageType, source);

        // A short delay, so the flyoff that the refresh below starts begins almost at once.
        m_is_flyoff_delay = 0.1f;

        refresh();
    }
    public void on_upgrades_click()
    {
        // Stored before the upgrades popup opens, so the alert stays hidden on later refreshes.
        IsAlertSuppressed = true;

        PopupManager.show<PopupProfitBoostUpgrades>(UISource.PopupProfitBoostButtonUpgrades);
    }
    #endregion

    #region Incent Delegate Implementation
    public override bool on_incent_complete(int points = 0)
    {
        // Zero or negative points give no reward: nothing is activated and false is returned.
        if (points <= 0)
        {
            return false;
        }

        IsPending = true;
        PopupNotificationsReminder.IsPending = true;
        ProfitBoostManager.activate_boost(LineageManager.ActiveLineageType, ProfitBoostSource.Video);

        // A longer delay than after a purchase; it takes effect on the next refresh, which starts
        // ux_coroutine.
        m_is_flyoff_delay = 1.25f;

        return true;
    }
    #endregion

    #region Base
    public override void on_stop_all_coroutines()
    {
        base.on_stop_all_coroutines();
        // Drops the handle together with the base stop, so refresh does not treat ux_coroutine as
        // still running.
        m_coroutine_ux = null;
    }
    public override void refresh()
    {
        base.refresh();

        // Any running flyoff coroutine is stopped before the redraw, and it is started again below
        // if m_is_flyoff_delay is still above zero.
        TimeHelper.stop_coroutine(this, ref m_coroutine_ux);

        LineageType lineage_type = LineageManager.ActiveLineageType;
        ProfitBoostBonus.State bonus_state = ProfitBoostManager.get_bonus_state(lineage_type);
        bool is_boost_active = ProfitBoostManager.get_seconds_remaining(lineage_type) > 0;
        // An invalid bonus state is treated as available.
        bool is_bonus_active = bonus_state == ProfitBoostBonus.State.Invalid || bonus_state == ProfitBoostBonus.State.Available;
        // A token boost needs both a held token and token uses left for the lineage. It hides the
        // video button, shows the currency widget and prices the activation as free.
        bool is_token_boost = CurrencyManager.get_amount(CurrencyType.TokenProfitBoost) > 0 && ProfitBoostManager.get_num_tokens_remaining(lineage_type) > 0;
        bool has_additions_remaining = ProfitBoostManager.get_num_additions_remaining(lineage_type) > 0;
        // Activate button.
        NGUITools.SetActive(m_button_video, !is_token_boost);
        // The purchase button takes the video button's place whenever the video button is not
        // active.
        NGUITools.SetActive(m_button_purchase, !ZooHelper.is_active(m_button_video, false));
        // Sub display.
        NGUITools.SetActive(m_display_active, is_boost_active);
        NGUITools.SetActive(m_display_actived, false);
        NGUITools.SetActive(m_display_inactive, !is_boost_active);
        NGUITools.SetActive(m_display_upgrades, PlayerManager.Level >= 999);
        NGUITools.SetActive(m_display_upgrades_alert, !IsAlertSuppressed);
        // Display outline.
        NGUITools.SetActive(m_display_none, false);
        NGUITools.SetActive(m_display_bronze, false);
        NGUITools.SetActive(m_display_silver, false);
        NGUITools.SetActive(m_display_gold, false);
        NGUITools.SetActive(m_display_platinum, false);
        // Timers.
        NGUITools.SetActive(m_label_timer_profit_boost, false);
        NGUITools.SetActive(m_label_timer_reset, false);

        NGUITools.SetActive(m_widget_currency, is_token_boost);

        // Without an available or invalid bonus state, or without a bonus object, the tier is
        // None, so the tier cases below run only while is_bonus_active is true.
        TierType tier = is_bonus_active && ProfitBoostManager.ProfitBoostBonus != null ? ProfitBoostManager.ProfitBoostBonus.TierType : TierType.None;
        switch (tier)
        {
            case TierType.None:
                NGUITools.SetActive(m_display_none, true);
                break;
            case TierType.Bronze:
                NGUITools.SetActive(m_display_bronze, is_bonus_active);
                break;
            case TierType.Silver:
                NGUITools.SetActive(m_display_silver, is_bonus_active);
                break;
            case TierType.Gold:
                NGUITools.SetActive(m_display_gold, is_bonus_active);
                break;
            case TierType.Platinum:
                NGUITools.SetActive(m_display_platinum, is_bonus_active);
                break;
        }

        // Availability greys a button out without hiding it. Both buttons are forced unavailable
        // below once a boost is running with no additions left, and that case also shows the
        // activated display.
        m_button_purchase.IsAvailable = is_token_boost || ProfitBoostManager.get_num_purchases_remaining(lineage_type) > 0;
        m_button_video.IsAvailable = ProfitBoostManager.get_num_videos_remaining(lineage_type) > 0;

        if (is_boost_active && !has_additions_remaining)
        {
            m_button_purchase.IsAvailable = m_button_video.IsAvailable = false;
            NGUITools.SetActive(m_display_actived, true);
        }

        // A visible but unavailable activate button brings up the boost timer label;
        // on_timer_changed hides the label again when its seconds reach zero.
        if (ZooHelper.is_active(m_button_purchase, false) && !m_button_purchase.IsAvailable ||
            ZooHelper.is_active(m_button_video, false) && !m_button_video.IsAvailable
            )
        {
            NGUITools.SetActive(m_label_timer_profit_boost, true);
        }
        // The reset timer is shown only when no boost is running and no additions remain.
        NGUITools.SetActive(m_label_timer_reset, !is_boost_active && !has_additions_remaining);

        double duration = ProfitBoostManager.get_duration(lineage_type);
        string multiplier_string = StringHelper.to_string(ProfitBoostManager.get_multiplier(lineage_type, true), 2, true);
        UIHelper.set_value(m_label_title, StringCache.TITLE_PROFIT_BOOST_BONUS[tier]);
        UIHelper.set_loc(m_label_active, "DESCRIPTION_PROFIT_BOOST_DURATION_ACTIVE", multiplier_string, StringCache.DISPLAY_NAMES_LINEAGE_TYPE[lineage_type]);
        UIHelper.set_value(m_label_activate_price, is_token_boost ? Localization.Get("LABEL_FREE") : StringHelper.to_string(ProfitBoostManager.get_activation_price().Amount, 2, true));
        UIHelper.set_loc(m_label_duration, "DESCRIPTION_PROFIT_BOOST_DURATION", StringHelper.build_timer(duration));
        UIHelper.set_loc(m_label_inactive, "LABEL_PROFIT_MULTIPLIER", multiplier_string);
        UIHelper.set_loc(m_label_actived, "PHRASE_ACTIVED", StringCache.DISPLAY_NAMES_PROFIT_BOOST_BONUS[tier]);
        UIHelper.set_loc(m_label_multiplier, "LABEL_PROFIT_MULTIPLIER", multiplier_string);

        if (m_widget_star_rarity != null)
        {
            m_widget_star_rarity.populate(tier);
        }

        // Only a positive delay starts the flyoff; -1 and 0 leave it off.
        if (m_is_flyoff_delay > 0)
        {
            TimeHelper.start_coroutine(this, ux_coroutine(), ref m_coroutine_ux);
        }

        start_timer(m_label_timer_profit_boost);
        start_timer(m_label_timer_reset);
    }
    protected override void on_show_start()
    {
        base.on_show_start();
        
        // When the popup is opened from the bonus button of the not-enough-soft-currency popup, it
        // starts the video flow at once and dismisses itself instead of drawing.
        if (ShowSource == UISource.PopupNotEnoughCurrencySoftButtonProfitBoostBonus)
        {
            on_watch_video_click();
            dismiss(ShowSource);
        }
        else
        {
            refresh();
        }
    }
    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        // Clearing IsPending and the delay here keeps a later show from reopening the popup or
        // replaying a flyoff.
        IsPending = false;
        m_is_flyoff_delay = -1f;
    }
    #endregion

    #region Timer
    protected override double get_timer_seconds(UILabel label)
    {
        if (label == m_label_timer_profit_boost)
        {
            return ProfitBoostManager.get_seconds_remaining(LineageManager.ActiveLineageType);
        }
        if (label == m_label_timer_reset)
        {
            // Clamped at zero so a reset time that has already passed gives 0 and not a negative
            // count: with the reset at 100 and the current time at 130 the result is 0.
            return Math.Max(0, ProfitBoostManager.TimeDailyReset - Main.CurrentTime);
        }
        return 0;
    }
    protected override void on_timer_changed(UILabel label, double seconds)
    {
        base.on_timer_changed(label, seconds);

        if (label == m_label_timer_profit_boost)
        {
            NGUITools.SetActive(m_label_timer_profit_boost, seconds > 0);
        }
        if (label == m_label_timer_reset)
        {
            // The reset timer stays visible only while time remains and the lineage has no
            // additions left, the same rule refresh uses.
            NGUITools.SetActive(m_label_timer_reset, seconds > 0 && ProfitBoostManager.get_num_additions_remaining(LineageManager.ActiveLineageType) == 0);
        }
    }
    protected override void on_timer_complete(UILabel label)
    {
        base.on_timer_complete(label);
        refresh();
    }
    #endregion

    #region UX Coroutines
    private IEnumerator ux_coroutine()
    {
        // Input stays disabled until the flyoff and any redirect have finished.
        disable_input(this);

        LineageType lineage_type = LineageManager.ActiveLineageType;

        Choreography.Options options = new Choreography.Options();
        options.ShowDelay = m_is_flyoff_delay;
        options.Text = StringHelper.build_timer(ProfitBoostManager.get_duration(lineage_type));
        options.BezierOptions = new BezierPath.Options
        {
            Start = m_flyoff_origin,
            IsEndMoving = true,
        };
        @FlyoffManager.show_flyoff<FlyoffTextUpCurrency>(options);

        yield return TimeHelper.get_yield(m_is_flyoff_delay);
        // Set to zero after the wait so that later refreshes do not start the flyoff again.
        m_is_flyoff_delay = 0;

        // Built on first use and filled with false for every LineageType, so the lookup below
        // finds each key.
        if (m_is_redirected.is_null_or_empty())
        {
            m_is_redirected = new Dictionary<LineageType, bool>(new EnumEqualityComparer<LineageType>());
            m_is_redirected.pad_missing_enums(false);
        }
        // The upgrades popup opens at most once per lineage for each instance of this popup, 0.3
        // seconds after the flyoff wait.
        if (PlayerManager.Level >= 999 && !m_is_redirected[lineage_type])
        {
            yield return TimeHelper.get_yield(0.3f);

            m_is_redirected[lineage_type] = true;
            PopupManager.show<PopupProfitBoostUpgrades>(UISource.PopupProfitBoostButtonActivate);
        }

        enable_input(this);
        m_coroutine_ux = null;
    }
    #endregion
}
