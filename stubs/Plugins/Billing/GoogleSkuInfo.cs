// Stand-in for the billing plugin's product listing: id, title and price as the store shows them.
public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string price;

	internal GoogleSkuInfo(string id, string productTitle, string productPrice)
	{
		productId = id;
		title = productTitle;
		price = productPrice;
	}
}
