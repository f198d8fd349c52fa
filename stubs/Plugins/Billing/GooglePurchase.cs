// Stand-in for the billing plugin's purchase record: which product, and its state.
public class GooglePurchase
{
	public enum GooglePurchaseState { Purchased }

	public string productId;
	public GooglePurchaseState purchaseState;

	internal GooglePurchase(string id)
	{
		productId = id;
		purchaseState = GooglePurchaseState.Purchased;
	}
}
