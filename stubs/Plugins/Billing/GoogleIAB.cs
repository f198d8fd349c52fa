// Stand-in for the Google Play billing plugin's calls. There is no store: every answer comes on a
// later frame (Host.Post) and is unpaid (billing supported, nothing owned, no products listed, a
// purchase fails) unless a test's own call (the test* members below) says otherwise.
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
	static bool s_bSupported = true;
	static readonly List<GoogleSkuInfo> s_Products = new List<GoogleSkuInfo>();
	static readonly List<GooglePurchase> s_Owned = new List<GooglePurchase>();
	static int s_nPurchaseResponse = 6;	// the store's response code: 0 is success, 7 already owned

	public static void init(string publicKey)
	{
		bool supported = s_bSupported;
		Host.Post(() => GoogleIABManager.RaiseBilling(supported));
	}

	// Answers with every owned purchase and the listed products among the asked ones.
	public static void queryInventory(string[] skus)
	{
		var purchases = new List<GooglePurchase>(s_Owned);
		var products = s_Products.FindAll(p => System.Array.IndexOf(skus, p.productId) >= 0);
		Host.Post(() => GoogleIABManager.RaiseQuery(purchases, products));
	}

	// Fails with "purchase failed:<code>:<reason>" unless a test set response 0.
	public static void purchaseProduct(string sku)
	{
		int response = s_nPurchaseResponse;
		Host.Post(() => {
			if (response != 0)
			{
				string reason = response == 7 ? "Item Already Owned" : "Error";
				GoogleIABManager.RaisePurchaseFailed("purchase failed:" + response + ":" + reason);
				return;
			}
			var purchase = new GooglePurchase(sku);
			s_Owned.Add(purchase);
			GoogleIABManager.RaisePurchased(purchase, "{\"productId\":\"" + sku + "\",\"purchaseState\":0}", "");
		});
	}

	// ---- Test-only: nothing but a test's own call may use these. ----

	// Lists a product in the store.
	public static void testAddProduct(string productId, string title, string price)
	{
		s_Products.Add(new GoogleSkuInfo(productId, title, price));
	}

	// Makes the account own a product (queryInventory reports it as purchased).
	public static void testAddOwned(string productId)
	{
		s_Owned.Add(new GooglePurchase(productId));
	}

	// The response that later purchases get: 0 succeeds, 7 is "already owned", anything else fails.
	public static void testSetPurchaseResponse(int response)
	{
		s_nPurchaseResponse = response;
	}

	// Whether init answers "supported" (true) or "not supported".
	public static void testSetBillingSupported(bool supported)
	{
		s_bSupported = supported;
	}
}
