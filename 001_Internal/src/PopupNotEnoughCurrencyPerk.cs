/*
 * Shows the popup raised when the player lacks perk currency. It offers to cover the gap by
 * exchanging premium currency through the perk-exchange products, and in the Incent variant it
 * also offers a video reward of perks. A caller passes the needed CurrencyDelta and a callback to
 * show; invoke_show stores them, and refresh fills the labels from Shortfall. A finished video
 * stores a reward and sets IsPending, so show_if_pending can reopen the popup, whose on_show_start
 * then hands the reward to PopupManager instead of refreshing.
 */
using UnityEngine;
using System;

/*==========================================================================================
CLASS:        POPUP NOT ENOUGH CURRENCY PERK
DESCRIPTION:  popup for player to purchase premium currency
CREATED:      3/30/2017
ORIGINAL:     Dragon Story
==========================================================================================*/

public class PopupNotEnoughCurrencyPerk : PopupProducts
{
    // SAVE KEYS /////
    private const string SAVE_KEY_VARIANT_TIME_RESET = "PopupNotEnoughCurrencyPerk::TimeVariantReset";

    // TYPES /////
    public enum Variant
    {
        Invalid = -1,
        Default,
        Incent,
    }

    // CONSTANTS /////
    private const double VIDEO_INCENT_AMOUNT = 3;

    // EVENT HANDLERS /////
    public static Variant CurrentVariant { get; private set; }
    public static PriceStatus PriceStatus { get; private set; }

    // MEMBER PROPERTIES: STATIC /////
    public static bool IsPending { get; set; }
    /// <summary>
    /// True after the player dismisses the popup; reset to false by each invoke_show.
    /// </summary>
    public static bool IsDeclined { get; private set; }

    // MEMBER FIELDS /////
    [SerializeField] private GameObject m_display_incent_offer;
    [SerializeField] private UILabel m_label_incent;
    [SerializeField] private UILabel m_label_title;

    private Action m_callback;
    private CurrencyDelta m_currency_delta;
    private CurrencyDelta m_exchange_price;
    private RewardCurrency m_incent_reward;


    // MEMBER PROPERTIES /////
    public double Shortfall
    {
        // Required amount minus the player's current balance of that currency, e.g. needing 10
        // perks while holding 4 gives 6; zero when no delta has been stored, and negative if the
        // balance already exceeds the requirement.
        get { return m_currency_delta != null ? m_currency_delta.Amount - CurrencyManager.get_amount(m_currency_delta.CurrencyType) : 0; }
    }

    protected override UISource UISourceDismiss
    {
        get { return   UISource.PopupNotEnoughCurrencyPerkButtonDismiss; }
    }

    // Private DS ///
    private double TimeVariantReset
    {
        get { return SaveSystem.get_double(SAVE_KEY_VARIANT_TIME_RESET, 0); }
        set { SaveSystem.set_double(SAVE_KEY_VARIANT_TIME_RESET, value); }
    }


    // MEMBER METHODS: STATIC /////
    public static bool show_if_pending(UISource source)
    {
        // Reopens the popup only when a video reward is waiting; the flag is cleared after the
        // show request so the reward is delivered once. Returns whether a show was requested.
        if (!IsPending)
        {
            return false;
        }

        PopupManager.show<PopupNotEnoughCurrencyPerk>(source);
        IsPending = false;

        return true;
    }


    // MEMBER METHODS /////
    public override void on_dismiss_click()
    {
        // Clearing before IsDeclined and the base handler drops the callback and any stored
        // reward, so neither fires later.
        clear();

        IsDeclined = true;
        base.on_dismiss_click();
    }

    // Callback for incentive reward
    public override bool on_incent_complete(int points = 0)
    {
        // Only the Incent variant with positive points yields a reward; otherwise this returns
        // false and stores nothing. The reward is kept, not granted, until the popup reopens.
        if(CurrentVariant != Variant.Incent)
        {
            return false;
        }

        if(points <= 0)
        {
            return false;
        }

        m_incent_reward = new RewardCurrency
        (
            CurrencyType.Perk,
            VIDEO_INCENT_AMOUNT,
            RewardSource.VideoNEC,
            TierType.Bronze,
            false
        );

        IsPending = true;

        return true;
    }

    public override void on_purchase_complete(ProductBase product)
    {
        base.on_purchase_complete(product);

        // Only a purchase of the first listed exchange product completes the flow; other products
        // get just the base handling. The caller's callback runs before clear drops it, then the
        // popup closes.
        if(product == null || product != m_products.first())
        {
            return;
        }

        if(m_callback != null)
        {
            m_callback();
        }

        clear();
        dismiss(UISource.PopupNotEnoughCurrencyPerk);
    }

    public override void refresh()
    {
        base.refresh();

        // The incent block is hidden first so it shows again only when populate_incent runs for
        // the Incent variant.
        NGUITools.SetActive(m_display_incent_offer, false);

        populate_default();

        if(CurrentVariant == Variant.Incent)
        {
            populate_incent();
        }
    }

    public override void show(params object[] args)
    {
        // While a reward is pending, the base show runs directly and leaves the stored reward and
        // callback untouched. Otherwise at least two arguments are needed to pull out the
        // CurrencyDelta and callback; with fewer, nothing is shown.
        if(IsPending)
        {
            base.show(args);
            return;
        }

        if(args.Length > 1)
        {
            invoke_show(ZooHelper.get<CurrencyDelta>(args), ZooHelper.get<Action>(args), args);
            return;
        }
    }

    // PROTECTED METHODS: HELPER /////
    protected override void get_products()
    {
        m_products = ProductManager.get<ProductCurrencyPerkExchange>();
    }

    protected override void on_show_start()
    {
        base.on_show_start();

        // A waiting video reward replaces the normal content: the popup closes and the reward is
        // handed on.
        if(m_incent_reward != null)
        {
            handle_reward(m_incent_reward);
            return;
        }
        refresh();
    }

    protected override bool populate_widget(WidgetProductBase widget, ProductBase product)
    {
        // Exchange widgets receive the current shortfall for their offer; other widget types get
        // only the base population.
        WidgetProductCurrencyPerkExchange widget_perk_exchange = widget as WidgetProductCurrencyPerkExchange;
        if(widget_perk_exchange != null)
        {
            widget_perk_exchange.populate(product, Shortfall);
        }

        return base.populate_widget(widget, product);
    }


    // PRIVATE METHODS /////
    private void clear()
    {
        // Resets the variant and drops the callback and reward; m_currency_delta is kept, so
        // Shortfall stays valid until the next invoke_show.
        CurrentVariant = Variant.Invalid;
        m_callback = null;
        m_incent_reward = null;
    }

    private void handle_reward(RewardCurrency reward)
    {
        clear();
        dismiss(UISource.PopupNotEnoughCurrencyPerk);
        
        PopupManager.handle_reward(reward,false,UISource.PopupNotEnoughCurrencyPerk);
    }

    private void invoke_show
    (
        CurrencyDelta currency_delta,
        Action callback,
        params object[] args
    )
    {
        // Resets per-show state before the base show: PriceStatus stays Invalid until
        // populate_default checks affordability, and IsDeclined is cleared for the new prompt.
        HUDTop.set_unlocked(CurrencyType.Soft, true);

        clear();

        PriceStatus = PriceStatus.Invalid;

        IsDeclined = false;

        m_callback = callback;
        m_currency_delta = currency_delta;

        base.show(args);
    }

    private void populate_default()
    {
        // Without a delta nothing is filled in. The shortfall is converted to a premium price, and
        // PriceStatus becomes Affordable only if the player holds that much premium.
        if(m_currency_delta == null)
        {
            return;
        }
        double premium_conversion = ProductCurrencyPerkExchange.get_currency_premium_conversion(Shortfall);

        m_exchange_price = new CurrencyDelta
        (
            CurrencyType.Premium,
            premium_conversion,
            CurrencySource.NotEnoughCurrency
        );

        PriceStatus = CurrencyManager.has_amount(m_exchange_price) ? PriceStatus.Affordable : PriceStatus.Invalid;

        UIHelper.set_loc
        (
            m_label_title,
            "TITLE_NOT_ENOUGH",
            StringCache.DISPLAY_NAMES_CURRENCY_TYPE_PLURAL[CurrencyType.Perk]
        );
        double current_perks_amount = CurrencyManager.get_amount(CurrencyType.Perk);

        // With at least one perk held, the description shows the current perk count alongside the
        // premium price; otherwise it shows only the price.
        if(current_perks_amount >= 1)
        {
            UIHelper.set_loc 
            (
                m_label_description,
                "DESCRIPTION_NOT_ENOUGH_CURRENCY_PERK",
                StringHelper.build_string(CurrencyType.Perk,current_perks_amount),
                StringHelper.build_string(m_exchange_price)
            );
        }
        else
        {
            UIHelper.set_loc
            (
                m_label_description,
                "DESCRIPTION_NOT_ENOUGH_CURRENCY_EXCHANGE",
                StringHelper.build_string(m_exchange_price)
            );
        }
    }

    private void populate_incent()
    {
        NGUITools.SetActive(m_display_incent_offer, true);

        RewardCurrency reward_incent = new RewardCurrency(CurrencyType.Perk, VIDEO_INCENT_AMOUNT, RewardSource.VideoNEC, TierType.Bronze, false);
        UIHelper.set_loc(m_label_incent, "DESCRIPTION_GET_FREE", StringHelper.build_string(reward_incent.CurrencyDelta));
    }
}
