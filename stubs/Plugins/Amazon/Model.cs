// Stand-in for the Amazon In-App Purchasing v2 plugin's inputs, responses, models and response
// delegates (com.amazon.device.iap.cpt), with the members the callers use.
using System.Collections.Generic;

namespace com.amazon.device.iap.cpt
{
	public delegate void GetProductDataResponseDelegate(GetProductDataResponse eventName);

	public delegate void PurchaseResponseDelegate(PurchaseResponse eventName);

	public delegate void GetUserDataResponseDelegate(GetUserDataResponse eventName);

	public delegate void GetPurchaseUpdatesResponseDelegate(GetPurchaseUpdatesResponse eventName);

	public sealed class SkuInput
	{
		public string Sku { get; set; }
	}

	public sealed class SkusInput
	{
		public List<string> Skus { get; set; }
	}

	public sealed class ResetInput
	{
		public bool Reset { get; set; }
	}

	public sealed class ProductData
	{
		public string Sku { get; set; }
		public string Price { get; set; }
	}

	public sealed class PurchaseReceipt
	{
		public string ReceiptId { get; set; }
		public string Sku { get; set; }
		public string ProductType { get; set; }
	}

	public sealed class UserData
	{
		public string UserId { get; set; }
	}

	public sealed class GetProductDataResponse
	{
		public string Status { get; set; }
		public Dictionary<string, ProductData> ProductDataMap { get; set; }
	}

	public sealed class PurchaseResponse
	{
		public string Status { get; set; }
		public PurchaseReceipt PurchaseReceipt { get; set; }
	}

	public sealed class GetPurchaseUpdatesResponse
	{
		public string Status { get; set; }
		public List<PurchaseReceipt> Receipts { get; set; }
	}

	public sealed class GetUserDataResponse
	{
		public UserData AmazonUserData { get; set; }
	}
}
