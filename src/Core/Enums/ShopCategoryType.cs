namespace Core.Enums
{
	/// <summary>
	/// Tabs of the shop, in the shop's tab order; UnseenShopItemsCounters sorts every shop item into one of them.
	/// </summary>
	public enum ShopCategoryType
	{
		Chests,
		Heroes,
		Resources,
		Cards,
		Other
	}
}
