/*
 * Base class for the platform implementations. It holds the single active transaction, the
 * Initialized and ReadyForPurchases flags, and the public events. make_purchase creates a
 * transaction of type T and rejects it if another is active or the platform is not ready.
 * Otherwise it makes the transaction active before calling the subclass's make_purchase_internal.
 * Subclasses report back through the invoke methods, which mark the transaction and free the
 * active slot. validate_receipt subscribes to IAPReceiptManager's static events and unsubscribes
 * on the first validated or invalidated result, passing that result on as this platform's own
 * receipt event.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Hole for target platform (iApp/Google Play ect.) attached to the main game object
/// </summary>
public abstract class IAPPlatformImpl<T> : IIAPPlatform where T : TransactionInfo, new()
{
	public event Action on_initialized_event;
	public event Action on_restore_transactions_successful_event;
	public event Action<string> on_restore_transactions_failed_event;
	public event Action<IAPOffer> on_purchase_complete_event;
	public event Action<string> on_purchase_failed_event;
	public event Action<string> on_purchase_initiated_event;

	public event Action<IAPReceipt, IAPOffer> on_receipt_validated_event;
	public event Action<IAPReceipt> on_receipt_invalidated_event;

	/// <summary>
	/// Becomes true on any initialization result, including failure. ReadyForPurchases carries
	/// whether buying is possible.
	/// </summary>
	public bool Initialized { get; protected set; }
	public bool ReadyForPurchases { get; protected set; }


	public ITransactionInfo OngoingTransaction { get { return m_active_transaction; } }
	/// <summary>
	/// Only one purchase can be in flight; subclass callbacks rely on this field to know which
	/// transaction a store response belongs to.
	/// </summary>
	protected T m_active_transaction = null;


	public abstract void init();
	protected abstract void make_purchase_internal(T info);

	protected IAPPlatformImpl() { }


	/// <summary>
	/// Checks run in order: busy, not ready, not initialized. Before initialization, both flags are
	/// false, so the message reports purchases as unavailable. A rejected transaction never becomes
	/// active, so an ongoing one is left untouched.
	/// </summary>
	public ITransactionInfo make_purchase(IAPOffer offer, Dictionary<string, string> extra_metrics, System.Collections.Generic.Dictionary<string, System.Object> backend_additional_data)
	{
		T new_transaction = new T();
		new_transaction.Status = TransactionResult.Ongoing;
		new_transaction.Offer = offer;
		new_transaction.AdditionalMetrics = extra_metrics;
		new_transaction.BackendAdditionalData = backend_additional_data;

		if (m_active_transaction != null)
		{
			invoke_purchase_failed_event(new_transaction, "A transaction was already active; only one transaction can be queued at a time");
		}
		else if (!ReadyForPurchases)
		{
			invoke_purchase_failed_event(new_transaction, "A transaction was queued when purchases were unavailable");
		}
		else if (!Initialized)
		{
			invoke_purchase_failed_event(new_transaction, "A transaction was queued when the IAPPlatformImpl was not initialized");
		}
		else
		{
			// Set before the initiated event and the platform call, because responses and subclass
			// code read m_active_transaction.
			m_active_transaction = new_transaction;
			invoke_purchase_initiated_event(offer.OfferID);
			make_purchase_internal(new_transaction);
		}

		return new_transaction; // We want to return this even if calling the event has side effects
	}

	public virtual void restore_transactions() { }


	protected virtual void invoke_initialized_event(bool can_make_purchases)
	{
		Initialized = true;
		ReadyForPurchases = can_make_purchases;
		if (on_initialized_event != null)
		{
			on_initialized_event();
		}
	}

	protected virtual void invoke_restore_transactions_successful_event()
	{
		if (on_restore_transactions_successful_event != null)
		{
			on_restore_transactions_successful_event();
		}
	}

	protected virtual void invoke_restore_transactions_failed_event(string reason)
	{
		if (on_restore_transactions_failed_event != null)
		{
			on_restore_transactions_failed_event(reason);
		}
	}

	protected virtual void invoke_purchase_complete_event(IAPOffer offer)
	{
		if (on_purchase_complete_event != null)
		{
			// Subscribers run before the active transaction is marked Successful and cleared, so
			// during the event OngoingTransaction still shows it as Ongoing.
			on_purchase_complete_event(offer);
		}

		if (m_active_transaction != null)
		{
			m_active_transaction.Status = TransactionResult.Successful;
			m_active_transaction = null;
		}
	}

	/// <summary>
	/// failed_info may be a transaction that was never active; only when it is the active one is
	/// the slot freed. An empty reason is stored as "Unknown Error".
	/// </summary>
	protected virtual void invoke_purchase_failed_event(TransactionInfo failed_info, string reason)
	{
		if (on_purchase_failed_event != null)
		{
			on_purchase_failed_event(reason);
		}

		if (failed_info != null)
		{
			failed_info.Status = TransactionResult.Failed;
			failed_info.Error = (reason != string.Empty) ? reason : "Unknown Error";
			if (m_active_transaction == failed_info)
			{
				m_active_transaction = null;
			}
		}
	}

	protected virtual void invoke_purchase_initiated_event(string sku)
	{
		if (on_purchase_initiated_event != null)
		{
			on_purchase_initiated_event(sku);
		}
	}

	//As some platforms do not currently validate their purchases on the client, this is available for invoker implementations to more easily use IAPReceiptValidator
	protected void validate_receipt(string receipt, string sku, TransactionInfo transaction_info, IAPReceiptValidator.Platforms platform)
	{
		// Each call adds one listener pair; whichever result event fires first removes one pair
		// again.
		IAPReceiptManager.on_receipt_validated_event += on_receipt_validated_listener;
		IAPReceiptManager.on_receipt_invalidated_event += on_receipt_invalidated_listener;

		// On a key collision the base fields win: transaction metrics named Price, CurrencyCode,
		// USDPrice or Offer are skipped.
		Dictionary<string, string> additional_metrics = new Dictionary<string, string>()
		{
			{ "Price", transaction_info.Offer.PriceInLocalCurrency.ToString() },
			{ "CurrencyCode", transaction_info.Offer.CurrencyCode },
			{ "USDPrice", transaction_info.Offer.USDPrice },
			{ "Offer", transaction_info.Offer.Name },
		};

		if (transaction_info.AdditionalMetrics != null)
		{
			foreach (KeyValuePair<string, string> current_pair in transaction_info.AdditionalMetrics)
			{
				if (additional_metrics.ContainsKey(current_pair.Key))
				{
					continue;
				}
				additional_metrics[current_pair.Key] = current_pair.Value;
			}
		}

		IAPReceiptManager.Instance.create_and_validate_receipt(receipt, sku, transaction_info.Offer, additional_metrics, transaction_info.BackendAdditionalData, platform);
	}

	/// <summary>
	/// Unsubscribes before relaying, so each validation request produces only one event.
	/// </summary>
	protected void on_receipt_validated_listener(IAPReceipt receipt, IAPOffer offer)
	{
		IAPReceiptManager.on_receipt_validated_event -= on_receipt_validated_listener;
		IAPReceiptManager.on_receipt_invalidated_event -= on_receipt_invalidated_listener;
		invoke_receipt_validated_event(receipt, offer);
	}

	protected void on_receipt_invalidated_listener(IAPReceipt receipt)
	{
		IAPReceiptManager.on_receipt_validated_event -= on_receipt_validated_listener;
		IAPReceiptManager.on_receipt_invalidated_event -= on_receipt_invalidated_listener;
		invoke_receipt_invalidated_event(receipt);
	}

	protected virtual void invoke_receipt_validated_event(IAPReceipt receipt, IAPOffer offer)
	{
		if (on_receipt_validated_event != null)
		{
			on_receipt_validated_event(receipt, offer);
		}
	}

	protected virtual void invoke_receipt_invalidated_event(IAPReceipt receipt)
	{
		if (on_receipt_invalidated_event != null)
		{
			on_receipt_invalidated_event(receipt);
		}
	}


	// DEBUG
	public virtual void debug_consume_product(IAPOffer offer) { }
	public virtual void debug_consume_all_purchased_entitlements() { }
}
