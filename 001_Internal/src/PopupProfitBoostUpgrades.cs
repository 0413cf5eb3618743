/*
 * Lets the player buy duration and multiplier upgrades for the active lineage's profit boost with
 * premium currency. Each click reads the upgrade price: a price under 30 buys at once, and a
 * higher one goes through a premium confirmation popup that calls the same confirm method. The
 * confirm method refreshes, charges the price, applies the upgrade, enables the matching tween and
 * schedules a refresh after m_refresh_delay. refresh resets both tweens and redraws the current,
 * next and price labels and the max states.
 */
using UnityEngine;

public class PopupProfitBoostUpgrades : PopupBase
{
    #region Serialized
    [SerializeField]
    private GameObject m_background_multiplier;
    [SerializeField]
    private GameObject m_background_multiplier_duration;
    [SerializeField]
    private UIButton m_button_duration;
    [SerializeField]
    private UIButton m_button_multiplier;
    [SerializeField]
    private UILabel m_label_duration_current;
    [SerializeField]
    private UILabel m_label_duration_next;
    [SerializeField]
    private UILabel m_label_duration_price;
    [SerializeField]
    private UILabel m_label_multiplier_current;
    [SerializeField]
    private UILabel m_label_multiplier_next;
    [SerializeField]
    private UILabel m_label_multiplier_price;
    [SerializeField]
    private GameObject m_display_duration;
    [SerializeField]
    private GameObject m_display_duration_max;
    [SerializeField]
    private GameObject m_display_multiplier_max;
    [SerializeField]
    private TweenController m_tween_controller_duration;
    [SerializeField]
    private TweenController m_tween_controller_multiplier;
    /// <summary>
    /// Seconds between the start of an upgrade's tween and the refresh that redraws the new values.
    /// </summary>
    [SerializeField]
    private float m_refresh_delay;
    #endregion

    #region Button Click Events
    public void on_upgrade_duration_click()
    {
        LineageType lineage_type = LineageManager.ActiveLineageType;

        CurrencyDelta delta = ProfitBoostManager.get_duration_upgrade_price(lineage_type);

        // Below 30 the upgrade is bought without confirmation; at 30 or more the player confirms
        // first.
        if (delta.Amount < 30)
        {
            on_confirm_duration();
            return;
        }

        // The confirmation popup receives this callback together with the texts built below.
        System.Action on_confirm = this.on_confirm_duration;

        // The confirmation text names the duration the upgrade would give.
        string duration_display = StringHelper.build_timer(ProfitBoostManager.get_duration_next(lineage_type));

        string description = Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_PROFIT_BOOST_DURATION_00", StringHelper.build_string(delta));
        string on_yes = Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_PROFIT_BOOST_DURATION_01", duration_display);
        string title = Localization.Get("TITLE_CONFIRM_PURCHASE_PROFIT_BOOST_DURATION");

        PopupManager.show<PopupConfirmationPremium>(title, description, on_yes, on_confirm, UISource.PopupProfitBoostUpgradesButtonDuration);
    }
    public void on_upgrade_multiplier_click()
    {
        LineageType lineage_type = LineageManager.ActiveLineageType;

        CurrencyDelta delta = ProfitBoostManager.get_multiplier_upgrade_price(lineage_type);

        // Uses the same threshold of 30 as the duration upgrade.
        if (delta.Amount < 30)
        {
            on_confirm_multiplier();
            return;
        }

        System.Action on_confirm = this.on_confirm_multiplier;

        string multiplier_display = StringHelper.to_string(ProfitBoostManager.get_multiplier_next(lineage_type), 2, true);

        string description = Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_PROFIT_BOOST_MULTIPLIER_00", StringHelper.build_string(delta));
        string on_yes = Localization.Format("DESCRIPTION_CONFIRM_PURCHASE_PROFIT_BOOST_MULTIPLIER_01", multiplier_display);
        string title = Localization.Get("TITLE_CONFIRM_PURCHASE_PROFIT_BOOST_MULTIPLIER");

        PopupManager.show<PopupConfirmationPremium>(title, description, on_yes, on_confirm, UISource.PopupProfitBoostUpgradesButtonMultiplier);
    }
    #endregion

    #region Refresh
    public override void refresh()
    {
        base.refresh();

        // Stops any pending delayed refresh so that it does not redraw over this one.
        TimeHelper.stop_coroutine(this, ref m_coroutine_refresh);

        LineageType lineage_type = LineageManager.ActiveLineageType;
        // With is_simple true, the combined background and the duration display are shown and the
        // multiplier-only background is hidden.
        bool is_simple = true;
        bool is_duration_max = ProfitBoostManager.is_upgrade_duration_max(lineage_type);
        bool is_multiplier_max = ProfitBoostManager.is_upgrade_multiplier_max(lineage_type);
        // Sub displays.
        NGUITools.SetActive(m_background_multiplier_duration, is_simple);
        NGUITools.SetActive(m_background_multiplier, !is_simple);
        NGUITools.SetActive(m_display_duration, is_simple);
        NGUITools.SetActive(m_display_duration_max, is_duration_max);
        NGUITools.SetActive(m_display_multiplier_max, is_multiplier_max);
        // Buttons.
        m_button_duration.IsAvailable = !is_duration_max;
        m_button_multiplier.IsAvailable = !is_multiplier_max;
        // Tween controllers.
        m_tween_controller_duration.reset();
        m_tween_controller_multiplier.reset();
        // Labels.
        UIHelper.set_value(m_label_duration_current, StringHelper.build_timer(ProfitBoostManager.get_duration(lineage_type)));
        UIHelper.set_value(m_label_duration_next, StringHelper.build_timer(ProfitBoostManager.get_duration_next(lineage_type)));
        UIHelper.set_value(m_label_duration_price, ProfitBoostManager.get_duration_upgrade_price(lineage_type).Amount);
        UIHelper.set_value(m_label_multiplier_current, StringHelper.to_string(ProfitBoostManager.get_multiplier(lineage_type, false), 2, true) + "x");
        UIHelper.set_value(m_label_multiplier_next, StringHelper.to_string(ProfitBoostManager.get_multiplier_next(lineage_type), 2, true) + "x");
        UIHelper.set_value(m_label_multiplier_price, ProfitBoostManager.get_multiplier_upgrade_price(lineage_type).Amount);
    }
    protected override void on_show_start()
    {
        base.on_show_start();
        refresh();
    }
    #endregion

    #region Helper
    private void on_confirm_duration()
    {
        // Refreshing first stops any pending delayed refresh and resets the tweens before this
        // upgrade starts its own.
        refresh();

        LineageType lineage_type = LineageManager.ActiveLineageType;

        CurrencyDelta delta = ProfitBoostManager.get_duration_upgrade_price(lineage_type);
        // A null result means the charge failed; the not-enough-currency popup opens and nothing
        // is upgraded.
        if (CurrencyManager.remove_amount_currency_premium(delta) == null)
        {
            PopupManager.show<PopupNotEnoughCurrencyPremium>(delta, UISource.PopupProfitBoostUpgradesButtonDuration);
            return;
        }

        ProfitBoostManager.upgrade_duration(lineage_type);

        m_tween_controller_duration.enabled = true;

        // The redraw waits so that the tween enabled above can play first.
        wait_to_refresh(m_refresh_delay);
    }
    private void on_confirm_multiplier()
    {
        // Follows the same order as on_confirm_duration: refresh, charge, upgrade, tween, delayed
        // refresh.
        refresh();

        LineageType lineage_type = LineageManager.ActiveLineageType;

        CurrencyDelta delta = ProfitBoostManager.get_multiplier_upgrade_price(lineage_type);
        if (CurrencyManager.remove_amount_currency_premium(delta) == null)
        {
            PopupManager.show<PopupNotEnoughCurrencyPremium>(delta, UISource.PopupProfitBoostUpgradesButtonMultiplier);
            return;
        }

        ProfitBoostManager.upgrade_multiplier(lineage_type);

        m_tween_controller_multiplier.enabled = true;

        wait_to_refresh(m_refresh_delay);
    }
    #endregion
}
