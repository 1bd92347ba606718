namespace Core.Enums
{
	/// <summary>
	/// Tabs of the shop; UnseenShopItemsCounters sorts every shop item into one of them.
	/// </summary>
	public enum ShopCategoryType
	{
		Chests,
		Resources,
		Cards,
		Heroes,
		Other
	}
}
