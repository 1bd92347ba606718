/*
 * Hero shop tab: its cards sit in a bound collection that the base class reads through ShopItems
 * for lookup, prices, outlines and disposal.
 */
using System.Collections.Generic;
using Foundation.Databinding;

/// <summary>
/// The shop tab of hero cards.
/// </summary>
public class ShopHeroesCategoryViewModel : ShopCategoryViewModel
{
	public ObservableCollection<GUIBuildCardShopItem> heroCardsShopItemsObservable = new ObservableCollection<GUIBuildCardShopItem>();

	protected override IEnumerable<GUIBuildShopItem> ShopItems
	{
		// ItemsOf reads the collection lazily by index, so each pass sees its current contents.
		get { return ItemsOf(heroCardsShopItemsObservable); }
	}
}
