/*
 * Shop entry for a card. It stores the card's code name and count from init data, and
 * ShopItemsList may overwrite that code name.
 */
using Core.Enums;
using Core.InitData;
using UnityEngine;
using System;
using Newtonsoft.Json;

[Serializable]
public class ShopItemCard : ShopItem
{
    public string codeName;
    public int count;

    public ShopItemCard() {}

    public ShopItemCard(ShopItemInitData itemInitData, ShopItemPriceData priceData) : base (itemInitData, priceData)
    {
        // This code name is what ShopItemsList replaces with a higher-rarity owned hero's code
        // name.
        codeName = itemInitData.cardCodeName;
        count    = itemInitData.cardCount;
    }

    public override ShopItemType ItemType
    {
        get
        {
            return ShopItemType.Card;
        }
    }

    public override string ToJson()
    {
        return JsonConvert.SerializeObject(this);
    }
}
