using System;
using System.Collections.Generic;

/// <summary>
/// A store's purchase flow (Google Play, Amazon) as IAPManager and IAPOffer drive it. IAPPlatformImpl
/// is the shared base of the implementations.
/// </summary>
public interface IIAPPlatform
{
    event Action on_initialized_event;
    event Action on_restore_transactions_successful_event;
    event Action<string> on_restore_transactions_failed_event;
    event Action<IAPOffer> on_purchase_complete_event;
    event Action<string> on_purchase_failed_event;
    event Action<string> on_purchase_initiated_event;

    event Action<IAPReceipt, IAPOffer> on_receipt_validated_event;
    event Action<IAPReceipt> on_receipt_invalidated_event;

    bool Initialized { get; }
    bool ReadyForPurchases { get; }
    ITransactionInfo OngoingTransaction { get; }

    void init();
    ITransactionInfo make_purchase(IAPOffer offer, Dictionary<string, string> extra_metrics, Dictionary<string, object> backend_additional_data);
    void restore_transactions();

    // DEBUG
    void debug_consume_product(IAPOffer offer);
    void debug_consume_all_purchased_entitlements();
}
