using System.Collections.Generic;
using Core.Enums;
using UnityEngine;

/// <summary>
/// One tab of the shop (chests, heroes, resources, cards, other), registered with the shop's
/// category controller under its ShopCategoryType. It holds the tab's shop items; the shop fills
/// them from the shop list.
/// </summary>
public abstract class ShopCategoryViewModel : MenuViewModel
{
	public ShopCategoryType categoryType;

	public override int Type
	{
		get { return (int)categoryType; }
	}

	/// <summary>
	/// The tab's items, in list order.
	/// </summary>
	protected abstract IEnumerable<GUIBuildShopItem> ShopItems { get; }

	/// <summary>
	/// The tab's item with that id; null when the tab has none.
	/// </summary>
	public GUIBuildShopItem FindGuiShopItem(string itemId)
	{
		foreach (var item in ShopItems)
		{
			if (item.ShopItemData != null && item.ShopItemData.itemId == itemId)
			{
				return item;
			}
		}
		return null;
	}

	public List<ShopItemPriceData> GetShopItemsPriceDatas()
	{
		var priceDatas = new List<ShopItemPriceData>();
		foreach (var item in ShopItems)
		{
			if (item.ShopItemData != null)
			{
				priceDatas.Add(item.ShopItemData.priceData);
			}
		}
		return priceDatas;
	}

	/// <summary>
	/// Any one of the tab's items; null when the tab is empty.
	/// </summary>
	public GUIBuildShopItem GetRandomShopItem()
	{
		var items = new List<GUIBuildShopItem>(ShopItems);
		return items.Count > 0 ? items[Random.Range(0, items.Count)] : null;
	}

	/// <summary>
	/// Outlines every item of the tab (a special offer points at it) or none.
	/// </summary>
	public void SetCategoryItemsOutlinesActive(bool isActive)
	{
		foreach (var item in ShopItems)
		{
			item.IsOutlineActive = isActive;
		}
	}

	protected override void OnDestroy()
	{
		// Each item drops its product update subscription.
		foreach (var item in ShopItems)
		{
			item.Dispose();
		}
		base.OnDestroy();
	}

	/// <summary>
	/// The items of a bound collection, as shop items.
	/// </summary>
	protected static IEnumerable<GUIBuildShopItem> ItemsOf<T>(Foundation.Databinding.ObservableCollection<T> collection) where T : GUIBuildShopItem
	{
		for (int i = 0; i < collection.Count; i++)
		{
			yield return collection[i];
		}
	}
}
