/*
 * Keeps, for each shop category, the price entries the player last saw, and persists the whole
 * object as JSON in PlayerPrefs under a single key. GetItems adds an empty entry for a category it
 * cannot find. UpdateItems replaces or adds a category's list and saves at once. ResetItems
 * recreates one empty entry per enum value without saving.
 */
using Core.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

[Serializable]
public class ShopLastSeenItemsList
{
    public List<ShopLastSeenItemsObject> items = new List<ShopLastSeenItemsObject>();
   
    #region public

    public List<ShopItemPriceData> GetItems(ShopCategoryType category)
    {
        ShopLastSeenItemsObject result = items.Find(obj => obj.shopCategoryType == category);

        if (result == null) //In case the stored list is out of sync with the ShopCategoryType enum
        {
            result = new ShopLastSeenItemsObject { shopCategoryType = category };
            items.Add(result);
        }

        // The stored list itself is returned, so callers' changes affect this object. The entry
        // added above is not saved until something calls SaveLastSeenItemsList.
        return result.shopItemPricesDataList;
    }

    public void UpdateItems(ShopCategoryType category, List<ShopItemPriceData> shopItems)
    {
        ShopLastSeenItemsObject result = items.Find(obj => obj.shopCategoryType == category);

        // This repeats the lookup above and is equivalent to checking result for null.
        if (items.Find(obj => obj.shopCategoryType == category) == null) //In case the stored list is out of sync with the ShopCategoryType enum
        {
            items.Add(new ShopLastSeenItemsObject { shopCategoryType = category, shopItemPricesDataList = shopItems});
        }
        else
        {
            result.shopItemPricesDataList = shopItems;
        }
        
        // Every update rewrites the whole serialized object.
        SaveLastSeenItemsList();
    }

    public void SaveLastSeenItemsList()
    {
        PlayerPrefsManager.SetString("lastSeenShopItemsV2", JsonConvert.SerializeObject(this));
    }

    public void ResetItems()
    {
        items.Clear();

        for (int i = 0; i < Enum.GetNames(typeof(ShopCategoryType)).Length; i++)
        {
            // The indices 0 to count − 1 are cast to the enum, which matches its values only if
            // they run consecutively from zero.
            ShopLastSeenItemsObject newObj = new ShopLastSeenItemsObject { shopCategoryType = (ShopCategoryType)i };
            items.Add(newObj);
        }
    }
    #endregion
}

[Serializable]
public class ShopLastSeenItemsObject
{
    public ShopCategoryType shopCategoryType;
    public List<ShopItemPriceData> shopItemPricesDataList = new List<ShopItemPriceData>();
}
