/*
 * Builds the shop catalog from the server's price entries. Each entry's itemId is looked up in
 * init data, entries without a match are skipped, and a ShopItem subclass is chosen by item type.
 * Every item goes through AddItem, which indexes it three ways: a list in input order, a
 * dictionary by itemId, and lists by type. The lookup methods read those indexes; a search by
 * store product id walks the list.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.InitData;
using Core.Enums;

public class ShopItemsList
{
	public List<ShopItem> shopItems;
	public Dictionary<string, ShopItem> shopItemsById;
	public Dictionary<ShopItemType, List<ShopItem>> shopItemsByType;

	public ShopItemsList(List<ShopItemPriceData> list)
	{
        if (list == null)
        {
            // A null input gives an empty but fully initialized catalog.
            list = new List<ShopItemPriceData>();
        }

		shopItems = new List<ShopItem>();
        shopItemsById = new Dictionary<string, ShopItem>();
        shopItemsByType = new Dictionary<ShopItemType, List<ShopItem>>();

        foreach (ShopItemPriceData itemPriceData in list)
        {
            ShopItemInitData itemInitData = PersistentSingleton<InitDataManager>.instance.FindShopItem(itemPriceData.itemId);
            if (itemInitData == null)
            {
                continue;
            }

            switch (itemInitData.itemType)
            {
                case ShopItemType.Card:
                    ShopItemCard shopItemCard = new ShopItemCard(itemInitData, itemPriceData);
                   
                    GameCard cardByCodeName = InitDataManager.instance.FindGameCard(itemInitData.cardCodeName, true);
                    // For hero cards, the offer switches to the local user's owned version of the
                    // same base hero when its rarity is strictly higher. Otherwise the init data's
                    // code name is kept.
                    if (cardByCodeName.category == GameCardCategory.Hero)
                    {
                        UserGameCard userHero = User.LocalUser.FindGameCardByBaseCodeName(cardByCodeName.BaseCodeName);
                        if (userHero != null && userHero.GetGameCard().rarity > cardByCodeName.rarity)
                        {
                            // User already owns a higher rarity version of this hero, so show that one
                            shopItemCard.codeName = userHero.CodeName;
                        }
                    }

                    AddItem(shopItemCard);
                    break;
                case ShopItemType.Chest:
                    AddItem(new ShopItemChest(itemInitData, itemPriceData));
                    break;
                case ShopItemType.PVPShield:
                    AddItem(new ShopItemChestsShield(itemInitData, itemPriceData));
                    break;
                case ShopItemType.DragonAutoRespawn:
                    AddItem(new ShopItemDragonAutoRespawn(itemInitData, itemPriceData));
                    break;
                case ShopItemType.Goblin:
                    AddItem(new ShopItemGoblin(itemInitData, itemPriceData));
                    break;
                case ShopItemType.Resource:
                    AddItem(new ShopItemResource(itemInitData, itemPriceData));
                    break;
                case ShopItemType.Bundle:
                    AddItem(new ShopItemBundle(itemInitData, itemPriceData));
                    break;
                default:
                    // Types without a case here, such as Hero, are logged and left out of every
                    // index.
                    Debug.LogError("Unsupported type: " + itemInitData.itemType);
                    break;
            }
        }
    }

    #region interface
    public ShopItem FindItemByItemId(string itemId)
    {
        ShopItem result = null;
        // A missing id logs an error and returns null.
        if (!shopItemsById.TryGetValue(itemId, out result))
        {
            Debug.LogError("Couldn't find shop item for: " + itemId);

            return null;
        }

        return result;
    }

	public ShopItem FindItemByProductId(Store store, string productId)
	{
		ShopItem result = null;
		// The first item in input order whose id for the requested store matches is returned. Only
		// AppStore and GooglePlay are compared, so any other store always gets null and an error
		// log.
		foreach(ShopItem item in shopItems)
		{
			if((store == Store.AppStore)&&(item.appStoreId == productId))
			{
				result = item;
				break;
			}
			else if((store == Store.GooglePlay)&&(item.googlePlayId == productId))
			{
				result = item;
				break;
			}
		}
		
		if(result == null)
        {
			Debug.LogError("Couldn't find shop item for: " + productId);
        }
			
		return result;
	}

    public List<ShopItem> FindItemsByType(ShopItemType itemType)
    {
        List<ShopItem> result = null;
        if (!shopItemsByType.TryGetValue(itemType, out result))
        {
            // The empty list for an unknown type is a new object that is never stored. A found
            // type returns the catalog's own list.
            return new List<ShopItem>();
        }

        return result;
    }

    public bool IsEmpty()
    {
        // True when the item list is null or holds no items.
        return this == null || shopItems == null || shopItems.Count == 0;
    }
    #endregion

    #region private
    private void AddItem(ShopItem shopItem)
    {
        shopItems.Add(shopItem);
        // A repeated itemId stays twice in the list and the type list, while the id dictionary
        // keeps only the later item.
        shopItemsById[shopItem.itemId] = shopItem;

        List<ShopItem> shopItemsTmp = null;
        if (!shopItemsByType.TryGetValue(shopItem.ItemType, out shopItemsTmp))
        {
            // The type's list is created the first time an item of that type is added.
            shopItemsByType[shopItem.ItemType] = shopItemsTmp = new List<ShopItem>();
        }

        shopItemsTmp.Add(shopItem);
    }
    #endregion
}
