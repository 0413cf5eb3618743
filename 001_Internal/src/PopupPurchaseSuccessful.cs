/*
 * Shows the result of a premium-currency purchase: the bought amount, an optional VIP amount and,
 * when the product carries a pack gift, one of two pack widgets. show hands the product and amount
 * to invoke_show, which fills the labels and widgets and then calls the base show. Input is
 * disabled as the show starts. Once the show tweens finish, currency and gift flyoffs are started
 * one after another. Input comes back after the longest flyoff ends, and dismissing clears every
 * widget.
 */
using System;
using UnityEngine;

public class PopupPurchaseSuccessful : PopupBase
{
    protected override UISource UISourceDismiss
    {
        get { return UISource.PopupPurchaseSuccessfulButtonDismiss; }
    }

    [SerializeField]
    private WidgetProductIAP m_widget_product_iap;

    [SerializeField]
    private WidgetProductPack m_widget_pack_02;

    [SerializeField]
    private WidgetProductPack m_widget_pack_03;

    [SerializeField]
    private UILabel m_label_currency_premium;

    [SerializeField]
    private UILabel m_label_vip;

    [SerializeField]
    private Transform m_flyoff_origin_currency_premium;

    [SerializeField]
    private Transform m_flyoff_origin_vip;

    [SerializeField]
    private float m_flyoff_delay_step;

    /// <summary>
    /// Product kept from invoke_show until the popup is dismissed; m_amount is the purchased amount
    /// and is zeroed once the flyoffs have been started.
    /// </summary>
    private ProductCurrencyPremium m_product_iap;
    private double m_amount;

    public override void show(params object[] args)
    {
        // Fewer than three arguments means nothing is shown at all.
        if (args.Length > 2)
        {
            invoke_show(ZooHelper.get<ProductCurrencyPremium>(args), ZooHelper.get_double(args, 0), args);
        }
    }

    protected override void on_show_start()
    {
        base.on_show_start();
        // Input stays off until on_wait_for_show_tweens_complete calls wait_to_enable_input with
        // the longest flyoff duration.
        disable_input(this);
    }

    protected override void on_wait_for_show_tweens_complete()
    {
        base.on_wait_for_show_tweens_complete();

        // If both pack widgets hold a product, the 03 widget wins because its check runs last. If
        // the 03 widget is present but empty, the 02 result is kept.
        var widget_pack = (WidgetProductPack)null;

        if (m_widget_pack_02 != null)
        {
            m_widget_pack_02.refresh();
            widget_pack = m_widget_pack_02.Product != null ? m_widget_pack_02 : null;
        }

        if (m_widget_pack_03 != null)
        {
            m_widget_pack_03.refresh();
            widget_pack = m_widget_pack_03.Product != null ? m_widget_pack_03 : widget_pack;
        }

        // Each flyoff group starts one step after the previous one. For a 0.5 s show tween and a
        // 0.2 s step, VIP starts at 0.7, premium at 0.9 and gifts at 1.1.
        var delay = UIHelper.get_duration(m_tweens_show) + m_flyoff_delay_step;
        var flyoff_duration = 0.0f;

        if (VIPManager.IsUnlocked)
        {
            flyoff_duration = FlyoffManager.show_currency_flyoffs(this,
                CurrencyType.VIP, m_amount, delay,
                m_flyoff_origin_vip, false);
        }

        // The step is added even when VIP is locked, so premium always starts two steps after the
        // tweens end.
        delay += m_flyoff_delay_step;

        flyoff_duration = Math.Max(flyoff_duration, FlyoffManager.show_currency_flyoffs(this,
            CurrencyType.Premium, m_amount, delay,
            m_flyoff_origin_currency_premium, false));

        delay += m_flyoff_delay_step;
        m_amount = 0.0f;

        if (widget_pack != null)
        {
            flyoff_duration = Math.Max(flyoff_duration, widget_pack.show_gift_flyoffs(delay, m_flyoff_delay_step));
        }

        // flyoff_duration is the maximum over all the groups started, so input returns only after
        // the last one ends.
        wait_to_enable_input(flyoff_duration);
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        m_amount = 0.0f;
        // m_widget_product_iap is used here and in invoke_show without a null check, so it must be
        // assigned; the pack widgets are optional.
        m_widget_product_iap.populate(null);

        if (m_widget_pack_02 != null)
        {
            m_widget_pack_02.populate(null);
        }

        if (m_widget_pack_03 != null)
        {
            m_widget_pack_03.populate(null);
        }
    }

    #region Helper

    private void invoke_show(ProductCurrencyPremium product, double amount, params object[] args)
    {
        // A null product or a zero amount returns before base.show, so the popup does not appear.
        if (product == null || amount == 0)
        {
            return;
        }

        m_amount = amount;
        m_product_iap = product;
        FlyoffManager.prep_currency_flyoffs(this, CurrencyType.Premium);

        // Both pack widgets start hidden, and only one matching the gift's item count is populated
        // with the product.
        NGUITools.SetActive(m_widget_pack_02, false);
        NGUITools.SetActive(m_widget_pack_03, false);
        NGUITools.SetActive(m_label_vip, VIPManager.IsUnlocked);
        UIHelper.set_value(m_label_currency_premium, CurrencyType.Premium, m_amount);

        if (VIPManager.IsUnlocked)
        {
            UIHelper.set_value(m_label_vip, CurrencyType.VIP, m_amount);
        }

        m_widget_product_iap.populate(m_product_iap);
        // Looks for the first gift of type Pack. Without one, the pack widgets are left as the
        // last dismiss populated them, with null.
        var pack = m_product_iap.Gifts.find(x => x.GiftWithPurchaseType == GiftWithPurchaseType.Pack);

        if (pack != null)
        {
            var num_items = pack.NumItems;

            if (m_widget_pack_02 != null)
            {
                // NumItems 1 selects widget 02 and NumItems 2 selects widget 03; any other count
                // populates both with null.
                m_widget_pack_02.populate(num_items == 1 ? m_product_iap : null);
            }

            if (m_widget_pack_03 != null)
            {
                m_widget_pack_03.populate(num_items == 2 ? m_product_iap : null);
            }
        }

        base.show(args);
    }

    #endregion
}
