using System.Collections.Generic;
using Foundation.Databinding;

/// <summary>
/// The shop tab of cards other than heroes.
/// </summary>
public class ShopCardsCategoryViewModel : ShopCategoryViewModel
{
	public ObservableCollection<GUIBuildCardShopItem> cardsShopItemsObservable = new ObservableCollection<GUIBuildCardShopItem>();

	protected override IEnumerable<GUIBuildShopItem> ShopItems
	{
		get { return ItemsOf(cardsShopItemsObservable); }
	}
}
