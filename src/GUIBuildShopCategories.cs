/*
 * Looks up shop items and their price data across the category view models this menu holds,
 * casting each to ShopCategoryViewModel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.Enums;
using Core;

public class GUIBuildShopCategories : MenuController
{
    GUIBuildShopMenu shopMenu;

    public GUIBuildShopMenu ShopMenu
    {
        get
        {
            // The parent lookup runs once and is cached; a menu passed to Intialize replaces it.
            return shopMenu ?? (shopMenu = GetComponentInParent<GUIBuildShopMenu>());
        }
    }

    public void Intialize(GUIBuildShopMenu shop)
    {
        shopMenu = shop;
    }

    //find and return shop item by id
    public GUIBuildShopItem FindGuiBuildShopItem(string itemId)
    {
        GUIBuildShopItem foundShopItem = null;
        // Categories are searched in list order, and the first match wins.
        for (int i = 0; i < MenuViewModels.Count; i++)
        {
            foundShopItem = ((ShopCategoryViewModel)MenuViewModels[i]).FindGuiShopItem(itemId);
            if (foundShopItem != null)
            {
                return foundShopItem;
            }
        }
        Debug.LogError("Couldn't find item:  + " + itemId);
        return null;
    }


    public List<ShopItemPriceData> GetShopItemsPriceDatas(ShopCategoryType category)
    {
        // The enum's integer value is used as the list index, so list order must match
        // ShopCategoryType.
        return ((ShopCategoryViewModel)MenuViewModels[(int)category]).GetShopItemsPriceDatas();
    }
}
