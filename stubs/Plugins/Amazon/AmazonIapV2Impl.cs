// Stand-in for the Amazon In-App Purchasing v2 plugin for Unity (com.amazon.device.iap.cpt.AmazonIapV2Impl):
// a billing service with no store behind it. Product data answers every SKU asked about with a
// placeholder price "0.00"; every purchase answers FAILED, unless a test's own call sets
// TestNextPurchaseSucceeds first. Responses reach the listeners before the call returns.
using System;
using System.Collections.Generic;

namespace com.amazon.device.iap.cpt
{
	public class AmazonIapV2Impl
	{
		public const string STATUS_SUCCESSFUL = "SUCCESSFUL";
		public const string STATUS_FAILED = "FAILED";

		/// <summary>The price every product answers with; callers parse it as a number.</summary>
		public const string PLACEHOLDER_PRICE = "0.00";

		/// <summary>The store user the stand-in answers with.</summary>
		public const string LOCAL_USER_ID = "local-user";

		private static readonly AmazonIapV2Impl s_instance = new AmazonIapV2Impl();

		private GetProductDataResponseDelegate m_product_data_listeners;
		private PurchaseResponseDelegate m_purchase_listeners;
		private GetUserDataResponseDelegate m_user_data_listeners;
		private GetPurchaseUpdatesResponseDelegate m_purchase_updates_listeners;

		private AmazonIapV2Impl()
		{
		}

		public static AmazonIapV2Impl Instance
		{
			get { return s_instance; }
		}

		/// <summary>Test hook: the next purchase answers SUCCESSFUL with a receipt; cleared once used.</summary>
		public static bool TestNextPurchaseSucceeds { get; set; }

		public void AddGetProductDataResponseListener(GetProductDataResponseDelegate listener)
		{
			m_product_data_listeners += listener;
		}

		public void AddPurchaseResponseListener(PurchaseResponseDelegate listener)
		{
			m_purchase_listeners += listener;
		}

		public void AddGetUserDataResponseListener(GetUserDataResponseDelegate listener)
		{
			m_user_data_listeners += listener;
		}

		public void AddGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate listener)
		{
			m_purchase_updates_listeners += listener;
		}

		public void GetProductData(SkusInput input)
		{
			var response = new GetProductDataResponse();
			response.Status = STATUS_SUCCESSFUL;
			response.ProductDataMap = new Dictionary<string, ProductData>();
			if (input != null && input.Skus != null)
			{
				foreach (string sku in input.Skus)
				{
					var product = new ProductData();
					product.Sku = sku;
					product.Price = PLACEHOLDER_PRICE;
					response.ProductDataMap[sku] = product;
				}
			}

			if (m_product_data_listeners != null)
			{
				m_product_data_listeners(response);
			}
		}

		public void GetUserData()
		{
			var response = new GetUserDataResponse();
			response.AmazonUserData = new UserData();
			response.AmazonUserData.UserId = LOCAL_USER_ID;

			if (m_user_data_listeners != null)
			{
				m_user_data_listeners(response);
			}
		}

		public void Purchase(SkuInput input)
		{
			var response = new PurchaseResponse();
			if (TestNextPurchaseSucceeds)
			{
				TestNextPurchaseSucceeds = false;
				response.Status = STATUS_SUCCESSFUL;
				response.PurchaseReceipt = new PurchaseReceipt();
				response.PurchaseReceipt.Sku = input.Sku;
				response.PurchaseReceipt.ReceiptId = Guid.NewGuid().ToString("N");
				response.PurchaseReceipt.ProductType = "CONSUMABLE";
			}
			else
			{
				response.Status = STATUS_FAILED;
			}

			if (m_purchase_listeners != null)
			{
				m_purchase_listeners(response);
			}
		}

		public void GetPurchaseUpdates(ResetInput input)
		{
			var response = new GetPurchaseUpdatesResponse();
			response.Status = STATUS_SUCCESSFUL;
			response.Receipts = new List<PurchaseReceipt>();

			if (m_purchase_updates_listeners != null)
			{
				m_purchase_updates_listeners(response);
			}
		}
	}
}
