/*
 * A reward-video product for festivals with two variants, chosen by product type. The currency
 * variant grants m_value of the festival's active currency. The profit variant adds m_duration to
 * a saved timed effect that is registered as a habitat profit coefficient for the festival
 * currency. Each watch sets TimeAvailable to Main.Midnight, and a running profit effect must also
 * have run out before the next watch. Save keys are built from SaveKeyBase in setup, so setup must
 * run before TimeAvailable is read or a purchase is made.
 */
using System;
using UnityEngine;

public class ProductFestivalVideo : ProductStandard
{
    #region FIELDS
    [SerializeField]
    private double m_value;
    [SerializeField]
    private double m_duration;
    /// <summary>
    /// Built lazily by CurrencyDelta and reused afterwards, so a later change of festival currency
    /// does not update it.
    /// </summary>
    private CurrencyDelta m_currency_delta;
    private TimedEffect m_timed_effect;
    private string m_save_key_time_available;
    #endregion FIELDS

    #region EVENTS
    public static event Action<ProductFestivalVideo, ValidationBehavior> on_product_festival_video_purchased_event;
    #endregion EVENTS
    #region PROPERTIES
    public RewardCurrency Reward { get; private set; }
    /// <summary>
    /// The profit variant reports its duration as its amount, and the currency variant reports its
    /// value.
    /// </summary>
    public override double Amount { get { return m_product_type == ProductType.FestivalVideoProfit ? m_duration : m_value; } }
    public static bool IsAnyAvailable
    {
        get
        {
            if (FestivalManager.FeatureState != FeatureState.Active)
            {
                return false;
            }

            foreach (ProductFestivalVideo product in ProductManager.get<ProductFestivalVideo>())
            {
                if (product.IsAvailable)
                {
                    return true;
                }
            }

            return false;
        }
    }
    /// <summary>
    /// All three must hold: no profit effect still running, the saved next-available time has
    /// passed, and a video can be shown.
    /// </summary>
    public override bool IsAvailable { get { return SecondsRemaining <= 0 && TimeAvailable < Main.CurrentTime && IncentivizeManager.IsVideoAvailable; } }
    public override string ConfirmDescription_00 { get { return string.Empty; } }
    public override string ConfirmDescription_01 { get { return string.Empty; } }
    public double Duration { get { return m_duration; } }
    public CurrencyDelta CurrencyDelta
    {
        get
        {
            if (m_product_type != ProductType.FestivalVideoCurrency)
            {
                return null;
            }

            // This stays null while the festival has no valid currency, so callers get null until
            // one is set.
            if (m_currency_delta == null && FestivalManager.ActiveCurrencyType != CurrencyType.Invalid)
            {
                m_currency_delta = new CurrencyDelta(FestivalManager.ActiveCurrencyType, m_value, CurrencySource.VideoFestival);
            }

            return m_currency_delta;
        }
    }
    public override CurrencySource CurrencySource { get { return CurrencySource.ProductFestivalVideo; } }
    /// <summary>
    /// Reports 0 when no timed effect exists, as for the currency variant, so that variant is never
    /// blocked by an effect.
    /// </summary>
    public double SecondsRemaining { get { return m_timed_effect != null ? m_timed_effect.SecondsRemaining : 0; } }
    public double TimeAvailable
    {
        get
        {
            return SaveSystem.get_double(m_save_key_time_available);
        }
        private set
        {
            SaveSystem.set_double(m_save_key_time_available, value);
        }
    }
    #endregion PROPERTIES

    #region METHODS
    public override void setup()
    {
        base.setup();

        m_save_key_time_available = SaveKeyBase + "TimeAvailable";
        if (m_product_type == ProductType.FestivalVideoProfit)
        {
            string save_key_base = SaveKeyBase + "TimedEffect";
            // The profit effect is created with m_value under its own save key and registered with
            // the habitat manager at setup as well as after each purchase.
            m_timed_effect = new TimedEffect(save_key_base, m_value);
            HabitatManager.add_timed_effect_coefficient(FestivalManager.ActiveCurrencyType, m_timed_effect);
        }
    }

    public double get_bonus(double value, double time)
    {
        // Delegates to the timed effect to compute the coefficient for the given value and time.
        return m_timed_effect.get_coefficient(value, time);
    }
    #region OVERRIDES
    public override void finalize_purchase(params object[] args)
    {
        if (!finalize_purchase_price(args))
        {
            return;
        }

        if (!IsAvailable)
        {
            return;
        }

        // The next watch is allowed only after Main.Midnight, and this time is saved before the
        // reward is granted.
        TimeAvailable = Main.Midnight;
        if (m_product_type == ProductType.FestivalVideoCurrency)
        {
            // Wraps the festival currency delta in a video-festival reward and claims it at once.
            Reward = new RewardCurrency(CurrencyDelta, RewardSource.VideoFestival);
            Reward.claim();
        }

        if (m_product_type == ProductType.FestivalVideoProfit)
        {
            // Extends the effect by m_duration seconds, then registers it again with the habitat
            // manager for the festival currency.
            m_timed_effect.add_time(m_duration);
            HabitatManager.add_timed_effect_coefficient(FestivalManager.ActiveCurrencyType, m_timed_effect);
        }

        base.finalize_purchase(args);
    }
    public override void localize_strings()
    {
        base.localize_strings();

        // Only the two video types set a display name here; any other type keeps the base name.
        switch (m_product_type)
        {
            case ProductType.FestivalVideoCurrency:
                {
                    m_display_name_localized = StringHelper.build_string(FestivalManager.ActiveCurrencyType, m_value);
                    break;
                }
            case ProductType.FestivalVideoProfit:
                {
                    m_display_name_localized = Localization.Format("PHRASE_PROFIT", StringHelper.to_string(m_value));
                    break;
                }
        }
    }
    protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
    {
        if (on_product_festival_video_purchased_event != null)
        {
            on_product_festival_video_purchased_event(this, source);
        }
    }
    #endregion OVERRIDES
    #endregion METHODS
}
