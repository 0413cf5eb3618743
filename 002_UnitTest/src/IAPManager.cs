/*
 * Singleton MonoBehaviour that owns the store's offers and the platform purchase backend, and
 * relays backend events to static C# events that other code subscribes to. Awake gathers the
 * IAPOffer components beside it, picks an IAPPlatformAmazon or IAPPlatformGoogle object and hands
 * it to every offer. initialize must then be called to wire the platform events, start the receipt
 * manager and start the platform, waiting for network connectivity if needed. Successful purchases
 * update a per-session flag, a lifetime flag and a highest-price record; the last two are kept in
 * PlayerPrefs. A static whitelist of metric keys lets parse_metric_data filter metric
 * dictionaries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class IAPManager : MonoBehaviour, IEnumerable<IAPOffer>
{
    public static readonly string IAP_ASSET_NAME = "IAPManager";
    public static readonly string IAP_ASSET_PATH = "Assets/Resources/IAPManager.prefab";
    private static readonly string IAP_MANAGER_NAME = "IAPManager";

    /// <summary>
    /// Keys that parse_metric_data always keeps; add_generic_metric_parameter_keys skips them
    /// because they already pass the filter. The list can use the constants declared below because
    /// constants are compile-time values.
    /// </summary>
    private static readonly List<string> BASE_METRIC_PARAMETER_KEYS = new List<string>()
                                                                {
                                                                    METRIC_OFFER_KEY,
                                                                    METRIC_PRODUCT_ID_KEY,
                                                                    METRIC_PRODUCT_TYPE_KEY,
                                                                    METRIC_PRICE_KEY,
                                                                    METRIC_USD_PRICE_KEY,
                                                                    METRIC_CURRENCY_CODE_KEY,
                                                                    METRIC_ERROR_KEY,
                                                                    METRIC_PACKAGE_NAME_KEY,
                                                                    METRIC_RETURN_CODE_KEY,
                                                                    METRIC_ADDITIONAL_DATA_KEY,
                                                                };

    [SerializeField]
    private string m_offer_spreadsheet_name = string.Empty;

    [SerializeField]
    private string m_price_point_spreadsheet_name = string.Empty;

    /// <summary>
    /// Static, so subscribers don't need the instance; each is raised only by its matching
    /// *_internal relay, and only after initialize has hooked that relay to the platform.
    /// </summary>
    public static event Action on_initialized_event = null;
    public static event Action on_restore_transactions_successful_event = null;
    public static event Action<string> on_restore_transactions_failed_event = null;
    public static event Action<string> on_purchase_initiated_event = null;
    public static event Action<IAPOffer> on_purchase_successful_event = null;
    public static event Action<string> on_purchase_failed_event = null;
    public static event Action<IAPReceipt, IAPOffer> on_receipt_validated_event = null;
    public static event Action<IAPReceipt> on_receipt_invalidated_event = null;

    static private bool s_debug_bypass_iap = false;
    /// <summary>
    /// Reads true only when DebugManager.IsDeveloperDevice holds and the flag is set; on any other
    /// device the setter leaves the flag unchanged.
    /// </summary>
    static public bool DebugBypassIAP
    {
        get { return DebugManager.IsDeveloperDevice && s_debug_bypass_iap; }
        set
        {
            if (DebugManager.IsDeveloperDevice)
            {
                s_debug_bypass_iap = value;
            }
        }
    }

    /// <summary>
    /// Whitelist of extra metric keys, starting with Type and Source and growing through
    /// add_generic_metric_parameter_keys; being static, additions apply to every later
    /// parse_metric_data call for the rest of the run.
    /// </summary>
    static private readonly List<string> m_generic_metric_parameters = new List<string>()
                                                                       {
                                                                            "Type",
                                                                            "Source"
                                                                       };

    public const string METRIC_OFFER_KEY = "Offer";
    public const string METRIC_PRODUCT_ID_KEY = "ProductID";
    public const string METRIC_PRODUCT_TYPE_KEY = "ProductType";
    public const string METRIC_PRICE_KEY = "Price";
    public const string METRIC_USD_PRICE_KEY = "USDPrice";
    public const string METRIC_CURRENCY_CODE_KEY = "CurrencyCode";
    public const string METRIC_ERROR_KEY = "Error";
    public const string METRIC_PACKAGE_NAME_KEY = "PackageName";
    public const string METRIC_RETURN_CODE_KEY = "ReturnCode";
    public const string METRIC_ADDITIONAL_DATA_KEY = "AdditionalData";
    public const string METRIC_TOKEN_KEY = "Token";
    public const string METRIC_ORDER_ID_KEY = "OrderID";
    public const string METRIC_TRANSACTION_ID_KEY = "TransactionID";
    public const string METRIC_PURCHASE_TIME_KEY = "PurchaseTime";
    public const string METRIC_RECEIPT_KEY = "Receipt";
    public const string METRIC_RECEIPT_ID_KEY = "ReceiptID";
    public const string METRIC_SEND_COUNT_KEY = "SendCount";
    public const string METRIC_PLATFORM_KEY = "Platform";
    public const string METRIC_QUANTITY_KEY = "Quantity";
    public const string METRIC_EVENT_KEY = "Event";
    public const string METRIC_FUNCTION_KEY = "Function";
    public const string METRIC_VALUE_KEY = "Value";
    public const string METRIC_COUNT_KEY = "Count";
    public const string METRIC_GOOGLE_PURCHASE_KEY = "GooglePurchase";

    /// <summary>
    /// Filled once in Awake from IAPOffer components on the same GameObject; nothing in this class
    /// adds offers later.
    /// </summary>
    private List<IAPOffer> m_offers = new List<IAPOffer>();

    /// <summary>
    /// Seconds between network checks in init_coroutine.
    /// </summary>
    private const float INIT_COROUTINE_CHECK_INTERVAL = 10f;

    /// <summary>
    /// Private so other code can't use new; instances come from Unity through the prefab, an
    /// existing scene object or AddComponent.
    /// </summary>
    private IAPManager()
    {
    }

    const string LIFETIME_PURCHASE_MADE_KEY = "LIFETIME_PURCHASE_MADE";
    /// <summary>
    /// PlayerPrefs key for the highest single offer price, in local currency, seen in a successful
    /// purchase.
    /// </summary>
    const string IAP_MAX_AMOUNT_SPENT_IN_LOCAL_CURRENCY_KEY = "CyleBex.IAP.MaxAmountSpentInLocalCurrency";
    bool m_has_made_purchase_ever;
    /// <summary>
    /// Reset to false by on_resume_listener when a resume starts a new session; never persisted.
    /// </summary>
    bool m_has_made_purchase_this_session;

    public string OfferSpreadsheetName { get { return m_offer_spreadsheet_name; } }
    public string PricePointSpreadsheetName { get { return m_price_point_spreadsheet_name; } }

    static private IAPManager s_instance = null;
    /// <summary>
    /// Lazy lookup: first a scene object named IAPManager, else a copy of the Resources prefab, and
    /// the component is added if that object lacks one. Awake may already have set s_instance, in
    /// which case it is returned directly. Naming the new copy lets a later GameObject.Find locate
    /// it.
    /// </summary>
    static public IAPManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject store_object = GameObject.Find(IAP_MANAGER_NAME);

                if (store_object == null)
                {
                    UnityEngine.Object obj = Resources.Load(IAP_ASSET_NAME);
                    store_object = Instantiate(obj) as GameObject;
                    store_object.name = IAP_MANAGER_NAME;
                }

                s_instance = store_object.GetComponent<IAPManager>();

                if (s_instance == null)
                {
                    s_instance = store_object.AddComponent<IAPManager>();
                }
            }

            return s_instance;
        }
    }
    
    private IIAPPlatform m_iap_platform;
    private IIAPPlatform IAP { get { return m_iap_platform; } }

    private bool m_is_manager_initialized;
    /// <summary>
    /// Needs both initialize to have run and the platform to report its own initialization, which
    /// can come much later when the network was down. These properties dereference m_iap_platform,
    /// so they are usable only after Awake.
    /// </summary>
    public bool Initialized { get { return m_is_manager_initialized && m_iap_platform.Initialized; } }
    public bool ReadyForPurchases { get { return m_iap_platform.ReadyForPurchases; } }
    public bool PurchaseInProgress { get { return m_iap_platform.OngoingTransaction != null; } }
    public bool MadePurchaseThisSession { get { return m_has_made_purchase_this_session; } }

    public bool MadePurchaseEver
    {
        get { return m_has_made_purchase_ever; }
        // Writes to PlayerPrefs only when set true; setting false changes the field but leaves the
        // stored key, which is why debug_reset_made_purchase_ever deletes it separately.
        private set
        {
            m_has_made_purchase_ever = value;
            if (m_has_made_purchase_ever)
            {
                PlayerPrefs.SetInt(LIFETIME_PURCHASE_MADE_KEY, 1);
            }
        }
    }
    
    public float MaxAmountSpentInLocalCurrency
    {
        get
        {
            // Unity returns 0 for a missing PlayerPrefs float key, so before any purchase, any
            // offer priced above 0 becomes the new maximum.
            var max_amount = PlayerPrefs.GetFloat(IAP_MAX_AMOUNT_SPENT_IN_LOCAL_CURRENCY_KEY);
            return max_amount;
        }
        private set { PlayerPrefs.SetFloat(IAP_MAX_AMOUNT_SPENT_IN_LOCAL_CURRENCY_KEY, value); }
    }

    private void Awake()
    {
        // Keeps an instance set earlier; a second IAPManager still runs the rest of Awake for
        // itself.
        if (s_instance == null)
        {
            s_instance = this;
        }

        // Offers are sibling components on this GameObject, in the order Unity returns them.
        var offers = GetComponents<IAPOffer>();
        m_offers.AddRange(offers);

        m_has_made_purchase_ever = PlayerPrefs.GetInt(LIFETIME_PURCHASE_MADE_KEY, 0) == 1;

        // The platform object is created here rather than in initialize so every offer holds it
        // before any purchase call.
        if (Platforms.IsAmazon)
        {
            m_iap_platform = new IAPPlatformAmazon();
        }
        else
        {
            m_iap_platform = new IAPPlatformGoogle();
        }

        foreach (IAPOffer offer in m_offers)
        {
            offer.set_iap_platform(m_iap_platform);
        }

        // Keeps the manager and its offer components alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Repeated calls return at once, so auto_consume_receipts counts only on the first call. The
    /// flag is set at the end even when platform init is deferred to the coroutine, so Initialized
    /// stays false until the platform itself reports ready.
    /// </summary>
    public void initialize(bool auto_consume_receipts = false)
    {
        if (m_is_manager_initialized)
        {
            return;
        }

        // Each platform event goes through a private relay so the manager can update its own state
        // (for a completed purchase) before the static event fires.
        m_iap_platform.on_initialized_event += on_initialized_internal;
        m_iap_platform.on_purchase_initiated_event += on_purchase_initiated_internal;
        m_iap_platform.on_restore_transactions_successful_event += on_restore_transactions_successful_internal;
        m_iap_platform.on_restore_transactions_failed_event += on_restore_transactions_failed_internal;
        m_iap_platform.on_purchase_complete_event += on_purchase_successful_internal;
        m_iap_platform.on_purchase_failed_event += on_purchase_failed_internal;
        m_iap_platform.on_receipt_validated_event += on_receipt_validated_internal;
        m_iap_platform.on_receipt_invalidated_event += on_receipt_invalidated_internal;
        SessionManager.OnApplicationResumeEvent += on_resume_listener;
        Singleton<IAPReceiptManager>.Instance.initialize(auto_consume_receipts);

        if (NetworkStateManager.isConnected)
        {
            m_iap_platform.init();
        }
        else
        {
            // Waits for connectivity in steps of INIT_COROUTINE_CHECK_INTERVAL seconds; the
            // coroutine runs on this MonoBehaviour.
            StartCoroutine(init_coroutine());
        }

        m_is_manager_initialized = true;
    }

    /// <summary>
    /// Case-insensitive match on the configured name; List.Find returns the first match, or null
    /// when none matches.
    /// </summary>
    public IAPOffer get_offer_by_name(string name)
    {
        return m_offers.Find(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
    }

    public IAPOffer get_offer_by_offer_id(string id)
    {
        return m_offers.Find(x => x.OfferID.Equals(id, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Lazy projection over m_offers, evaluated each time the result is enumerated.
    /// </summary>
    public IEnumerable<string> get_all_offer_ids()
    {
        return m_offers.Select(x => x.OfferID);
    }

    public List<string> get_all_valid_unconsumed_receipt_ids()
    {
        return Singleton<IAPReceiptManager>.Instance.get_all_valid_unconsumed_receipts().Select(x => x.receipt_id).ToList();
    }

    public List<string> get_all_invalid_unconsumed_receipt_ids()
    {
        return Singleton<IAPReceiptManager>.Instance.get_all_invalid_unconsumed_receipts().Select(x => x.receipt_id).ToList();
    }

    public void delete_receipt(string receipt_id)
    {
        Singleton<IAPReceiptManager>.Instance.delete_receipt(receipt_id);
    }

    public void delete_receipts(IEnumerable<string> receipt_ids)
    {
        Singleton<IAPReceiptManager>.Instance.delete_receipts(receipt_ids);
    }

    /// <summary>
    /// Iterates the live list; changing m_offers during a foreach over the manager makes the List
    /// enumerator throw.
    /// </summary>
    IEnumerator<IAPOffer> get_offer_enumerator()
    {
        foreach (var offer in (m_offers))
        {
            yield return offer;
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        // The C# iterator object returned by get_offer_enumerator also implements the non-generic
        // IEnumerator, so this cast succeeds.
        return (IEnumerator)get_offer_enumerator();
    }

    public IEnumerator<IAPOffer> GetEnumerator()
    {
        return get_offer_enumerator();
    }

    void on_initialized_internal()
    {
        DebugManager.log_automation("IAP: Finished initializing");

        if (on_initialized_event != null)
        {
            on_initialized_event();
        }
    }

    void on_purchase_initiated_internal(string sku)
    {
        if (on_purchase_initiated_event != null)
        {
            on_purchase_initiated_event(sku);
        }
    }

    /// <summary>
    /// Session and lifetime flags are set before subscribers hear of the purchase. With a stored
    /// maximum of 4.99, a 9.99 purchase raises it to 9.99 and sends that offer's USDPrice as
    /// TargetPricePoint to the A/B test manager; a later 1.99 purchase changes nothing.
    /// </summary>
    void on_purchase_successful_internal(IAPOffer offer)
    {
        m_has_made_purchase_this_session = true;
        set_made_purchase_ever_true_receiver();

        if ((float)offer.PriceInLocalCurrency > MaxAmountSpentInLocalCurrency)
        {
            MaxAmountSpentInLocalCurrency = (float)offer.PriceInLocalCurrency;
            Dictionary<string, object> user_attributes = new Dictionary<string, object>();
            user_attributes.Add("TargetPricePoint", offer.USDPrice);
            Singleton<ABTestManager>.Instance.set_user_attributes(user_attributes);
        }

        if (on_purchase_successful_event != null)
        {
            on_purchase_successful_event(offer);
        }
    }

    void on_purchase_failed_internal(string reason)
    {
        if (on_purchase_failed_event != null)
        {
            on_purchase_failed_event(reason);
        }
    }

    void on_resume_listener(bool new_session)
    {
        if (new_session)
        {
            m_has_made_purchase_this_session = false;
        }
    }

    /// <summary>
    /// The condition is checked before each wait, so init runs at once if already connected,
    /// otherwise within about one interval of connectivity returning; init is called once, after
    /// the loop.
    /// </summary>
    IEnumerator init_coroutine()
    {
        while (!NetworkStateManager.isConnected)
        {
            yield return new WaitForSeconds(INIT_COROUTINE_CHECK_INTERVAL);
        }

        m_iap_platform.init();
    }

    public void restore_transactions()
    {
        m_iap_platform.restore_transactions();
    }

    void on_restore_transactions_successful_internal()
    {
        if (on_restore_transactions_successful_event != null)
        {
            on_restore_transactions_successful_event();
        }
    }

    void on_restore_transactions_failed_internal(string reason)
    {
        if (on_restore_transactions_failed_event != null)
        {
            on_restore_transactions_failed_event(reason);
        }
    }

    void on_receipt_validated_internal(IAPReceipt receipt, IAPOffer offer)
    {
        if (on_receipt_validated_event != null)
        {
            on_receipt_validated_event(receipt, offer);
        }
    }

    void on_receipt_invalidated_internal(IAPReceipt receipt)
    {
        if (on_receipt_invalidated_event != null)
        {
            on_receipt_invalidated_event(receipt);
        }
    }

    void set_made_purchase_ever_true_receiver()
    {
        if (!MadePurchaseEver)
        {
            MadePurchaseEver = true;
        }
    }

    /// <summary>
    /// Keys already in the generic list or in BASE_METRIC_PARAMETER_KEYS are skipped, so the list
    /// gains no duplicates; the call returns early when is_null_or_empty reports true for the
    /// array.
    /// </summary>
    public void add_generic_metric_parameter_keys(params string[] parameter_keys)
    {
        if (parameter_keys.is_null_or_empty())
        {
            return;
        }

        for (int i = 0; i < parameter_keys.Length; i++)
        {
            string key = parameter_keys[i];

            if (m_generic_metric_parameters.Contains(key) || BASE_METRIC_PARAMETER_KEYS.Contains(key))
            {
                continue;
            }

            m_generic_metric_parameters.Add(key);
        }
    }

    /// <summary>
    /// Filters the caller's dictionary in place and returns that same object, or a fresh empty one
    /// when null was passed. json is taken from the whole dictionary before filtering, so it keeps
    /// pairs that are then removed. Example: {Type: a, Foo: b} gives json with both pairs and
    /// leaves only Type in the dictionary.
    /// </summary>
    public Dictionary<string, string> parse_metric_data(Dictionary<string, string> data_dict, out string json)
    {
        if (data_dict == null)
        {
            data_dict = new Dictionary<string, string>();
        }

        json = data_dict.to_json();

        if (data_dict.Count > 0)
        {
            // The keys are copied to an array first because removing from a Dictionary while
            // enumerating its Keys would throw.
            var keys = data_dict.Keys.ToList().Where(x => !m_generic_metric_parameters.Contains(x) && !BASE_METRIC_PARAMETER_KEYS.Contains(x)).ToArray();
            for (int i = 0; i < keys.Length; i++)
            {
                data_dict.Remove(keys[i]);
            }
        }

        return data_dict;
    }

#region Debug
    /// <summary>
    /// Calls to this method are dropped from calling code unless DEBUG is defined; the next method
    /// is also kept when UNITY_EDITOR is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    public void debug_reset_made_purchase_ever()
    {
        MadePurchaseEver = false;
        PlayerPrefs.DeleteKey(LIFETIME_PURCHASE_MADE_KEY);
    }

    [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void debug_consume_all_purchased_entitlements()
    {
        m_iap_platform.debug_consume_all_purchased_entitlements();
    }
#endregion
}
