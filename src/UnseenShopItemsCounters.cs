using System.Collections.Generic;
using System;
using System.Linq;

using Core.InitData;
using Core.Enums;

using UnityEngine;

/// <summary>
/// Counts, per shop category, how many current shop items are unseen or now cheaper than when last
/// seen, compared against a ShopLastSeenItemsList. CalculatedCounters zeroes every category and
/// then walks the new items. It maps each item to a category with GetShopCategoryType and skips the
/// category the shop GUI currently shows. The counts are held only in memory; GetCounter, GetSum
/// and ClearCounter read or reset them.
/// </summary>
public class UnseenShopItemsCounters
{
    private Dictionary<ShopCategoryType, int> items = new Dictionary<ShopCategoryType, int>();

    public UnseenShopItemsCounters()
    {
    }

    /// <summary>
    /// Adds the counters of all categories, which gives 0 before CalculatedCounters has first run.
    /// </summary>
    public int GetSum { get { return items.Values.Sum(); } }

    public int GetCounter(ShopCategoryType category)
    {
        // Before CalculatedCounters has run, no keys exist, so every category logs an error and
        // reads as 0.
        if (!items.ContainsKey(category))
        {
            Debug.LogError(string.Format("There is no Key {0} in items dictionary in GetCounter() in UmsennShopItemsCounter!", category));
            return 0;
        }

        return items[category];
    }

    /// <summary>
    /// Calculate number of new shop items compared to list of last seen items
    /// </summary>
    /// <param name="newShopItems">current shop items fetch from server</param>
    /// <param name="lastSeenItems">list containing information about earlier seen items when shop was opened before</param>
    public void CalculatedCounters(List<ShopItemPriceData> newShopItems, ShopLastSeenItemsList lastSeenItems)
    {
        ResetItems();

        // Items without init data are ignored, just as ShopItemsList does.
        for (int i = 0; i < newShopItems.Count; i++)
        {
            ShopItemInitData shopItemInitData = InitDataManager.instance.FindShopItem(newShopItems[i].itemId);
            if (shopItemInitData == null)
            {
                continue;
            }

            ShopCategoryType category = GetShopCategoryType(shopItemInitData.itemType, shopItemInitData);

            // If the current category is the category we're currently in, ignore and just move on
            if (Singleton<GUIBuild>.instance.Shop.currentCategory == category)
            {
                continue;
            }
            else
            {
                // GetItems may add an empty entry for this category to lastSeenItems, which makes
                // every item in that category count as new.
                List<ShopItemPriceData> currentCategoryList = lastSeenItems.GetItems(category);
               
                if (IsNewOrBetterPrice(newShopItems[i], currentCategoryList))
                {
                    // Indexing works because ResetItems created a key for each enum value
                    // beforehand.
                    items[category]++;
                }
            }
        }
    }

    public void ClearCounter(ShopCategoryType category)
    {
        SetCounter(category, 0);
    }

    public ShopCategoryType GetShopCategoryType(ShopItemType shopItemType, ShopItemInitData shopItemInitData)
    {
        switch (shopItemType)
        {
            case ShopItemType.Chest:
                return ShopCategoryType.Chests;
            case ShopItemType.Card:
                // A card counts under Heroes when its game card's category is Hero, and under
                // Cards otherwise.
                GameCard cardByCodeName = PersistentSingleton<InitDataManager>.instance.FindGameCard(PersistentSingleton<InitDataManager>.instance.FindShopItem(shopItemInitData.itemId).cardCodeName, true);
                if (cardByCodeName.category == GameCardCategory.Hero)
                {
                    return ShopCategoryType.Heroes;
                }
                else
                {
                    return ShopCategoryType.Cards;
                }
            case ShopItemType.Resource:
                // Ticket packs go to Other, and every other currency goes to Resources.
                if (shopItemInitData.resourceCurrency == CurrencyType.Tickets)
                {
                    return ShopCategoryType.Other;
                }
                else
                {
                    return ShopCategoryType.Resources;
                }
            case ShopItemType.PVPShield:
                return ShopCategoryType.Other;
            case ShopItemType.Goblin:
                return ShopCategoryType.Other;
            case ShopItemType.DragonAutoRespawn:
                return ShopCategoryType.Other;
            case ShopItemType.Hero:
                return ShopCategoryType.Heroes;
            case ShopItemType.Bundle:
                // Bundles have no category of their own, so they are logged and counted under
                // Chests.
                Debug.LogError("Unsupported type: " + shopItemType + " in UnseenShopItemsCounters");
                return ShopCategoryType.Chests;
            default:
                Debug.LogError("Unsupported type: " + shopItemType + " in UnseenShopItemsCounters");
                return ShopCategoryType.Chests;
        }
    }

    #region private

    private void SetCounter(ShopCategoryType category, int count)
    {
        items[category] = count;
    }

    private bool IsNewOrBetterPrice(ShopItemPriceData newItem, List<ShopItemPriceData> oldItems)
    {
        foreach (ShopItemPriceData oldItem in oldItems)
        {
            if (oldItem.itemId == newItem.itemId)
            {
                // Only the first old entry with the same id decides. A drop of more than 0.0001
                // counts: an old price of 100 against a new price of 80 gives true, while a new
                // price of 100 or 120 gives false.
                return (Math.Abs(newItem.price - oldItem.price) > 0.0001) && newItem.price < oldItem.price;
            }
        }
        // An id not found in the old list counts as new.
        return true; // new item
    }

    private void ResetItems()
    {
        items.Clear();
        for (int i = 0; i < Enum.GetNames(typeof(ShopCategoryType)).Length; i++)
        {
            // This uses the same consecutive-from-zero cast as ShopLastSeenItemsList.ResetItems,
            // giving one zeroed counter per index.
            items.Add((ShopCategoryType)i, 0);
        }
    }
    #endregion
}
