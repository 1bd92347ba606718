/// <summary>
/// Backend "BuyShopItem": buys a shop item for soft currency; what it gives and costs comes back as
/// changes of the user.
/// </summary>
public class BuyShopItemRequest : Request
{
	public BuyShopItemRequest(string itemId) : base("BuyShopItem")
	{
		AddAttribute("itemId", itemId);
	}
}
