/*
 * A gacha spin product per tier that awards a random animal through AnimalGachaManager. A spin can
 * be bought at the perk-adjusted default price, for a tier token, or for the free price, which
 * Gift shares. Only the bronze tier is time-based and offers a free spin behind a saved cooldown.
 * finalize_purchase charges the chosen price, refunds it if no animal is awarded, and starts the
 * cooldown after a successful free spin. Static helpers map tiers to product and token types and
 * find the habitat unlocked most recently within one day.
 */
using System;
using UnityEngine;

public class ProductGacha : ProductStandard
{
    #region CONSTANTS
    private const string SAVE_KEY_IS_SURPRESSING_RECENT = "ProductGacha::IsSuppressingRecent";
    /// <summary>
    /// A single global key that only time-based (bronze) instances read or write.
    /// </summary>
    private const string SAVE_KEY_TIME_AVAILABLE = "ProductGacha::TimeAvailable";
    private const double SECONDS_RECENT = TimeHelper.SECONDS_IN_DAY;
    #endregion CONSTANTS

    #region FIELDS
    [SerializeField]
    private CurrencyDelta m_price_free;
    [SerializeField]
    private CurrencyDelta m_price_token;
    /// <summary>
    /// The unperked default price is captured in setup, so update_price always discounts from it
    /// and discounts never compound.
    /// </summary>
    private CurrencyDelta m_price_default;
    [HideInInspector]
    [SerializeField]
    private TierType m_tier_type = TierType.Invalid;
    #endregion FIELDS

    #region EVENTS
    public static event Action<ProductGacha> on_product_gacha_time_changed_event;
    public static event Action<ProductGacha, ValidationBehavior> on_product_gacha_purchased_event;
    #endregion EVENTS

    #region PROPERTIES
    /// <summary>
    /// Set from the arguments on every finalize_purchase call, including calls that then return
    /// early.
    /// </summary>
    public PurchaseType PurchaseType { get; private set; }
    public override double Amount { get { return 1; } }
    public override CurrencySource CurrencySource { get { return CurrencySource.ProductGacha; } }
    public override bool IsAvailable { get { return true; } }
    public bool IsFreeSpinAvailable
    {
        get
        {
            return IsTimeBased && SecondsRemaining <= 0;
        }
    }
    public bool IsFreeSpinOnCooldown
    {
        get
        {
            return IsTimeBased && SecondsRemaining > 0;
        }
    }
    public bool IsTimeBased { get { return TierType == TierType.Bronze; } }
    public override LineageType LineageType { get { return LineageManager.ActiveLineageType; } }
    public CurrencyDelta PriceToken { get { return m_price_token; } }
    public double SecondsRemaining
    {
        get
        {
            if (!IsTimeBased)
            {
                return 0;
            }

            // Becomes negative once the cooldown end has passed, which the free-spin checks treat
            // as ready.
            return TimeAvailable - Main.CurrentTime;
        }
    }
    public TierType TierType { get { return m_tier_type; } }
    public double TimeAvailable
    {
        get
        {
            // Non-bronze tiers always read 0, and the setter ignores writes for them.
            return IsTimeBased ? SaveSystem.get_double(SAVE_KEY_TIME_AVAILABLE) : 0;
        }
        private set
        {
            if (IsTimeBased)
            {
                SaveSystem.set_double(SAVE_KEY_TIME_AVAILABLE, value);
            }
        }
    }
    #endregion PROPERTIES

    #region METHODS
    public static AnimalType[] get_animal_types_unlocked_recently()
    {
        HabitatType active_habitat_type = HabitatType.Invalid;
        return get_animal_types_unlocked_recently(out active_habitat_type);
    }

    /// <summary>
    /// Among habitats whose unlock time is positive and no more than one day old, the latest one is
    /// chosen. For example, unlocks 2 h and 5 h ago pick the 2 h one, and an unlock 30 h ago is
    /// ignored. With no match, Invalid is passed on to the habitat manager.
    /// </summary>
    public static AnimalType[] get_animal_types_unlocked_recently(out HabitatType habitat_type_recent)
    {
        double last_update = 0;
        int num_habitat_types = EnumList.HABITAT_TYPE.Length;
        habitat_type_recent = HabitatType.Invalid;
        for (int habitat_index = 0; habitat_index < num_habitat_types; ++habitat_index)
        {
            HabitatType habitat_type = EnumList.HABITAT_TYPE[habitat_index];
            double habitat_time_get = HabitatManager.get_time_unlocked(habitat_type);

            // An unlock time of zero or less means the habitat is not unlocked and is skipped.
            if (habitat_time_get <= 0 || Main.CurrentTime - habitat_time_get > SECONDS_RECENT)
            {
                continue;
            }

            if (habitat_type_recent == HabitatType.Invalid || last_update < habitat_time_get)
            {
                last_update = habitat_time_get;
                habitat_type_recent = habitat_type;
            }
        }

        return HabitatManager.get_animal_types_unlocked(habitat_type_recent);
    }

    public static bool is_any_animal_type_unlocked_recently()
    {
        HabitatType habitat_type_recent = HabitatType.Invalid;
        AnimalType[] animal_types_container = get_animal_types_unlocked_recently(out habitat_type_recent);

        return animal_types_container.Length > 0;
    }

    public static ProductType get_product_type(TierType tier_type)
    {
        switch (tier_type)
        {
            case TierType.Bronze:
                return ProductType.GachaBronze;
            case TierType.Silver:
                return ProductType.GachaSilver;
            case TierType.Gold:
                return ProductType.GachaGold;
        }

        // Any tier other than bronze, silver or gold maps to Invalid.
        return ProductType.Invalid;
    }

    public static CurrencyDelta get_price(TierType tier_type, PurchaseType purchase_type)
    {
        return ProductManager.get_price<ProductGacha>(tier_type, purchase_type);
    }

    public static CurrencyType get_token_type(TierType tier_type)
    {
        switch (tier_type)
        {
            case TierType.Bronze:
                return CurrencyType.TokenGachaBronze;
            case TierType.Silver:
                return CurrencyType.TokenGachaSilver;
            case TierType.Gold:
                return CurrencyType.TokenGachaGold;
        }

        return CurrencyType.Invalid;
    }

    public override void setup()
    {
        base.setup();

        // A cooldown end more than one day ahead is moved to Main.Midnight unless the player is
        // flagged as a time cheater. For example, an end 40 h away is reset.
        if (SecondsRemaining > SECONDS_RECENT && !Main.IsTimeCheater)
        {
            TimeAvailable = Main.Midnight;
        }

        // The default price is taken after base.setup, so it holds the configured unperked price.
        m_price_default = m_price;

        clamp_tier_type();
    }

    #region OVERRIDES
    public override void finalize_purchase(params object[] args)
    {
        // A missing purchase type in the arguments yields Invalid.
        PurchaseType = ZooHelper.get_enum(args, PurchaseType.Invalid);
        // m_price is overwritten with the chosen type's price so that finalize_purchase_price
        // charges it. It keeps that price, or INVALID, until update_price(Default) rebuilds it.
        m_price = get_price(PurchaseType);
        if (PurchaseType == PurchaseType.Invalid)
        {
            return;
        }

        // A free spin is refused while on cooldown, and always on non-bronze tiers, because
        // IsFreeSpinAvailable requires time-based.
        if (PurchaseType == PurchaseType.Free && !IsFreeSpinAvailable)
        {
            return;
        }

        bool is_free = PurchaseType == PurchaseType.Free;
        if (!finalize_purchase_price(args))
        {
            return;
        }

        // If no animal is awarded, the amount just charged is added back.
        if (!award_animal())
        {
            CurrencyManager.add_amount(m_price);
            return;
        }

        if (is_free)
        {
            // The cooldown starts only after a successful free spin.
            set_cooldown(AnimalGachaManager.CooldownFreeSpin);
        }

        base.finalize_purchase(args);
    }

    #endregion OVERRIDES

    public PurchaseType get_active_purchase_type()
    {
        // Priority is token first, then free spin, then the default price, so held tokens are used
        // before a free spin.
        if (CurrencyManager.has_amount(m_price_token))
        {
            return PurchaseType.Token;
        }

        if (IsFreeSpinAvailable)
        {
            return PurchaseType.Free;
        }

        return PurchaseType.Default;
    }

    public CurrencyDelta get_price(PurchaseType purchase_type)
    {
        switch (purchase_type)
        {
            case PurchaseType.Default:
                return m_price;
            case PurchaseType.Free:
            // Gift spins use the same price as free spins.
            case PurchaseType.Gift:
                return m_price_free;
            case PurchaseType.Token:
                return m_price_token;
        }

        return CurrencyDelta.INVALID;
    }

    public override string get_sprite_name()
    {
        // Without a token price, the base sprite is used instead of the token's currency sprite.
        if (m_price_token == null)
        {
            return base.get_sprite_name();
        }

        return SpriteHelper.get_sprite_name(m_price_token.CurrencyType);
    }

    public void update_price(PurchaseType purchase_type)
    {
        // Only the default price is adjusted by perks; other purchase types are left as
        // configured.
        if (purchase_type != PurchaseType.Default)
        {
            return;
        }

        IsAffectedByPerk = false;

        double price_amount = m_price_default.Amount;
        double perk_value = PerkManager.get_total_value(PerkType.PriceProduct, ProductType);
        // A perk value strictly between 0 and 1 multiplies the price. For example, 100 × 0.333 =
        // 33.3, which rounds up to 34.
        if (perk_value > 0 && perk_value < 1)
        {
            price_amount *= perk_value;
            IsAffectedByPerk = true;
        }

        // The adjusted price is always built in Premium currency, whatever currency the default
        // price used.
        m_price = new CurrencyDelta(CurrencyType.Premium, Math.Ceiling(price_amount), CurrencySource.ProductGacha);
    }

    /// <summary>
    /// Succeeds only if the manager awards an animal for the active lineage and tier and then has a
    /// selected definition.
    /// </summary>
    private bool award_animal()
    {
        // Reward to current player
        return AnimalGachaManager.award_animal(LineageManager.ActiveLineageType, m_tier_type) && AnimalGachaManager.SelectedDefinition != null;
    }

    private void clamp_tier_type()
    {
        switch (m_tier_type)
        {
            case TierType.Bronze:
            case TierType.Silver:
            case TierType.Gold:
                break;
            default:
                // Invalid and any other tier fall back to Bronze.
                m_tier_type = TierType.Bronze;
                break;
        }
    }

    protected override void send_product_purchased_event(ValidationBehavior source, params object[] args)
    {
        if (on_product_gacha_purchased_event != null)
        {
            on_product_gacha_purchased_event(this, source);
        }
    }

    private void set_cooldown(double cooldown)
    {
        // The cooldown counts from the current time, and listeners are told the new time after it
        // is saved.
        TimeAvailable = Main.CurrentTime + cooldown;

        if (on_product_gacha_time_changed_event != null)
        {
            on_product_gacha_time_changed_event(this);
        }
    }
    #endregion METHODS
}
