// Stand-in for Prime31's Google Play In-App Billing plugin (GoogleIAB): a billing service with no
// store behind it. Billing answers as supported; the inventory lists every SKU asked about with a
// placeholder price "0.00" and no purchases; every purchase answers failed, unless a test's own
// call sets TestNextPurchaseSucceeds first. Results are raised on GoogleIABManager's events before
// the call returns.
using System;
using System.Collections.Generic;

public static class GoogleIAB
{
	/// <summary>The display price every SKU answers with; callers parse it as a number.</summary>
	public const string PLACEHOLDER_PRICE = "0.00";

	public const string PLACEHOLDER_CURRENCY_CODE = "USD";

	// Purchases made through the test hook and not consumed yet.
	private static readonly List<GooglePurchase> s_owned = new List<GooglePurchase>();

	/// <summary>Test hook: the next purchase succeeds and is owned until consumed; cleared once used.</summary>
	public static bool TestNextPurchaseSucceeds { get; set; }

	public static void init(string publicKey)
	{
		GoogleIABManager.raise_billing_supported();
	}

	public static void queryInventory(string[] skus)
	{
		var sku_infos = new List<GoogleSkuInfo>();
		if (skus != null)
		{
			foreach (string sku in skus)
			{
				var info = new GoogleSkuInfo();
				info.productId = sku;
				info.price = PLACEHOLDER_PRICE;
				info.priceAmountMicros = 0;
				info.priceCurrencyCode = PLACEHOLDER_CURRENCY_CODE;
				sku_infos.Add(info);
			}
		}

		GoogleIABManager.raise_query_inventory_succeeded(new List<GooglePurchase>(s_owned), sku_infos);
	}

	public static void purchaseProduct(string sku)
	{
		if (!TestNextPurchaseSucceeds)
		{
			GoogleIABManager.raise_purchase_failed("User canceled");
			return;
		}

		TestNextPurchaseSucceeds = false;
		var purchase = new GooglePurchase();
		purchase.productId = sku;
		purchase.packageName = string.Empty;
		purchase.orderId = "GPA." + Guid.NewGuid().ToString("N");
		purchase.purchaseToken = Guid.NewGuid().ToString("N");
		purchase.purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		purchase.signature = string.Empty;
		purchase.originalJson = string.Format("{{\"orderId\":\"{0}\",\"productId\":\"{1}\",\"purchaseTime\":{2},\"purchaseToken\":\"{3}\"}}",
			purchase.orderId, (sku ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\""), purchase.purchaseTime, purchase.purchaseToken);
		s_owned.Add(purchase);

		GoogleIABManager.raise_purchase_succeeded(purchase);
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = s_owned.Find(item => item.productId == sku);
		if (purchase == null)
		{
			GoogleIABManager.raise_consume_purchase_failed("Item not owned");
			return;
		}

		s_owned.Remove(purchase);
		GoogleIABManager.raise_consume_purchase_succeeded(purchase);
	}
}
