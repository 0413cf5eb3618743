/*
 * Connects the game's purchase layer to Google Play billing through the GoogleIABManager events
 * that init subscribes to. When billing is supported, an inventory query runs. Its result fills in
 * offer prices, unlocks the entitlement offers the user already owns, and queues owned consumables
 * as pending transactions. These are consumed one at a time through m_active_transaction before
 * ReadyForPurchases becomes true. New purchases are tracked with Leanplum and sent to the receipt
 * validator. Entitlement offers complete at once; consumables complete only when the consume
 * callback succeeds. A debug forced-consume slot is a second, single-slot owner of consume
 * callbacks; it is used only while no transaction is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LeanplumSDK;
using UnityEngine;

public class TransactionInfoGoogle : TransactionInfo
{
	public GoogleSkuInfo SKUInfo { get; set; }
}

public class IAPPlatformGoogle : IAPPlatformImpl<TransactionInfoGoogle>
{
	private const string PURCHASE_TOKEN = "purchase_token";
	private const string BUNDLE_ID = "bundle_id";

	/// <summary>
	/// Prices come from the store in micros. For example, priceAmountMicros 990000 / 1000000 =
	/// 0.99.
	/// </summary>
	private const double MICROS_CONVERSION_FACTOR = 1000000;

	/// <summary>
	/// Owned consumables found by the inventory query. The head of the list is the one being
	/// consumed while it is also m_active_transaction.
	/// </summary>
	private List<TransactionInfoGoogle> m_unconsumed_pending_transactions = new List<TransactionInfoGoogle>();
	/// <summary>
	/// Inventory SKU list, assigned on the first successful query; null before that.
	/// </summary>
	private List<GoogleSkuInfo> m_skus;
	private bool m_has_query_inventory_succeeded;

	/// <summary>
	/// Entitlement offers the user owns. Only the debug consume path reads this list and removes
	/// entries from it.
	/// </summary>
	private List<IAPOffer> m_purchased_entitlement_offers = new List<IAPOffer>();

	/// <summary>
	/// Empty means no debug forced consume is in progress; otherwise holds the offer id being
	/// consumed.
	/// </summary>
	private string m_active_forced_consume_product = string.Empty;

	public IAPPlatformGoogle() { }

	public override void init()
	{
		GoogleIABManager.billingSupportedEvent += billing_supported_event;
		GoogleIABManager.billingNotSupportedEvent += billing_not_supported_event;
		GoogleIABManager.queryInventorySucceededEvent += query_inventory_succeeded_event;
		GoogleIABManager.queryInventoryFailedEvent += query_inventory_failed_event;
		GoogleIABManager.purchaseSucceededEvent += purchase_succeeded_event;
		GoogleIABManager.purchaseFailedEvent += purchase_failed_event;
		GoogleIABManager.consumePurchaseSucceededEvent += consume_succeeded_event;
		GoogleIABManager.consumePurchaseFailedEvent += consume_failed_event;

		try
		{
			// An exception thrown by init is treated the same as billing being unsupported: the
			// platform is initialized but not ready for purchases.
			GoogleIAB.init(AppIDs.get_string_id(ValidAppIDs.AndroidPublicKey));
		}
		catch (System.Exception)
		{
			billing_not_supported_event("Exception during init");
		}
	}

	protected override void make_purchase_internal(TransactionInfoGoogle info)
	{
		// In bypass mode, completion is reported after a 2.0 delay without contacting the store,
		// using the offer held by the transaction.
		if (IAPManager.DebugBypassIAP)
		{
			GameHelper.wait_to_call(IAPManager.Instance, () =>
			{
				invoke_purchase_complete_event(info.Offer);
			}, 2.0f, false);
		}
		else
		{
			// Failing here clears m_active_transaction through the base class, because info is the
			// transaction the base just made active.
			if (! string.IsNullOrEmpty(m_active_forced_consume_product))
			{
				invoke_purchase_failed_event(info, "A Debug force consume transaction was already active; only one transaction can be queued at a time");
			}
			else
			{
				// SKUInfo is null when the offer id is not in the inventory list.
				info.SKUInfo = m_skus.Find(item => item.productId == info.Offer.OfferID);
				GoogleIAB.purchaseProduct(info.Offer.OfferID);
			}
		}
	}

	private void billing_supported_event()
	{
		//Query Inventory so we have access to price
		string[] all_ids = IAPManager.Instance.get_all_offer_ids().ToArray();
		GoogleIAB.queryInventory(all_ids);
	}

	private void billing_not_supported_event(string reason)
	{
		invoke_initialized_event(false);
	}

	private void query_inventory_succeeded_event(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		string log_message = "IAP: Product list received:";
		DebugManager.log_automation(log_message);

		//Make a note of the SkuInfo
		m_skus = skus;
		
		// Offers without a matching SKU keep their old prices; SKUs without an offer are only
		// logged.
		foreach (GoogleSkuInfo sku in skus)
		{
			log_message = "IAP:   Product: " + sku.ToString();
			DebugManager.log_automation(log_message);

			IAPOffer offer = IAPManager.Instance.get_offer_by_offer_id(sku.productId);
			if (offer != null)
			{
				offer.Price = sku.price;
				offer.PriceInLocalCurrency = sku.priceAmountMicros / MICROS_CONVERSION_FACTOR;
				offer.CurrencyCode = sku.priceCurrencyCode;
			}
		}

		bool set_made_purchase_ever_true = false;

		foreach (GooglePurchase purchase in purchases)
		{
			IAPOffer offer = IAPManager.Instance.get_offer_by_offer_id(purchase.productId);
			if (offer != null)
			{
				// Entitlement offers are unlocked directly. Other owned offers are consumable
				// purchases that were never consumed, and they need a consume before they count.
				if (offer.has_entitlements())
				{
					offer.unlock_entitlements();
					set_made_purchase_ever_true = true;

					m_purchased_entitlement_offers.Add(offer);
				}
				else
				{
					// A pending transaction is queued only when SKU info exists; otherwise the
					// purchase is just logged as a debug metric.
					GoogleSkuInfo sku_info = m_skus.Find(sku => sku.productId == offer.OfferID);
					if (sku_info != null)
					{
						TransactionInfoGoogle info = new TransactionInfoGoogle();
						info.Status = TransactionResult.Ongoing;
						info.Offer = offer;
						info.AdditionalMetrics = null;
						info.SKUInfo = sku_info;

						m_unconsumed_pending_transactions.Add(info);
					}
					else
					{
						var metric_info = new Dictionary<string, object>
						{
							{"Function", "query_inventory_succeeded_event"},
							{"Event", "NoMatchingGoogleSkuInfo"},
							{"Platform", "Google"},
							{"GooglePurchase", purchase.originalJson},
						};
						Metrics.track_event(new MetricEventData("Debug", "CyleBex", "IAP", new Dictionary<string, string>()
							{
								{"Value", metric_info.to_json()},
							}), MetricsLevel.Debug);
					}
				}
			}
			else
			{
				var metric_info = new Dictionary<string, object>
				{
					{"Function", "query_inventory_succeeded_event"},
					{"Event", "NoMatchingIAPOffer"},
					{"Platform", "Google"},
					{"GooglePurchase", purchase.originalJson},
				};
				Metrics.track_event(new MetricEventData("Debug", "CyleBex", "IAP", new Dictionary<string, string>()
					{
						{"Value", metric_info.to_json()},
					}), MetricsLevel.Debug);
			}
		}

		if (set_made_purchase_ever_true)
		{
			IAPManager.Instance.SendMessage("set_made_purchase_ever_true_receiver");
		}

		// With pending consumes, the platform reports Initialized but not ready, which blocks
		// make_purchase. ReadyForPurchases is switched on later, by process_unconsumed_purchases,
		// once the list has drained.
		if (m_unconsumed_pending_transactions.Count > 0)
		{
			var metric_info = new Dictionary<string, object>
			{
				{"Function", "query_inventory_succeeded_event"},
				{"Event", "HasUnconsumedPurchases"},
				{"Platform", "Google"},
				{"Count", m_unconsumed_pending_transactions.Count},
			};
			Metrics.track_event(new MetricEventData("Debug", "CyleBex", "IAP", new Dictionary<string, string>()
				{
					{"Value", metric_info.to_json()},
				}), MetricsLevel.Debug);

			invoke_initialized_event(false);
			process_unconsumed_purchases();
		}
		else
		{
			invoke_initialized_event(true);
		}

		// Set after the first consume request has been made. The branch that reads this flag is
		// reached only from the consume callbacks, which call process_unconsumed_purchases again.
		m_has_query_inventory_succeeded = true;
	}

	/// <summary>
	/// Starts one consume at a time, and does nothing while any transaction is active. Example with
	/// pending A and B: A becomes active and is consumed. Its success removes A and clears the
	/// active slot, so the next call starts B. When B is removed, the list is empty and
	/// ReadyForPurchases turns true.
	/// </summary>
	private void process_unconsumed_purchases()
	{
		if (m_active_transaction != null)
		{
			return;
		}

		if (m_unconsumed_pending_transactions.Count > 0)
		{
			m_active_transaction = m_unconsumed_pending_transactions[0];
			GoogleIAB.consumeProduct(m_unconsumed_pending_transactions[0].Offer.OfferID);

			var metric_info = new Dictionary<string, object>
			{
				{"Function", "process_unconsumed_purchases"},
				{"Event", "ConsumeProductCalled"},
				{"Platform", "Google"},
			};
			Metrics.track_event(new MetricEventData("Debug", "CyleBex", "IAP", new Dictionary<string, string>()
				{
					{"Value", metric_info.to_json()},
				}), MetricsLevel.Debug);
		}
		else
		{
			ReadyForPurchases = m_has_query_inventory_succeeded;
		}
	}

	private void query_inventory_failed_event(string reason)
	{
		//For now let's fail and just make the IAP feature case be turned off.
		invoke_initialized_event(false);
	}

	/// <summary>
	/// The metric is logged before the offer lookup, so it is recorded even when the product is
	/// unknown.
	/// </summary>
	private void purchase_succeeded_event(GooglePurchase purchase)
	{
		var metric_info = new Dictionary<string, object>
		{
			{"Platform", "Google"},
			{"GooglePurchase", purchase.originalJson},
		};
		Metrics.track_event(new MetricEventData("StoreReturned", "CyleBex", "Monetization", "IAP", new Dictionary<string, string>()
			{
				{"AdditionalData", metric_info.to_json()},
			}), MetricsLevel.Vital);

		IAPOffer offer = IAPManager.Instance.get_offer_by_offer_id(purchase.productId);
		if (offer != null)
		{
			// Runs for both entitlement and consumable offers, before the purchase is completed or
			// consumed.
			validate_purchase(purchase);

			//If no entitlements then we should consume right away
			if (offer.has_entitlements())
			{
				invoke_purchase_complete_event(offer);
			}
			else
			{
				// For a consumable, the purchase transaction stays active until
				// consume_succeeded_event or consume_failed_event completes or fails it.
				GoogleIAB.consumeProduct(purchase.productId);

				var metric_info2 = new Dictionary<string, object>
				{
					{"Function", "purchase_succeeded_event"},
					{"Event", "ConsumeProductCalled"},
					{"Platform", "Google"},
				};
				Metrics.track_event(new MetricEventData("Debug", "CyleBex", "IAP", new Dictionary<string, string>()
					{
						{"Value", metric_info2.to_json()},
					}), MetricsLevel.Debug);
			}
		}
		else
		{
			string reason = "IAPPlatformGoogle: Received a purchase_succeeded_event for " + purchase.productId + " but it did not exist!";
			invoke_purchase_failed_event(m_active_transaction, reason);
		}
	}

	private void purchase_failed_event(string error)
	{
		invoke_purchase_failed_event(m_active_transaction, error);
	}

	private void consume_succeeded_event(GooglePurchase purchase)
	{
		var metric_info = new Dictionary<string, object>
		{
			{"Function", "consume_succeeded_event"},
			{"Event", "ConsumeSucceeded"},
			{"Platform", "Google"},
		};
		Metrics.track_event(new MetricEventData("Debug", "CyleBex", "IAP", new Dictionary<string, string>()
			{
				{"Value", metric_info.to_json()},
			}), MetricsLevel.Debug);

		// An active transaction takes precedence over the forced-consume slot, since debug
		// consumes are refused while a transaction is active.
		if (m_active_transaction != null)
		{
			invoke_purchase_complete_event(m_active_transaction.Offer);
			process_unconsumed_purchases();
		}
		else if (! string.IsNullOrEmpty(m_active_forced_consume_product))
		{
			if (m_active_forced_consume_product != purchase.productId)
			{
				DebugUtils.assert(false, "IAPPlatformGoogle: Received a 'consume_suceeded_event' for " + purchase.productId + " but the m_active_forced_consume_product was " + m_active_forced_consume_product);
			}
			else
			{
				// Only a matching product id clears the slot. After a mismatch the slot stays set,
				// and the debug coroutine keeps waiting.
				m_purchased_entitlement_offers.RemoveAll(x => (x.OfferID == purchase.productId));
				m_active_forced_consume_product = string.Empty;
			}
		}
		else
		{
			DebugUtils.assert(false, "IAPPlatformGoogle: Received a 'consume_suceeded_event' for " + purchase.productId + " but there was no active transaction");
		}
	}

	private void consume_failed_event(string error)
	{
		var metric_info = new Dictionary<string, object>
		{
			{"Function", "consume_failed_event"},
			{"Event", "ConsumeFailed"},
			{"Platform", "Google"},
			{"Error", error},
		};
		Metrics.track_event(new MetricEventData("Debug", "CyleBex", "IAP", new Dictionary<string, string>()
			{
				{"Value", metric_info.to_json()},
			}), MetricsLevel.Debug);

		// A failed pending consume is removed from the list rather than retried, and the next
		// pending purchase is started.
		if (m_active_transaction != null)
		{
			invoke_purchase_failed_event(m_active_transaction, error);
			process_unconsumed_purchases();
		}
		else if (! string.IsNullOrEmpty(m_active_forced_consume_product))
		{
			// The offer stays in m_purchased_entitlement_offers, so a later debug consume can try
			// it again.
			m_active_forced_consume_product = string.Empty;
		}
		else
		{
			DebugUtils.assert(false, "IAPPlatformGoogle: Received a 'consume_failed_event' but there was no active transaction");
		}
	}

	protected override void invoke_purchase_complete_event(IAPOffer offer)
	{
		// Only a pending, never-consumed purchase is unlocked here. A fresh purchase transaction
		// is not in the list, so this branch does not apply to it.
		if (m_unconsumed_pending_transactions.Count > 0 && m_unconsumed_pending_transactions[0] == m_active_transaction)
		{
			m_unconsumed_pending_transactions[0].Offer.unlock();
			m_unconsumed_pending_transactions.RemoveAt(0);
		}

		base.invoke_purchase_complete_event(offer);
	}

	protected override void invoke_purchase_failed_event(TransactionInfo failed_info, string reason)
	{
		// Compares against failed_info, not the active transaction, so a rejected new purchase
		// never removes a pending one.
		if (m_unconsumed_pending_transactions.Count > 0 && m_unconsumed_pending_transactions[0] == failed_info)
		{
			m_unconsumed_pending_transactions.RemoveAt(0);
		}
		base.invoke_purchase_failed_event(failed_info, reason);
	}

	private void validate_purchase(GooglePurchase purchase)
	{
		// The metadata JSON is bundle_id set to PackageBundleID and purchase_token set to the
		// purchase's token.
		string metadata = "{\"" + BUNDLE_ID + "\":\"" + AppIDs.PackageBundleID + "\",\"" + PURCHASE_TOKEN + "\":\"" + purchase.purchaseToken + "\"}";

		double offer_price;
		// USDPrice is parsed with the invariant culture, and an unparsable value counts as 0.
		// Example: "0.99" gives 0.99 * 1000000 = 990000 micros passed to Leanplum.
		bool result = double.TryParse(m_active_transaction.Offer.USDPrice, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out offer_price);
		if (!result)
		{
			offer_price = 0;
		}

		long price;
		try
		{
			// Any exception from the conversion, such as overflow, sets the price to 0.
			price = Convert.ToInt64(offer_price * MICROS_CONVERSION_FACTOR);
		}
		catch (System.Exception)
		{
			price = 0;
		}
		Leanplum.TrackGooglePlayPurchase(m_active_transaction.Offer.Name, price, "USD", metadata, purchase.signature, null);

		add_receipt_metrics_to_active_transaction(purchase);
		validate_receipt(metadata, purchase.productId, m_active_transaction, IAPReceiptValidator.Platforms.Google);
	}

	/// <summary>
	/// Adds PackageName, ProductID, OrderID and PurchaseTime. Keys that are already present trigger
	/// an assert but are still overwritten.
	/// </summary>
	private void add_receipt_metrics_to_active_transaction(GooglePurchase purchase)
	{
		if (m_active_transaction == null)
		{
			return;
		}

		Dictionary<string, string> receipt_metrics = new Dictionary<string, string>()
		{
			{ "PackageName", purchase.packageName },
			{ "ProductID", purchase.productId },
			{ "OrderID", purchase.orderId },
			{ "PurchaseTime", purchase.purchaseTime.ToString() },
		};

		if (m_active_transaction.AdditionalMetrics == null)
		{
			m_active_transaction.AdditionalMetrics = receipt_metrics;
		}
		else
		{
			foreach (KeyValuePair<string, string> current_pair in receipt_metrics)
			{
				if (m_active_transaction.AdditionalMetrics.ContainsKey(current_pair.Key))
				{
					DebugUtils.assert(false, "[IAPPlatformGoogle] Received redundant metric key: " + current_pair.Key);
				}
				m_active_transaction.AdditionalMetrics[current_pair.Key] = current_pair.Value;
			}
		}
	}

	public override void debug_consume_product(IAPOffer offer)
	{
		if (m_active_transaction != null)
		{
			DebugUtils.assert(false, "Cannot force a consume while an IAP transaction is active");
			return;
		}

		if (! string.IsNullOrEmpty(m_active_forced_consume_product))
		{
			DebugUtils.assert(false, "Cannot force a consume while another forced consume is active");
			return;
		}

		// Claims the single forced-consume slot; consume_succeeded_event or consume_failed_event
		// clears it.
		m_active_forced_consume_product = offer.OfferID;
		GoogleIAB.consumeProduct(offer.OfferID);
	}

	public override void debug_consume_all_purchased_entitlements()
	{
		if (m_active_transaction != null)
		{
			DebugUtils.assert(false, "Cannot consume entitlements while an IAP transaction is active");
			return;
		}

		if (! string.IsNullOrEmpty(m_active_forced_consume_product))
		{
			DebugUtils.assert(false, "Cannot consume entitlements while another forced consume is active");
			return;
		}

		if (m_purchased_entitlement_offers.Count > 0)
		{
			// Refused while a purchase or forced consume is active. With nothing owned, no
			// coroutine starts.
			CoroutineManager.Instance.start_coroutine(this, "consume_all_entitlements_coroutine", consume_all_entitlements_coroutine());
		}
	}

	private System.Collections.IEnumerator consume_all_entitlements_coroutine()
	{
		// Iterates a copy, because each successful consume removes its offer from
		// m_purchased_entitlement_offers during the loop.
		List<IAPOffer> current_entitlements = new List<IAPOffer>(m_purchased_entitlement_offers);

		foreach (IAPOffer offer in current_entitlements)
		{
			debug_consume_product(offer);

			// Polls once per second until the consume callback empties the slot. If
			// debug_consume_product refused the offer, the slot is already empty and the loop
			// moves on.
			while (!string.IsNullOrEmpty(m_active_forced_consume_product))
			{
				yield return new WaitForSeconds(1.0f);
			}
		}
	}
}
