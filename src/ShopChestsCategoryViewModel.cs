/*
 * Backs the shop's chests tab: the base tab view model searches, prices, outlines and disposes the
 * chest items bound here.
 */
using System.Collections.Generic;
using Foundation.Databinding;

/// <summary>
/// The shop tab of chests.
/// </summary>
public class ShopChestsCategoryViewModel : ShopCategoryViewModel
{
	public ObservableCollection<GUIBuildChestShopItem> chestsShopItemsObservable = new ObservableCollection<GUIBuildChestShopItem>();

	protected override IEnumerable<GUIBuildShopItem> ShopItems
	{
		// Read lazily on each enumeration, so chests added to the collection later are included.
		get { return ItemsOf(chestsShopItemsObservable); }
	}
}
