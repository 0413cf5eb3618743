/*
 * Connects the game's purchase layer to the Amazon in-app purchasing plugin. init registers four
 * response listeners, then requests product data for every offer id and the user data. The
 * platform counts as initialized only after both the product-data response and a non-empty user id
 * have arrived, in either order; it then asks for purchase updates so that entitlements the user
 * already owns are unlocked again. A purchase sends only the offer's SKU. The purchase response
 * logs a metric, starts receipt validation using the user id and receipt id, and completes or
 * fails the base class's m_active_transaction.
 */
using com.amazon.device.iap.cpt;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IAPPlatformAmazon : IAPPlatformImpl<TransactionInfoAmazon>
{
	/// <summary>
	/// Keys and version value of the JSON metadata that validate_purchase passes to receipt
	/// validation.
	/// </summary>
	private const string USER_ID_KEY = "user_id";
	private const string PURCHASE_TOKEN_KEY = "purchase_token";
	private const string VERSION_KEY = "version";
	private const string AMAZON_IAP_VERSION = "2.0";

	/// <summary>
	/// Status strings compared against response.Status in the plugin's responses.
	/// </summary>
	private const string STATUS_FAILED = "FAILED";
	private const string STATUS_NOT_SUPPORTED = "NOT_SUPPORTED";
	private const string STATUS_SUCCESS = "SUCCESSFUL";
	private const string STATUS_PARTIAL_SUCCESS = "SUCCESSFUL_WITH_UNAVAILABLE_SKUS";

	/// <summary>
	/// Set by the product-data response; together with a non-empty m_user_id it gates
	/// try_init_platform.
	/// </summary>
	private bool m_data_request_received = false;
	private string m_user_id = string.Empty;


	public IAPPlatformAmazon() { }

	public override void init()
	{
		// Registered before GetProductData and GetUserData are called below, so each response is
		// routed to its private listener.
		AmazonIapV2Impl.Instance.AddGetProductDataResponseListener(new GetProductDataResponseDelegate(get_product_data_response_listener));
		AmazonIapV2Impl.Instance.AddPurchaseResponseListener(new PurchaseResponseDelegate(purchase_response_listener));
		AmazonIapV2Impl.Instance.AddGetUserDataResponseListener(new GetUserDataResponseDelegate(get_user_data_response_listener));
		AmazonIapV2Impl.Instance.AddGetPurchaseUpdatesResponseListener(new GetPurchaseUpdatesResponseDelegate(get_purchase_updates_response_listener));

		var input = new SkusInput();
		// Every offer id known to IAPManager is requested, so the prices of all offers can be
		// filled in from the response.
		input.Skus = IAPManager.Instance.get_all_offer_ids().ToList<string>();
		AmazonIapV2Impl.Instance.GetProductData(input);
		AmazonIapV2Impl.Instance.GetUserData();
	}

	protected override void make_purchase_internal(TransactionInfoAmazon info)
	{
		// The result arrives later in purchase_response_listener, which works against the
		// m_active_transaction that the base make_purchase set before calling this.
		SkuInput sku_input = new SkuInput();
		sku_input.Sku = info.Offer.OfferID;
		AmazonIapV2Impl.Instance.Purchase(sku_input);
	}

	private void purchase_response_listener(PurchaseResponse response)
	{
		//The receipt is NOT guaranteed in the response.  The only signal that can be caught is from NotifyFulfillment within the RVS, and the RVS can take up to 24 hours to respond if the internet drops off.
		if (response.Status != STATUS_SUCCESS)
		{
			//"FAILED" and "NOT SUPPORTED" are valid, probably the only statuses we can receive here
			invoke_purchase_failed_event(m_active_transaction, response.Status);
		}
		else
		{
			var receipt = response.PurchaseReceipt;

			var metric_info = new Dictionary<string, object>
			{
				{"Platform", "Amazon"},
				{"ProductType", receipt.ProductType},
				{"Token", receipt.ReceiptId},
				{"ProductID", receipt.Sku},
			};
			// Logged at Vital level as soon as the store reports success, before validation or the
			// offer lookup.
			Metrics.track_event(new MetricEventData("StoreReturned", "CyleBex", "Monetization", "IAP", new Dictionary<string, string>()
				{
					{"AdditionalData", metric_info.to_json()},
				}), MetricsLevel.Vital);

			// Validation is only started here. Completion below does not wait for its answer,
			// which comes back through the base class's receipt events.
			validate_purchase(receipt);

			// The offer is looked up from the receipt's SKU rather than from m_active_transaction.
			// A SKU unknown to IAPManager therefore fails the active transaction, even though the
			// store reported success.
			IAPOffer offer = IAPManager.Instance.get_offer_by_offer_id(receipt.Sku);
			if (offer != null)
			{
				invoke_purchase_complete_event(offer);
			}
			else
			{
				string reason = string.Format("IAPPlatformAmazon: Received a purchase_event for '{0}' but could not find a corresponding IAPOffer!", receipt.Sku);
				invoke_purchase_failed_event(m_active_transaction, reason);
			}
		}		
	}

	/// <summary>
	/// With no active transaction, only a debug metric is logged and no validation starts.
	/// </summary>
	private void validate_purchase(PurchaseReceipt amazon_receipt)
	{
		if (m_active_transaction == null)
		{
			var metric_info = new Dictionary<string, object>
			{
				{"Function", "validate_purchase"},
				{"Event", "NullActiveTransaction"},
				{"Platform", "Amazon"},
			};
			Metrics.track_event(new MetricEventData("Debug", "CyleBex", "IAP", new Dictionary<string, string>()
				{
					{"Value", metric_info.to_json()},
				}), MetricsLevel.Debug);
		}
		else
		{
			// Receipt fields are merged into the transaction's metrics first, so that
			// validate_receipt forwards them along with the price fields.
			add_receipt_metrics_to_active_transaction(amazon_receipt);
			// Metadata holds the user id from GetUserData, the receipt id as the purchase token,
			// and the version string.
			var metadata_dict = new Dictionary<string, string>()
			{
				{ USER_ID_KEY, m_user_id },
				{ PURCHASE_TOKEN_KEY, amazon_receipt.ReceiptId },
				{ VERSION_KEY, AMAZON_IAP_VERSION },
			};
			string metadata = metadata_dict.to_json();

			validate_receipt(metadata, amazon_receipt.Sku, m_active_transaction, IAPReceiptValidator.Platforms.Amazon);
		}
	}

	private void get_product_data_response_listener(GetProductDataResponse response)
	{
		// Either failure status still marks the platform Initialized, but with ReadyForPurchases
		// false, so make_purchase rejects every purchase.
		if ((response.Status == STATUS_NOT_SUPPORTED) || (response.Status == STATUS_FAILED))
		{
			invoke_initialized_event(false);
		}
		else
		{
			if (response.Status.Equals(STATUS_PARTIAL_SUCCESS))
			{
				//unavailable skus are accessible in response.UnavailableSkus;
			}

			// Products with no matching offer are ignored. Offers missing from ProductDataMap keep
			// their existing Price.
			foreach (ProductData product in response.ProductDataMap.Values)
			{
				var offer = IAPManager.Instance.get_offer_by_offer_id(product.Sku);
				if (offer != null)
				{
					offer.Price = product.Price;
				}
			}
			m_data_request_received = true;
			try_init_platform();
		}
	}

	/// <summary>
	/// Only a SUCCESSFUL response is processed; other statuses are dropped silently. Each receipt
	/// whose SKU matches an offer unlocks that offer's entitlements again, and IAPManager is
	/// notified once if any receipt matched.
	/// </summary>
	private void get_purchase_updates_response_listener(GetPurchaseUpdatesResponse response)
	{
		if (response.Status == STATUS_SUCCESS)
		{
			bool set_made_purchase_ever_true = false;
			foreach (PurchaseReceipt receipt in response.Receipts)
			{
				var offer = IAPManager.Instance.get_offer_by_offer_id(receipt.Sku);
				if (offer != null)
				{
					offer.unlock_entitlements();
					set_made_purchase_ever_true = true;
				}
			}

			if (set_made_purchase_ever_true)
			{
				IAPManager.Instance.SendMessage("set_made_purchase_ever_true_receiver");
			}
		}
	}

	private void try_init_platform()
	{
		// Called from both the product-data listener and the user-data listener; only the second
		// of the two to arrive passes this check. For example, if user data comes first,
		// m_data_request_received is still false and nothing happens; the later product-data
		// response then sets the flag and initializes.
		if (m_data_request_received && !string.IsNullOrEmpty(m_user_id))
		{
			invoke_initialized_event(true);

			ResetInput reset_input = new ResetInput();
			reset_input.Reset = false;
			AmazonIapV2Impl.Instance.GetPurchaseUpdates(reset_input);
		}
	}

	private void get_user_data_response_listener(GetUserDataResponse response)
	{
		// An empty user id leaves initialization pending.
		m_user_id = response.AmazonUserData.UserId;
		try_init_platform();
	}

	/// <summary>
	/// Adds ProductID, ProductType and Token. If AdditionalMetrics already holds one of these keys,
	/// the code asserts and then overwrites the value anyway.
	/// </summary>
	private void add_receipt_metrics_to_active_transaction(PurchaseReceipt receipt)
	{
		if (m_active_transaction == null)
		{
			return;
		}

		Dictionary<string, string> receipt_metrics = new Dictionary<string, string>()
		{
			{ "ProductID", receipt.Sku },
			{ "ProductType", receipt.ProductType },
			{ "Token", receipt.ReceiptId },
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
					DebugUtils.assert(false, "[IAPPlatformAmazon] Received redundant metric key: " + current_pair.Key);
				}
				m_active_transaction.AdditionalMetrics[current_pair.Key] = current_pair.Value;
			}
		}
	}

	/// <summary>
	/// The debug consume calls do nothing on this platform.
	/// </summary>
	public override void debug_consume_product(IAPOffer offer) { }

	public override void debug_consume_all_purchased_entitlements() { }
}
