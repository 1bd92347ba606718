using System.Collections.Generic;
using Foundation.Databinding;

/// <summary>
/// The shop tab of resources (gold, gems).
/// </summary>
public class ShopResourcesCategoryViewModel : ShopCategoryViewModel
{
	public ObservableCollection<GUIBuildResourceShopItem> resourcesShopItemsObservable = new ObservableCollection<GUIBuildResourceShopItem>();

	protected override IEnumerable<GUIBuildShopItem> ShopItems
	{
		get { return ItemsOf(resourcesShopItemsObservable); }
	}
}
