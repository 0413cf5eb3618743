/*
 * Shows the popup raised when the player lacks premium currency, and fills it with one of several
 * variants: a video for premium, a video for soft currency, a starter pack, a festival offer, a
 * free quest skip by video, or a plain prompt. invoke_show stores the caller's delta, callback and
 * quest widget. on_show_start then runs assign_variant, which walks VARIANT_WATERFALL and keeps
 * the first variant that is_variant_available accepts, before counting the showing and refreshing.
 * Daily per-lineage counts and timestamps kept in SaveSystem limit repeats. A finished video
 * either skips the quest at once or stores a reward and sets IsPending, and the reopened popup
 * hands that reward to PopupManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*==========================================================================================
CLASS:        POPUP NOT ENOUGH CURRENCY PREMIUM
DESCRIPTION:  popup for player to purchase premium currency
CREATED:      4/5/2016
ORIGINAL:     Dragon Story
==========================================================================================*/

public class PopupNotEnoughCurrencyPremium : PopupBase
{
    // SAVE KEYS /////
    private const string SAVE_KEY_VARIANT_COUNT = "PopupNotEnoughPremium::VariantCount{0}{1}";
    /// <summary>
    /// Format for the daily count keys per lineage and variant; get_variant_save_key fills both
    /// placeholders from EnumCache names.
    /// </summary>
    private const string SAVE_KEY_VARIANT_TIME_RESET = "PopupNotEnoughPremium::TimeVariantReset";

    // TYPES /////
    public enum Variant
    {
        Invalid = -1,
        CurrencyPremium,
        CurrencySoft,
        Default,
        Festival,
        Quest,
        StarterPack
    }

    // CONSTANTS /////
    private const int VARIANT_LIMIT = 3;
    /// <summary>
    /// VIDEO_LIMIT caps videos watched for the premium video, VIDEO_AMOUNT is the premium it
    /// grants, and VIDEO_SHORTFALL is the largest shortfall for which it is offered.
    /// </summary>
    private const int VIDEO_LIMIT = 1;
    private const int VIDEO_LEVEL_REQUIREMENT = 5;
    private const double VIDEO_AMOUNT = 3;
    private const double VIDEO_SHORTFALL = 30;

    // FIELDS /////
    private static readonly Dictionary<Variant, string> SAVE_KEY_VARIANT_TIME = new Dictionary<Variant, string>(default(EnumEqualityComparer<Variant>))
    {
        { Variant.StarterPack, "PopupNotEnoughPremium::StarterPackTime" },
        { Variant.Festival, "PopupNotEnoughPremium::FestivalTime" },
    };

    /// <summary>
    /// Priority order for assign_variant, where the first available entry wins. Default sits last
    /// and is always available, so the walk always ends with a variant set. Only StarterPack and
    /// Festival have timestamp keys, which keep them out for a window after being chosen.
    /// </summary>
    private static readonly Variant[] VARIANT_WATERFALL =
    {
        Variant.CurrencyPremium,
        Variant.CurrencySoft,
        Variant.StarterPack,
        Variant.Festival,
        Variant.Quest,
        Variant.Default,
    };

    /// <summary>
    /// Cache of formatted count keys per lineage and variant, filled lazily by get_variant_save_key
    /// so string.Format runs once per pair.
    /// </summary>
    private static Dictionary<LineageType, Dictionary<Variant, string>> s_save_keys = new Dictionary<LineageType, Dictionary<Variant, string>>(default(EnumEqualityComparer<LineageType>));

    // EVENT HANDLERS /////
    public static Variant                     CurrentVariant             { get; private set; }
    /// <summary>
    /// Set only when the festival variant shows its product; clear resets it to Invalid.
    /// </summary>
    public static ProductTypeIAP              ProductType                { get; private set; }
    public static PriceStatus                 PriceStatus                { get; private set; }

    // MEMBER PROPERTIES: STATIC /////
    public static bool IsPending { get; set; }
    public static bool IsDeclined { get; private set; }

    // MEMBER FIELDS /////
    [SerializeField] private WidgetProductPack m_widget_product_festival;
    [SerializeField] private WidgetProductPack m_widget_product_starter_pack;
    [SerializeField] private UIButton m_button_debug;
    [SerializeField] private UILabel m_label_title;
    [SerializeField] private GameObject m_display_currency_premium;
    [SerializeField] private GameObject m_display_currency_soft;
    [SerializeField] private GameObject m_display_default;
    [SerializeField] private GameObject m_display_festival;
    [SerializeField] private GameObject m_display_quest;
    [SerializeField] private GameObject m_display_starter_pack;
    [SerializeField] private UILabel[] m_label_description;

    private CurrencyDelta m_currency_delta;
    private RewardCurrency m_incent_reward;
    /// <summary>
    /// Candidate chosen by on_debug_click; Invalid when none qualifies.
    /// </summary>
    private Variant m_variant_debug = Variant.Invalid;
    /// <summary>
    /// Quest widget passed in through show's arguments; complete_quest needs it to skip the quest.
    /// </summary>
    private WidgetScrollableQuest m_widget_quest;
    private Action m_callback;


    // MEMBER PROPERTIES /////
    public double            Shortfall      { get { return (m_currency_delta != null) ? m_currency_delta.Amount - CurrencyManager.get_amount(m_currency_delta.CurrencyType) : 0; } }

    protected override UISource UISourceDismiss { get { return UISource.PopupNotEnoughCurrencyPremiumButtonDismiss; } }
    protected override UISource UISourceVideo   { get { return UISource.PopupNotEnoughCurrencyPremiumButtonWatchVideo; } }

    private bool IsIncentAvailable
    {
        // The premium video is offered only when the shortfall is at most VIDEO_SHORTFALL, a video
        // is available, the player is at least level 5, and fewer than VIDEO_LIMIT videos have
        // been watched. E.g. needing 50 while holding 25 gives a shortfall of 25, which passes;
        // holding 10 gives 40, which fails.
        get
        {
            if(VIDEO_SHORTFALL < Shortfall) { return false; }
            if (!IncentivizeManager.IsVideoAvailable) { return false; }
            if (PlayerManager.Level < VIDEO_LEVEL_REQUIREMENT) { return false; }
            if (VIDEO_LIMIT <= IncentivizeManager.NumVideosWatched) { return false; }

            return true;
        }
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
        // Reopens the popup when a video reward waits; the flag is cleared after requesting the
        // show so the reward goes out once.
        if (!IsPending)
        {
            return false;
        }

        PopupManager.show<PopupNotEnoughCurrencyPremium>(source);
        IsPending = false;

        return true;
    }


    // MEMBER METHODS /////
    public override void on_dismiss_click()
    {
        // Clearing first drops the callback and any stored reward before IsDeclined is set.
        clear();

        IsDeclined = true;
        base.on_dismiss_click();
    }

    public void on_debug_click()
    {
        // Does nothing in release builds. Otherwise it zeroes the timed variants' timestamps so
        // they pass the time window, then looks for the next available variant after the current
        // one, wrapping to the first after Default. Array.IndexOf gives -1 for Invalid, so the
        // search then starts at index 0.
        if (DebugManager.IsReleaseBuild) { return; }

        foreach (KeyValuePair<Variant, string> kvp in SAVE_KEY_VARIANT_TIME) { SaveSystem.set_double(kvp.Value, 0); }

        if (CurrentVariant == VARIANT_WATERFALL.last())
        {
            CurrentVariant = Variant.Invalid;
            m_variant_debug = VARIANT_WATERFALL.first();
        }
        else
        {
            int index = Array.IndexOf(VARIANT_WATERFALL, CurrentVariant) + 1;
            for (int i = index; i < VARIANT_WATERFALL.Length; i++)
            {
                Variant variant_next = VARIANT_WATERFALL[i];
                if (is_variant_available(variant_next))
                {
                    // CurrentVariant is reset so assign_variant below reruns the waterfall instead
                    // of keeping the old variant.
                    CurrentVariant = Variant.Invalid;
                    m_variant_debug = variant_next;
                    break;
                }
            }
        }

        // A candidate that fails the availability check is dropped.
        if (!is_variant_available(m_variant_debug))
        {
            m_variant_debug = Variant.Invalid;
        }

        assign_variant();
        refresh();
    }

    public void on_get_currency_premium_click()
    {
        // State is cleared first so no callback or reward remains, then the popup closes and the
        // shop opens on a premium currency product.
        clear();

        dismiss(UISource.PopupNotEnoughCurrencyPremiumButtonPremium);
        ScreenManager.show<ScreenShop>(ProductTypeIAP.CurrencyPremium50_USD01, UISource.PopupNotEnoughCurrencyPremiumButtonPremium);
    }

    public override void refresh()
    {
        base.refresh();

        // The debug button shows only in debug builds. Every variant display is hidden and the
        // generic title and description are set, before the variant-specific populate call
        // overrides them; Invalid matches no case and leaves the generic view.
        NGUITools.SetActive(m_button_debug, DebugManager.IsDebugBuild);

        NGUITools.SetActive(m_display_currency_premium, false);
        NGUITools.SetActive(m_display_currency_soft, false);
        NGUITools.SetActive(m_display_default, false);
        NGUITools.SetActive(m_display_festival, false);
        NGUITools.SetActive(m_display_quest, false);
        NGUITools.SetActive(m_display_starter_pack, false);

        UIHelper.set_value(m_label_title, Localization.Get("TITLE_NOT_ENOUGH_CURRENCY_PREMIUM"));
        UIHelper.set_value(m_label_description, Localization.Get("DESCRIPTION_NOT_ENOUGH_CURRENCY_PREMIUM"));

        switch (CurrentVariant)
        {
            case Variant.CurrencySoft:  populate_currency_soft();  break;
            case Variant.CurrencyPremium:  populate_currency_premium();  break;
            case Variant.Default:       populate_default();        break;
            case Variant.Festival:      populate_festival();       break;
            case Variant.Quest:         populate_quest();          break;
            case Variant.StarterPack:   populate_starter_pack();   break;
        }
    }

    public override void show(params object[] args)
    {
        // Do not request a reroll if the incent event is still unhandled.
        if (IsPending)
        {
            base.show(args);
            return;
        }

        // With two or more arguments the delta, callback and quest widget are pulled from them.
        // Otherwise the popup opens with none, so Shortfall is zero and the Quest and CurrencySoft
        // variants are unavailable.
        if (args.Length > 1)
        {
            invoke_show(ZooHelper.get<CurrencyDelta>(args), ZooHelper.get<Action>(args), ZooHelper.get<WidgetScrollableQuest>(args), args);
        }
        else
        {
            invoke_show(null, null, null, args);
        }
    }

    // Callback from video incent view
    public override bool on_incent_complete(int points = 0)
    {
        // Any earlier reward is dropped first, so a rejected call leaves nothing pending.
        m_incent_reward = null;

        if (points <= 0) { return false; }

        LineageType lineage_type = LineageManager.ActiveLineageType;

        switch (CurrentVariant)
        {
            // The quest variant pays out at once through complete_quest and never sets IsPending.
            case Variant.Quest: return complete_quest();

            case Variant.CurrencySoft:
                // ProfitPerSecondNoTimedBonus × 3600 × 0.5, e.g. 20 gives 36000, paid in the
                // active lineage's soft currency; populate_currency_soft displays the same figure.
                double amount = HabitatManager.ProfitPerSecondNoTimedBonus * 3600 * 0.5;
                m_incent_reward = new RewardCurrency(LineageManager.ActiveCurrencySoft, amount, RewardSource.VideoNEC, TierType.Bronze, false);
                break;
            case Variant.CurrencyPremium:
                 amount = VIDEO_AMOUNT;
                m_incent_reward = new RewardCurrency(CurrencyType.Premium, amount, RewardSource.VideoNEC, TierType.Bronze, false);
                break;
        }

        // Default, Festival, StarterPack and Invalid produce no reward and return false. For the
        // others, IsPending lets show_if_pending reopen the popup to hand the reward out.
        if (m_incent_reward == null) { return false; }

        IsPending = true;

        return true;
    }

    public override void on_purchase_complete(ProductBase product)
    {
        base.on_purchase_complete(product);

        // Any non-null product completes the flow: the caller's callback runs before clear drops
        // it, then the popup closes.
        if (product == null) { return; }

        if (m_callback != null) { m_callback(); }

        clear();
        dismiss(UISource.PopupNotEnoughCurrencyPremium);
    }


    // PROTECTED METHODS: CAMERA EVENTS /////
    protected override void on_show_start()
    {
        base.on_show_start();

        // Without a stored reward, the variant is chosen, its daily count is bumped and the view
        // is filled. With one, the reward is copied out first because clear nulls m_incent_reward;
        // then the popup closes and PopupManager handles the reward.
        if (m_incent_reward == null)
        {
            assign_variant();
            increment_variant_count();
            refresh();
        }
        else
        {
            RewardCurrency reward = m_incent_reward;
            clear();
            dismiss(UISource.PopupNotEnoughCurrencyPremiumButtonWatchVideo);
            PopupManager.handle_reward(reward, false, UISource.PopupNotEnoughCurrencyPremiumButtonWatchVideo);
        }
    }


    // PRIVATE METHODS /////
    private void assign_variant()
    {
        // A pending reward forces CurrencyPremium. A variant already set is kept, so callers reset
        // CurrentVariant to Invalid to get a fresh pick. StarterPack.refresh_product runs before
        // the walk, so the starter-pack check comes after it.
        if(m_incent_reward != null)
        {
            CurrentVariant = Variant.CurrencyPremium;
            return;
        }

        if(CurrentVariant != Variant.Invalid) { return; }

        StarterPack.refresh_product();

        for(int i = 0; i < VARIANT_WATERFALL.Length; ++i)
        {
            Variant variant = VARIANT_WATERFALL[i];
            if(is_variant_available(variant))
            {
                CurrentVariant = variant;
                break;
            }
        }

        // Starter pack and festival record the time they were chosen, which starts their exclusion
        // window in is_variant_available.
        if (SAVE_KEY_VARIANT_TIME.ContainsKey(CurrentVariant))
        {
            SaveSystem.set_double(SAVE_KEY_VARIANT_TIME[CurrentVariant], Main.CurrentTime);
        }
    }

    private void clear()
    {
        // Keeps m_currency_delta and m_widget_quest; invoke_show replaces those.
        ProductType = ProductTypeIAP.Invalid;
        CurrentVariant = Variant.Invalid;
        m_callback = null;
        m_incent_reward = null;
    }

    private bool complete_quest()
    {
        // Fails without a quest widget. One quest token is granted before the widget's skip
        // handler runs.
        if (m_widget_quest == null) { return false; }

        CurrencyManager.add_amount(CurrencyType.TokenQuest, 1, CurrencySource.VideoNEC);
        m_widget_quest.on_skip_click();

        return true;
    }

    private int get_variant_count(LineageType lineage_type, Variant variant)
    {
        // Account for quests being skipped from the Quests tab.  Use a default linage type. 
        if(variant == Variant.Quest) { lineage_type = LineageType.Invalid; }

        // Get the variant count for the current lineage type.
        string save_key = null;

        // Reset daily.
        if (TimeVariantReset < Main.CurrentTime)
        {
            // Once the stored reset time has passed, Main.Midnight becomes the next reset time and
            // the counts for every entry of EnumList.LINEAGE_TYPE and the variant list are zeroed.
            // The counts are therefore wiped at most once until the clock passes that value again.
            TimeVariantReset = Main.Midnight;
            for (int i = 0; i < EnumList.LINEAGE_TYPE.Length; ++i)
            {
                for (int j = 0; j < EnumList.POPUP_NOT_ENOUGH_CURRENCY_PREMIUM_VARIANT.Length; ++j)
                {
                    save_key = get_variant_save_key(EnumList.LINEAGE_TYPE[i], EnumList.POPUP_NOT_ENOUGH_CURRENCY_PREMIUM_VARIANT[j]);
                    SaveSystem.set_int(save_key, 0);
                }
            }
        }

        // Reads the count, defaulting to 0 for a key never written.
        save_key = get_variant_save_key(lineage_type, variant);
        return SaveSystem.get_int(save_key, 0);
    }

    private string get_variant_save_key(LineageType lineage_type, Variant variant)
    {
        Dictionary<Variant, string> variant_to_save_key = null;
        // Creates the inner dictionary the first time a lineage is seen.
        if(!s_save_keys.TryGetValue(lineage_type, out variant_to_save_key) || variant_to_save_key == null)
        {
            variant_to_save_key = new Dictionary<Variant, string>(default(EnumEqualityComparer<Variant>));
            s_save_keys[lineage_type] = variant_to_save_key;
        }

        string save_key = null;
        if(!variant_to_save_key.TryGetValue(variant, out save_key))
        {
            // The key is built once per lineage-variant pair from cached enum names and reused
            // afterwards.
            save_key = string.Format(SAVE_KEY_VARIANT_COUNT, EnumCache.LINEAGE_TYPE[lineage_type], EnumCache.POPUP_NOT_ENOUGH_CURRENCY_PREMIUM_VARIANT[variant]);
            variant_to_save_key[variant] = save_key;
        }

        return save_key;
    }

    private void increment_variant_count()
    {
        Variant variant = CurrentVariant;
        // Quest counts go under LineageType.Invalid, matching get_variant_count. Reading through
        // get_variant_count first lets a due daily reset zero the counts before the +1 is written.
        LineageType lineage_type = (variant == Variant.Quest) ? LineageType.Invalid : LineageManager.ActiveLineageType;

        string save_key = get_variant_save_key(lineage_type, variant);
        SaveSystem.set_int(save_key, (get_variant_count(lineage_type, variant) + 1));
    }

    private void invoke_show
    (
        CurrencyDelta currency_delta,
        Action callback,
        WidgetScrollableQuest widget_quest,
        params object[] args
    )
    {
        // Unlocks the premium HUD, then resets per-show state: PriceStatus and CurrentVariant
        // become Invalid so on_show_start picks a fresh variant, and IsDeclined becomes false.
        HUDTop.set_unlocked(CurrencyType.Premium, true);

        clear();

        PriceStatus = PriceStatus.Invalid;

        IsDeclined = false;

        CurrentVariant = Variant.Invalid;

        m_callback = callback;
        m_currency_delta = currency_delta;
        m_widget_quest = widget_quest;

        base.show(args);
    }

    private bool is_variant_available(Variant variant)
    {
        // Timed variants are excluded until more than 60*60*4 has elapsed on Main.CurrentTime
        // since they were last chosen; a time never stored reads as 0, which passes. Variants
        // without a timestamp key skip this check.
        bool out_time_window = SAVE_KEY_VARIANT_TIME.ContainsKey(variant) ? Main.CurrentTime - SaveSystem.get_double(SAVE_KEY_VARIANT_TIME[variant], 0) > ((60 * 60 * 4)) : true;
        if (!out_time_window) { return false; }

        // Default, CurrencyPremium, StarterPack and Festival decide availability here; only Quest,
        // CurrencySoft and Invalid reach the limit test.
        switch (variant)
        {
            case Variant.Default: return true;
            case Variant.CurrencyPremium: return IsIncentAvailable;
            case Variant.StarterPack: return StarterPack.IsAvailable;
            case Variant.Festival: return FestivalManager.IsAvailable && FestivalManager.FeatureState == FeatureState.Active;
        }

        // Quest and CurrencySoft need a stored delta under 10, a video ready, and fewer than
        // VARIANT_LIMIT showings today, so a count of 3 blocks them. Each also requires the popup
        // to have been opened from one of its listed sources.
        bool is_under_limit = m_currency_delta != null
            && m_currency_delta.Amount < 10
            && IncentivizeManager.IsVideoAvailable
            && get_variant_count(LineageManager.ActiveLineageType, variant) < VARIANT_LIMIT;

        switch (variant)
        {
            case Variant.Quest: return is_under_limit && (ShowSource == UISource.WidgetScrollableQuestButtonSkip || ShowSource == UISource.WidgetScrollableQuestButtonSkipToken);
            case Variant.CurrencySoft: return is_under_limit && (ShowSource == UISource.WidgetProductCurrencySoftExchange || ShowSource == UISource.WidgetProductCurrencySoft_00 || ShowSource == UISource.WidgetProductCurrencySoft_01);
            default: return false;
        }
    }

    private void populate_currency_premium()
    {
        // Shows the premium video offer, with VIDEO_AMOUNT in the text.
        NGUITools.SetActive(m_display_currency_premium, true);

        UIHelper.set_loc(m_label_description, "DESCRIPTION_NOT_ENOUGH_CURRENCY_PREMIUM_VIDEO", VIDEO_AMOUNT);
    }

    private void populate_currency_soft()
    {
        NGUITools.SetActive(m_display_currency_soft, true);

        CurrencyType type = LineageManager.ActiveCurrencySoft;
        // Same ProfitPerSecondNoTimedBonus × 1800 amount as the CurrencySoft video reward, so the
        // offer matches what is granted.
        CurrencyDelta currency_delta = new CurrencyDelta(type, HabitatManager.ProfitPerSecondNoTimedBonus * 3600 * 0.5, CurrencySource.NotEnoughCurrency);
        UIHelper.set_loc(m_label_description, "DESCRIPTION_GET_FREE", StringHelper.build_string(currency_delta));
    }

    private void populate_default()
    {
        NGUITools.SetActive(m_display_default, true);
    }

    private void populate_festival()
    {
        NGUITools.SetActive(m_display_festival, true);

        // Picks the festival product for the current price tier, refreshes it and records its IAP
        // type in ProductType before filling the widget.
        PriceTier price_tier = ProductManager.get_price_tier();
        ProductCurrencyPremium product_festival = ProductManager.get_product_festival(price_tier);

        product_festival.refresh();
        ProductType = product_festival.ProductTypeIAP;

        m_widget_product_festival.populate(product_festival);
    }

    private void populate_quest()
    {
        NGUITools.SetActive(m_display_quest, true);

        UIHelper.set_loc(m_label_description, "DESCRIPTION_QUEST_SKIP_FREE");
    }

    private void populate_starter_pack()
    {
        NGUITools.SetActive(m_display_starter_pack, true);

        // Fills the starter pack widget from StarterPack.Product.
        m_widget_product_starter_pack.populate(StarterPack.Product);
    }
}
