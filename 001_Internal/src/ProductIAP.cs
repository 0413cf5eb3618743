/*
 * Represents an in-app purchase product backed by an IAPOffer that is looked up by offer and sale
 * name. setup subscribes to purchase-success events, derives the price tier from the offer's USD
 * price and reads the base premium amount from the offer's consumable info under OfferKey.
 * finalize_purchase stores the source and purchase type in static fields and starts the store
 * purchase. When the success event arrives with a matching OfferID, on_purchase_successful passes
 * those values to the base class and resets them. Display strings are built lazily from the
 * offer's price text and cached in fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

[Serializable]
public abstract class ProductIAP : ProductBase
{
    protected const string OFFER_ID_PACK_TEMPLATE = "{0}{1}";
    protected const string OFFER_ID_SALE_TEMPLATE = "{0}Sale{1}";

    protected abstract string OfferKey
    {
        get;
    }

    protected abstract string OfferName
    {
        get;
    }

    protected abstract string SaleName
    {
        get;
    }

    [SerializeField]
    protected ProductTypeIAP m_product_type = ProductTypeIAP.Invalid;
    /// <summary>
    /// Static, so it is shared by every IAP product: finalize_purchase sets it, and
    /// on_purchase_successful reads and clears it.
    /// </summary>
    private static ValidationBehavior s_product_source;
    /// <summary>
    /// An empty string also means "not built yet", so an empty cached value is rebuilt on every
    /// read.
    /// </summary>
    private string m_display_price_appraisal = string.Empty;
    private string m_display_price_amount = string.Empty;
    private string m_display_price_prefix = string.Empty;
    private int m_base_amount;
    private bool m_is_available = true;
    private static PurchaseType s_purchase_type = PurchaseType.Invalid;


    #region Properties
    public PriceTier PriceTier
    {
        get;
        private set;
    }

    public override bool IsAvailable
    {
        // Offer is resolved again on each read, so availability can change without this flag
        // changing.
        get { return ((m_is_available) && (Offer != null)); }
        set { m_is_available = value; }
    }

    public string Appraisal
    {
        get
        {
            if (String.IsNullOrEmpty(m_display_price_appraisal))
            {
                build_appraisal();
            }

            return (m_display_price_appraisal);
        }
    }

    public virtual CurrencyType CurrencyType
    {
        get { return (CurrencyType.Invalid); }
    }

    public override string DisplayPrice
    {
        get
        {
            // A prefix longer than one character gets a separating space, and a one-character
            // prefix does not: "$" gives "$4.99". When both prefix and amount are empty, the
            // localized buy label is shown instead.
            string per_currency_premiume = string.Format("{0}{1}{2}", DisplayPricePrefix, DisplayPricePrefix.Length > 1 ? " " : String.Empty, DisplayPriceAmount);

            if (string.IsNullOrEmpty(per_currency_premiume))
            {
                return Localization.Get("LABEL_BUY");
            }

            return per_currency_premiume;
        }
    }

    public string DisplayPriceAmount
    {
        get
        {
            if (string.IsNullOrEmpty(m_display_price_amount))
            {
                build_display_price();
            }
            return m_display_price_amount;
        }
    }

    public string DisplayPricePrefix
    {
        get
        {
            if (string.IsNullOrEmpty(m_display_price_prefix))
            {
                build_display_price();
            }
            return m_display_price_prefix;
        }
    }

    public override bool IsOnSale
    {
        get { return CurrencyPremiumSale.IsAvailable; }
    }

    public IAPOffer Offer
    {
        get { return IAPHelper.get_offer(OfferName, SaleName); }
    }

    public ProductTypeIAP ProductTypeIAP
    {
        get
        {
            return (m_product_type);
        }
    }
    #endregion


    public override void setup()
    {
        base.setup();
        IAPHelper.on_iap_purchase_successful_event += on_iap_purchase_successful_listener;
        PriceTier = PriceTier.One;

        // The tier One price stays in use only when there is no offer. If the text does not parse,
        // TryParse writes 0 to usd, and 0 is then passed to get_price_tier.
        float usd = ProductManager.USD_PRICE[PriceTier.One];

        if (Offer != null)
        {
            // The invariant culture makes "4.99" parse the same way on any device locale.
            if (!float.TryParse(Offer.USDPrice, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out usd))
            {
            }
        }

        PriceTier = ProductManager.get_price_tier(usd);

        Dictionary<string, int> c_info = Offer != null ? Offer.get_consumable_info() : null;

        // TryGetValue writes m_base_amount, setting it to 0 when OfferKey is missing. When c_info
        // is null, the field keeps its previous value.
        if (c_info != null && !c_info.TryGetValue(OfferKey, out m_base_amount) && !Offer.has_entitlements())
        {
        }
        
        // Gifts are set up last, after the tier and base amount are known.
        setup_gifts();
    }

    public override void finalize_purchase(params object[] args)
    {
        // Kept in static fields so they are still available when the asynchronous success event
        // arrives.
        s_product_source = ZooHelper.get<ValidationBehavior>(args);
        s_purchase_type = ZooHelper.get_enum<PurchaseType>(args, PurchaseType.Default);

        if (Offer != null)
        {
            Offer.purchase(MetricsManager.get_product_data(s_product_source), null);
        }
    }

    public double get_amount(CurrencyType currency_type = CurrencyType.Premium, bool include_gifts = true, bool include_vip = true)
    {
        double currency_premiume = 0;

        if (EnumHelper.is_currency_premium(currency_type))
        {
            currency_premiume += m_base_amount;
            if (include_vip)
            {
                // The VIP bonus is rounded up. For a base of 100 and a coefficient of 0.155,
                // ceil(15.5) = 16 is added, giving 116. For a non-premium currency, only gift
                // amounts count.
                currency_premiume += Math.Ceiling(VIPManager.CoefficientCurrencyPremium * m_base_amount);
            }
        }

        if (include_gifts && Gifts != null)
        {
            currency_premiume += ZooHelper.get_amount(Gifts, currency_type, include_vip);
        }
        return currency_premiume;
    }

    /// <summary>
    /// Get the value of free CurrencyPremium on OnSale for this LTO
    /// </summary>
    /// <returns>Percent as a fraction, e.g. 0.02</returns>
    public float get_percent_free()
    {
        float result;
        int current_amount = 0;
        int original_amount = 0;

        if (!IsOnSale)
        {
            return 0;
        }

        IAPOffer offer_sale = IAPHelper.get_offer(SaleName, null);
        if (offer_sale == null)
        {
            return 0;
        }

        IAPOffer offer = IAPHelper.get_offer(OfferName, null);
        if (offer == null)
        {
            return 0;
        }

        Dictionary<string, int> c_info = offer_sale.get_consumable_info();

        // The sale offer's amount is compared with the regular offer's amount under the same key.
        if (!c_info.TryGetValue(OfferKey, out current_amount))
        {
            return 0;
        }

        c_info = offer.get_consumable_info();

        if (!c_info.TryGetValue(OfferKey, out original_amount))
        {
            return 0;
        }

        // For example, a sale amount of 120 against an original of 100 gives (120 - 100) / 100 =
        // 0.2.
        result = (float)(current_amount - original_amount) / (float)original_amount;

        return result;
    }

    public override string get_sprite_name()
    {
        return (SpriteHelper.get_sprite_name(m_product_type));
    }

    #region Private and Protected Methods
    protected virtual ABVariableInt get_abv(GiftWithPurchaseType gift_with_purchase_type)
    {
        return null;
    }

    protected virtual void on_purchase_successful()
    {
        // The values stored by finalize_purchase are forwarded, then reset so that the next
        // purchase starts without them.
        base.finalize_purchase(s_purchase_type, s_product_source);
        s_product_source = null;
        s_purchase_type = PurchaseType.Invalid;
    }

    protected virtual void setup_gifts()
    {
        //Setup the gifts
        foreach (GiftWithPurchase gift in Gifts)
        {
            // The loop stops at the first gift whose setup returns false, and the gifts after it
            // are not set up.
            if (!gift.setup())
            {
                break;
            }
        }
    }


    protected void setup_gift(GiftWithPurchaseType gift_with_purchase_type)
    {
        // The base implementation returns null, so nothing is added unless a subclass overrides
        // get_abv.
        ABVariableInt value = get_abv(gift_with_purchase_type);

        if (value == null)
        {
            return;
        }

        GiftWithPurchase gift_with_purchase = CollectionHelper.find<GiftWithPurchase>(Gifts, (GiftWithPurchase x) => { return (x.GiftWithPurchaseType == gift_with_purchase_type); });

        if (gift_with_purchase == null)
        {
            return;
        }

        // The amount is added in this product's CurrencyType, which is Invalid unless a subclass
        // overrides it.
        gift_with_purchase.add_amount(CurrencyType, value.Value, CurrencySource.GiftWithPurchase);
    }
    #endregion

    private void build_appraisal()
    {
        double appraisal = 0;
        // The base amount is valued at the per-unit premium price, and each gift's appraised value
        // is added to it.
        appraisal += m_base_amount * ProductManager.calculate_price_per_currency_premium();

        for (int index = 0; index < Gifts.Length; ++index)
        {
            GiftWithPurchase gift = Gifts[index];
            if (gift != null)
            {
                appraisal += gift.appraise();
            }
        }

        // The total is rounded up to a whole number and 0.01 is taken off: 7.3 becomes 8, then
        // 7.99.
        appraisal = Math.Ceiling(appraisal) - 0.01;

        m_display_price_appraisal = string.Format("{0}{1}{2}", DisplayPricePrefix, DisplayPricePrefix.Length > 1 ? " " : String.Empty, appraisal.ToString("0.00"));

        // When the store price uses a comma, the decimal point is swapped to match, so "7.99"
        // becomes "7,99".
        if (DisplayPrice.Contains(","))
        {
            m_display_price_appraisal = m_display_price_appraisal.Replace('.', ',');
        }
    }

    private void build_display_price()
    {
        // The editor shows the USD price text, while devices show the store's localized price.
        string price = Offer == null ? string.Empty : (Application.isEditor ? Offer.USDPrice : Offer.Price);

        if (string.IsNullOrEmpty(price))
        {
            m_display_price_appraisal = string.Empty;
            m_display_price_amount = string.Empty;
            m_display_price_prefix = string.Empty;
            return;
        }

        StringBuilder builder_prefix = new StringBuilder(price.Length);
        StringBuilder builder_price = new StringBuilder(price.Length);

        for (int index = 0; index < price.Length; ++index)
        {
            char c = price[index];

            // Digits and separators form the amount. Other characters become the prefix only if
            // they come before the first digit, and the rest are dropped. "€4,99" gives prefix "€"
            // and amount "4,99"; "4.99 €" gives amount "4.99" and an empty prefix.
            if (Char.IsDigit(c) || (c == '.') || (c == ','))
            {
                builder_price.Append(c);
            }
            else if (builder_price.Length == 0)
            {
                builder_prefix.Append(c);
            }
        }

        m_display_price_amount = builder_price.ToString();
        m_display_price_prefix = builder_prefix.ToString();
    }

    private void on_iap_purchase_successful_listener(IAPOffer offer)
    {
        // Every instance receives each success event, so events for other offers are ignored here.
        if ((offer == null) || (Offer == null))
        {
            return;
        }

        if (offer.OfferID != Offer.OfferID)
        {
            return;
        }

        on_purchase_successful();
    }
}
