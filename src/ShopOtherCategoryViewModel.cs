using System.Collections.Generic;
using Foundation.Databinding;

/// <summary>
/// The shop tab of other items (goblin workers, shields, tickets).
/// </summary>
public class ShopOtherCategoryViewModel : ShopCategoryViewModel
{
	public ObservableCollection<GUIBuildOtherShopItem> otherShopItemsObservable = new ObservableCollection<GUIBuildOtherShopItem>();

	protected override IEnumerable<GUIBuildShopItem> ShopItems
	{
		get { return ItemsOf(otherShopItemsObservable); }
	}
}
