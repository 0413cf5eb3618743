/*
 * Describes one purchase attempt: status, offer, error text and the metric and backend
 * dictionaries. IAPOffer.purchase_coroutine polls Status and reads Error and both dictionaries
 * once it leaves Ongoing. TransactionInfoAmazon adds nothing to the abstract base's
 * auto-properties.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ITransactionInfo
{
    TransactionResult Status { get; set; }
    IAPOffer Offer { get; set; }
    string Error { get; set; }
    Dictionary<string, string> AdditionalMetrics { get; set; }
    Dictionary<string, object> BackendAdditionalData { get; set; }
}

public abstract class TransactionInfo : ITransactionInfo
{
    public TransactionResult Status { get; set; }
    public IAPOffer Offer { get; set; }
    public string Error { get; set; }

    public Dictionary<string, string> AdditionalMetrics { get; set; }
    public Dictionary<string, object> BackendAdditionalData { get; set; }
}

public class TransactionInfoAmazon : TransactionInfo
{

}
