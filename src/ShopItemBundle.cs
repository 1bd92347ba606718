/*
 * Shop entry whose ItemType is Bundle. It adds no fields of its own to the base item.
 */
using System;
using UnityEngine;
using Core.Enums;
using Core.InitData;

[Serializable]
public class ShopItemBundle : ShopItem
{
    public ShopItemBundle(ShopItemInitData itemInitData, ShopItemPriceData priceData) : base(itemInitData, priceData)
    {
    }

    public override ShopItemType ItemType
    {
        get
        {
            return ShopItemType.Bundle;
        }
    }
}
