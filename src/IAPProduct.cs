/// <summary>
/// Snapshot of a Unity IAP product's store-specific id, localized title, description and currency
/// code; price and formattedPrice both hold localizedPrice as a decimal string. productId is the
/// store-specific id, which SetPrices matches against a ShopItem's appStoreId or googlePlayId.
/// </summary>
public class IAPProduct
{
	public IAPProduct(UnityEngine.Purchasing.Product prod)
	{
		this.productId = prod.definition.storeSpecificId;
		this.title = prod.metadata.localizedTitle;
		this.price = prod.metadata.localizedPrice.ToString();
		this.formattedPrice = prod.metadata.localizedPrice.ToString();
		this.description = prod.metadata.localizedDescription;
		this.currencyCode = prod.metadata.isoCurrencyCode;
	}

	public string productId { get; private set; }

	public string title { get; private set; }

	public string price { get; private set; }

	public string formattedPrice { get; private set; }

	public string description { get; private set; }

	public string currencyCode { get; private set; }

	public override string ToString()
	{
		return string.Format("[IAPProduct[: productId: {0}, title: {1}, price: {2}, description: {3}, priceCurrencyCode: {4}]", new object[]
		{
			this.productId,
			this.title,
			this.price,
			this.description,
			this.currencyCode
		});
	}
}
