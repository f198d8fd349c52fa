using UnityEngine;

/// <summary>
/// Android twin of iOS_StoreKitEventListener: sits in the title scene and keeps the billing
/// service's answer to GoogleIAB.init. Either answer sets isInitialized; only "supported" sets
/// isBillingSupport.
/// </summary>
public class And_IABEventListener : MonoBehaviour {
	static string eTAG = "And_IABEventListener";

	public static bool isInitialized = false;
	public static bool isBillingSupport = false;

	void OnEnable()
	{
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
	}

	void OnDisable()
	{
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
	}

	void billingSupportedEvent()
	{
		TADebug.Log(eTAG, "billingSupportedEvent");
		isBillingSupport = true;
		isInitialized = true;
	}

	void billingNotSupportedEvent(string error)
	{
		TADebug.Log(eTAG, "billingNotSupportedEvent: " + error);
		isBillingSupport = false;
		isInitialized = true;
	}
}
