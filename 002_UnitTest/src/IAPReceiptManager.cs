/*
 * Fronts a swappable receipt-manager implementation, forwarding every query and command to it and
 * re-raising its validated and invalidated events through static events. set_implementation, if
 * used, must come before initialize. It unhooks and uninitializes any previous implementation.
 * initialize falls back to IAPReceiptManagerImpl when none was set, then hooks the listeners and
 * starts it. The forwarding methods all need an implementation, so one of these two calls must
 * come first.
 */
using System;
using System.Collections.Generic;

public class IAPReceiptManager : Singleton<IAPReceiptManager>
{
    public static event Action<IAPReceipt, IAPOffer> on_receipt_validated_event;
    public static event Action<IAPReceipt> on_receipt_invalidated_event;

    /// <summary>
    /// Static, so the implementation is shared no matter which instance sets it.
    /// </summary>
    private static IIAPReceiptManager m_impl = null;

    public void set_implementation(IIAPReceiptManager impl)
    {
        if(m_impl != null)
        {
            m_impl.on_receipt_validated_event -= on_receipt_validated_listener;
            m_impl.on_receipt_invalidated_event -= on_receipt_invalidated_listener;
            m_impl.uninitialize();
        }
        // The new implementation is neither hooked nor initialized here; initialize does both.
        m_impl = impl;
    }

    public void initialize(bool auto_consume_receipts)
    {
        if(m_impl == null)
            m_impl = new IAPReceiptManagerImpl();

        m_impl.on_receipt_validated_event += on_receipt_validated_listener;
        m_impl.on_receipt_invalidated_event += on_receipt_invalidated_listener;
        m_impl.initialize(auto_consume_receipts);
    }

    public IEnumerable<IAPReceipt> get_all_pending_receipts()
    {
        return m_impl.get_all_pending_receipts();
    }

    public IEnumerable<IAPReceipt> get_all_valid_unconsumed_receipts()
    {
        return m_impl.get_all_valid_unconsumed_receipts();
    }

    public IEnumerable<IAPReceipt> get_all_invalid_unconsumed_receipts()
    {
        return m_impl.get_all_invalid_unconsumed_receipts();
    }

    public void delete_receipt(string receipt_id)
    {
        m_impl.delete_receipt(receipt_id);
    }

    public void delete_receipts(IEnumerable<string> receipt_ids)
    {
        m_impl.delete_receipts(receipt_ids);
    }

    public IAPReceipt create_and_validate_receipt(string receipt, string sku, IAPOffer offer, Dictionary<string, string> additional_metrics, Dictionary<string, object> backend_additional_data, IAPReceiptValidator.Platforms platform)
    {
        return m_impl.create_and_validate_receipt(receipt, sku, offer, additional_metrics, backend_additional_data, platform);
    }

    void on_receipt_validated_listener(IAPReceipt receipt, IAPOffer offer)
    {
        // The null check is needed because these static events start with no subscribers.
        if(on_receipt_validated_event != null)
            on_receipt_validated_event(receipt, offer);
    }

    void on_receipt_invalidated_listener(IAPReceipt receipt)
    {
        if(on_receipt_invalidated_event != null)
            on_receipt_invalidated_event(receipt);
    }
}
