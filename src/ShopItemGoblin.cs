/*
 * Shop entry of type Goblin. It adds no data to the base item and serializes itself with Json.NET.
 */
using Core.Enums;
using Core.InitData;
using UnityEngine;
using System;
using Newtonsoft.Json;

[Serializable]
public class ShopItemGoblin : ShopItem
{
    public ShopItemGoblin() { }

    public ShopItemGoblin(ShopItemInitData itemInitData, ShopItemPriceData priceData) : base(itemInitData, priceData) { }

    public override ShopItemType ItemType
    {
        get
        {
            return ShopItemType.Goblin;
        }
    }

    public override string ToJson()
    {
        return JsonConvert.SerializeObject(this);
    }
}
