/*
 * Second boost step: a panel over the profit boost popup that offers the activation price as free
 * currency. It is triggered by the popup showing or by step 00 being dismissed, provided no
 * tutorial is active and the popup is open. The button handler grants the price with
 * CurrencySource.Tutorial and plays currency flyoffs from m_flyoff_origin. It then dismisses after
 * the longest flyoff duration.
 */
using System;
using UnityEngine;

public class TutorialProfitBoost_01 : TutorialBase
{
    [SerializeField]
    private UILabel m_label_currency_premium;
    [SerializeField]
    private Transform m_flyoff_origin;

    public TutorialProfitBoost_01()
    {
    }

    public static void register()
    {
        if (TutorialManager.is_complete<TutorialProfitBoost_01>())
        {
            return;
        }
        PopupBase.on_popup_show_event += new Action<PopupBase>(TutorialProfitBoost_01.on_popup_show_listener);
        TutorialBase.on_tutorial_dismiss_event += new Action<TutorialBase>(TutorialProfitBoost_01.on_tutorial_dismiss_listener);
    }

    public void on_button_click()
    {
        disable_input(this);
        TutorialManager.skip<TutorialProfitBoost_01>();
        CurrencyDelta currency_delta = ProfitBoostManager.get_activation_price();
        // The price is rebuilt with the same currency type and amount but a tutorial source. For
        // example, a price of 10 becomes a grant of 10 of that currency, tagged as coming from the
        // tutorial.
        currency_delta = new CurrencyDelta(currency_delta.CurrencyType, currency_delta.Amount, CurrencySource.Tutorial);
        CurrencyManager.add_amount(currency_delta);
        float max_duration = FlyoffManager.show_currency_flyoffs(this, currency_delta, 0f, this.m_flyoff_origin);
        // Waiting max_duration before dismissing lets the flyoffs play out while the step stays
        // up.
        this.wait_to_dismiss(max_duration, UISource.TutorialButton);
    }

    protected override void on_show_start()
    {
        base.on_show_start();
        // The label shows the same amount that on_button_click grants, since both read
        // get_activation_price.
        UIHelper.set_loc(this.m_label_currency_premium, "LABEL_FREE_CURRENCY_PREMIUM_NUM", ProfitBoostManager.get_activation_price().Amount);
    }

    private static void on_popup_show_listener(PopupBase popup)
    {
        if (popup is PopupProfitBoost)
        {
            TutorialProfitBoost_01.unsubscribe_and_show();
        }
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial is TutorialProfitBoost_00)
        {
            TutorialProfitBoost_01.unsubscribe_and_show();
        }
    }

    private static void unsubscribe_and_show()
    {
        // The show is tried both on the dismiss of step 00 and on the popup showing. If the popup
        // is not open when step 00 is dismissed, the popup show listener gives a later chance.
        if (TutorialManager.is_any_active() || !PopupManager.is_active<PopupProfitBoost>())
        {
            return;
        }
        PopupBase.on_popup_show_event -= new Action<PopupBase>(TutorialProfitBoost_01.on_popup_show_listener);
        TutorialBase.on_tutorial_dismiss_event -= new Action<TutorialBase>(TutorialProfitBoost_01.on_tutorial_dismiss_listener);
        // These skips do not return, so the step is still shown after 01 and 02 are marked
        // skipped.
        if (Statistics.get_num_profit_boost() > 0)
        {
            TutorialManager.skip<TutorialProfitBoost_01>();
            TutorialManager.skip<TutorialProfitBoost_02>();
        }
        TutorialManager.show<TutorialProfitBoost_01>();
    }
}
