// Stand-in for the Google Play billing plugin's event hub: the answers to GoogleIAB's calls.
using System;
using System.Collections.Generic;

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
#pragma warning disable 0067	// no stand-in answer fails a query
	public static event Action<string> queryInventoryFailedEvent;
#pragma warning restore 0067
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;

	internal static void RaiseBilling(bool supported)
	{
		// Here a device without billing always gets this one fixed message, whereas the real
		// plugin passes on the billing service's own error text.
		if (supported) { if (billingSupportedEvent != null) billingSupportedEvent(); }
		else if (billingNotSupportedEvent != null) billingNotSupportedEvent("Billing service unavailable on device");
	}

	internal static void RaiseQuery(List<GooglePurchase> purchases, List<GoogleSkuInfo> products)
	{
		if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, products);
	}

	internal static void RaisePurchaseFailed(string error)
	{
		if (purchaseFailedEvent != null) purchaseFailedEvent(error);
	}

	internal static void RaisePurchased(GooglePurchase purchase, string purchaseData, string signature)
	{
		if (purchaseCompleteAwaitingVerificationEvent != null) purchaseCompleteAwaitingVerificationEvent(purchaseData, signature);
		if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
	}
}
