/*
 * MonoBehaviour describing one purchasable product: its configured name, offer ID and USD price,
 * runtime price fields, and a list of IAPOfferAction assets that define what a purchase grants.
 * purchase records a PurchaseInitiated metric, rejects an offer with no ID or with any action
 * refusing the purchase, asks the platform set by IAPManager.Awake to buy, and polls the returned
 * transaction in a coroutine. Success runs every action's unlock_from_purchase and then raises
 * on_purchase_successful_event; any other outcome raises on_purchase_failed_event and records a
 * PurchaseFailed metric. The info methods group action data by the actions' attribute names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public sealed class IAPOffer : MonoBehaviour
{
    public event Action<IAPOffer> on_purchase_successful_event;
    public event Action<IAPOffer, string> on_purchase_failed_event;

    [SerializeField]
    private string m_name = string.Empty;
    public string Name { get { return m_name; } }

    [SerializeField]
    private string m_offer_id = string.Empty;
    public string OfferID { get { return m_offer_id; } }

    private IIAPPlatform m_iap_platform;

    /// <summary>
    /// Not serialized, so it starts empty on each run until something assigns Price.
    /// </summary>
    private string m_price = string.Empty;
    public string Price { get { return m_price; } set { m_price = value; } }

    [SerializeField]
    private string m_usd_price = string.Empty;
    public string USDPrice { get { return m_usd_price; } set { m_usd_price = value; } }

    [SerializeField]
    private string m_decoy_data = string.Empty;
    public string DecoyData { get { return m_decoy_data; } set { m_decoy_data = value; } }

    /// <summary>
    /// Public field, so Unity serializes it too; IAPManager compares it with the stored maximum
    /// spend after each successful purchase.
    /// </summary>
    public double m_price_in_local_currency;
    public double PriceInLocalCurrency { get { return m_price_in_local_currency; } set { m_price_in_local_currency = value; } }
    public string m_currency_code = string.Empty;
    public string CurrencyCode { get { return m_currency_code; } set { m_currency_code = value; } }
    
    [SerializeField]
    private List<IAPOfferAction> m_offer_actions = new List<IAPOfferAction>();
    /// <summary>
    /// Read-only wrapper over the live list, so it reflects later changes to m_offer_actions.
    /// </summary>
    public ReadOnlyCollection<IAPOfferAction> OfferActions { get { return m_offer_actions.AsReadOnly(); } }

    /// <summary>
    /// Matches the name from each action's IAPOfferActionNameAttribute exactly and
    /// case-sensitively; actions without that attribute have an empty name, so passing string.Empty
    /// returns them.
    /// </summary>
    public List<IAPOfferAction> get_offer_actions_of_type(string attribute_name)
    {
        List<IAPOfferAction> actions = new List<IAPOfferAction>();

        if(m_offer_actions.is_null_or_empty())
        {
            return actions;
        }

        m_offer_actions.ForEach(x =>
                                {
                                    if(x.get_attribute_name() == attribute_name)
                                    {
                                        actions.Add(x);
                                    }
                                });

        return actions;
    }

    public void set_iap_platform(IIAPPlatform platform)
    {
        m_iap_platform = platform;
    }
    
    /// <summary>
    /// Requires set_iap_platform to have been called, as IAPManager.Awake does. Returns null when
    /// the offer has no ID or is unavailable, after reporting the failure through the event and
    /// metric; otherwise returns the platform's transaction, which the coroutine watches.
    /// </summary>
    public ITransactionInfo purchase(Dictionary<string, string> extra_metrics = null, Dictionary<string, object> backend_additional_data = null)
    {
        Dictionary<string, string> data_dict = new Dictionary<string, string>
                                                    {
                                                        { IAPManager.METRIC_OFFER_KEY, Name },
                                                        { IAPManager.METRIC_PRODUCT_ID_KEY, OfferID },
                                                    };

        // parse_metric_data filters extra_metrics in place, so the platform call and any failure
        // report below receive only whitelisted keys, while AdditionalData holds the JSON of
        // everything passed in.
        if (extra_metrics != null)
        {
            string json = string.Empty;
            var dict = IAPManager.Instance.parse_metric_data(extra_metrics, out json);

            //Copy key-value pairs
            foreach (var kvp in dict)
            {
                // Offer and ProductID set above win over caller keys of the same name.
                if(data_dict.ContainsKey(kvp.Key))
                {
                    continue;
                }

                data_dict[kvp.Key] = kvp.Value;
            }

            if(!string.IsNullOrEmpty(json))
            {
                data_dict[IAPManager.METRIC_ADDITIONAL_DATA_KEY] = json;
            }
        }

        MetricEventData event_data = new MetricEventData(
                                                        "PurchaseInitiated",
                                                        "CyleBex",
                                                        "Monetization",
                                                        "IAP",
                                                        data_dict);

        // Sent before the checks below, so a rejected attempt logs both PurchaseInitiated and
        // PurchaseFailed.
        Metrics.track_event(event_data, MetricsLevel.Vital);

        if (string.IsNullOrEmpty(m_offer_id))
        {
            var error = string.Format("No offer ID found for IAPOffer {0}", Name);
            invoke_purchase_failed_event(error, extra_metrics, backend_additional_data);
            return null;
        }
        
        // Checked after the ID, so an offer with no ID reports that error instead.
        if (!available_for_purchase())
        {
            var error = string.Format("Offer {0} ID {1} unavailable for purchase", Name, OfferID);
            invoke_purchase_failed_event(error, extra_metrics, backend_additional_data);
            return null;
        }

        ITransactionInfo transaction = m_iap_platform.make_purchase(this, extra_metrics, backend_additional_data);

        // The coroutine reads transaction.Status on its first step, so it needs a non-null
        // transaction from make_purchase.
        StartCoroutine(purchase_coroutine(transaction));

        return transaction;
    }

    /// <summary>
    /// Polls every frame until the status leaves Ongoing; unlock runs before listeners are told of
    /// success.
    /// </summary>
    IEnumerator purchase_coroutine(ITransactionInfo info)
    {
        while (info.Status == TransactionResult.Ongoing)
        {
            yield return new WaitForEndOfFrame();
        }

        // Any status other than Ongoing and Successful counts as failure, and the transaction's
        // Error and stored dictionaries go to the failure report.
        if (info.Status == TransactionResult.Successful)
        {
            unlock();
            invoke_purchase_successful_event();
        }
        else
        {
            invoke_purchase_failed_event(info.Error, info.AdditionalMetrics, info.BackendAdditionalData);
        }
    }

    /// <summary>
    /// Calls unlock_from_purchase on every action in list order; being public, it can also be
    /// called without a purchase.
    /// </summary>
    public void unlock()
    {
        foreach (var offer_action in m_offer_actions)
        {
            offer_action.unlock_from_purchase();
        }
    }

    /// <summary>
    /// True as soon as one action is an IAPOfferActionEntitlement; an empty list gives false.
    /// </summary>
    public bool has_entitlements()
    {
        foreach (var offer_action in m_offer_actions)
        {
            var entitlement = offer_action as IAPOfferActionEntitlement;
            if(entitlement != null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Runs only entitlement actions, through unlock_from_update, ignoring their bool results;
    /// consumable actions are skipped.
    /// </summary>
    public void unlock_entitlements()
    {
        foreach (var offer_action in m_offer_actions)
        {
            var entitlement = offer_action as IAPOfferActionEntitlement;
            if (entitlement != null)
            {
                entitlement.unlock_from_update();
            }
        }
    }

    void invoke_purchase_successful_event()
    {
        if (on_purchase_successful_event != null)
        {
            on_purchase_successful_event(this);
        }
    }

    /// <summary>
    /// Listeners hear of the failure before the metric is sent; Error and Offer take precedence
    /// over caller keys, as in purchase.
    /// </summary>
    void invoke_purchase_failed_event(string error, Dictionary<string, string> extra_metrics, Dictionary<string, object> backend_additional_data)
    {
        if (on_purchase_failed_event != null)
        {
            on_purchase_failed_event(this, error);
        }

        Dictionary<string, string> data_dict = new Dictionary<string, string>
                                                    {
                                                        { IAPManager.METRIC_ERROR_KEY, error },
                                                        { IAPManager.METRIC_OFFER_KEY, Name }
                                                    };

        if (extra_metrics != null)
        {
            string json = string.Empty;
            var dict = IAPManager.Instance.parse_metric_data(extra_metrics, out json);

            //Copy key-value pairs
            foreach (var kvp in dict)
            {
                if (data_dict.ContainsKey(kvp.Key))
                {
                    continue;
                }

                data_dict[kvp.Key] = kvp.Value;
            }

            if (!string.IsNullOrEmpty(json))
            {
                data_dict[IAPManager.METRIC_ADDITIONAL_DATA_KEY] = json;
            }
        }

        MetricEventData event_data = new MetricEventData(
                                                         "PurchaseFailed",
                                                         "CyleBex",
                                                         "Monetization",
                                                         "IAP",
                                                         data_dict);

        Metrics.track_event(event_data, MetricsLevel.Vital);
    }

    /// <summary>
    /// Every action must allow the purchase, so one already-unlocked entitlement blocks the whole
    /// offer; an offer with no actions is always available.
    /// </summary>
    public bool available_for_purchase()
    {
        foreach (var offer_action in m_offer_actions)
        {
            if (!offer_action.can_purchase())
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Sums get_num_consumables per attribute name. An entry is created only by a non-zero count,
    /// but once present, later counts for that name, including 0, are added. Example: A(3), B(0),
    /// A(2) gives {A: 5}.
    /// </summary>
    public Dictionary<string, int> get_consumable_info()
    {
        Dictionary<string, int> consumable_info = new Dictionary<string, int>();

        foreach(var offer_action in m_offer_actions)
        {
            var attribute_name = offer_action.get_attribute_name();
            var num_consumables = offer_action.get_num_consumables();
            var consumables = 0;
            
            if(consumable_info.TryGetValue(attribute_name, out consumables))
            {
                consumables += num_consumables;
                consumable_info[attribute_name] = consumables;
            }
            else if(num_consumables != 0)
            {
                consumable_info.Add(attribute_name, num_consumables);
            }
        }

        return consumable_info;
    }

    /// <summary>
    /// Groups entitlement descriptions by attribute name. A name's first non-empty description
    /// creates its list; later descriptions for that name are appended even when empty. Consumable
    /// actions return empty descriptions, so on their own they add no entry.
    /// </summary>
    public Dictionary<string, List<string>> get_entitlement_info()
    {
        Dictionary<string, List<string>> entitlement_info = new Dictionary<string, List<string>>();

        foreach (var offer_action in m_offer_actions)
        {
            var attribute_name = offer_action.get_attribute_name();
            var description = offer_action.get_entitlement_description();
            List<string> downgrade_info = null;

            if(entitlement_info.TryGetValue(attribute_name, out downgrade_info))
            {
                downgrade_info.Add(description);
            }
            else if(!string.IsNullOrEmpty(description))
            {
                downgrade_info = new List<string>();
                downgrade_info.Add(description);
                entitlement_info.Add(attribute_name, downgrade_info);
            }
        }

        return entitlement_info;
    }

#region Debug
    /// <summary>
    /// Calls are kept only when DEBUG or UNITY_EDITOR is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void debug_consume_offer()
    {
        m_iap_platform.debug_consume_product(this);
    }
#endregion
}
